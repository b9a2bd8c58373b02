/*
 * Holds a rank star sprite and two text labels, the level caption and its number, for other UI
 * code to fill.
 */
using UnityEngine;

public class PerkRankController : MonoBehaviour
{
    public PackedSprite _star;
    public SpriteText _levelText;
    public SpriteText _levelNumber;
    public PackedSprite RankStar { get { return _star; } }
    public SpriteText LevelText { get { return _levelText; } }
    public SpriteText LevelNumber { get { return _levelNumber; } }

    public void Awake()
    {
    }
}
