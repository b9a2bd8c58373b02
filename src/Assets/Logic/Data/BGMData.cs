/*
 * Holds one background music clip and its label as an asset; BackgroundMusic passes both the
 * direct clip reference and the hidden clip id to AssetId.Resolve.
 */
using UnityEngine;

public class BGMData : ScriptableObject
{
    public string _backgroundMusicLabel;
    [LateAttribute]
    public AudioClip _backgroundMusic;

    [HideInInspector]
    public string _backgroundMusicId;

    public string BackgroundMusicLabel
    {
        get { return _backgroundMusicLabel; }
    }

    public AudioClip BackgroundMusic
    {
        get { return AssetId.Resolve(_backgroundMusic, _backgroundMusicId); }
    }
}
