/*
 * World map event that adds an act description marked as a TextId.
 */
using UnityEngine;

public class WorldMapActTitleEventData : WorldMapEventData 
{
    [TextId]
    public string _actDescription;

    //Properties
    public string ActDescription {  get { return _actDescription; } }
}
