/*
 * World map event that points to a ComicStripData asset and a comic number, both exposed as
 * read-only.
 */
using UnityEngine;

public class WorldMapComicStripEventData : WorldMapEventData 
{
    public ComicStripData _comicStripData;
    public int _comicNumber;


    //Properties
    public ComicStripData ComicStripData { get { return _comicStripData; } }
    public int ComicNumber { get { return _comicNumber; } }
}
