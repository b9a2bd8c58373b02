/*
 * Shows an enemy's fight-style icon: SetEnemyIcon searches the inspector list of style-to-texture
 * pairs and passes the matching texture to the SimpleSprite.
 */
using System;
using UnityEngine;

public class EnemyIconUI : MonoBehaviour
{
    [Serializable]
    public class FightStyleIcon
    {
        public CombatEnums.FightStyles FightStyle { get { return _fightStyle; } }
        public Texture2D IconTexture { get { return _iconTexture; } }

        public CombatEnums.FightStyles _fightStyle;
        public Texture2D _iconTexture;
    }

    public SimpleSprite _enemyIcon;
    public FightStyleIcon[] _fightStyleIconList;

    public void SetEnemyIcon(CombatEnums.FightStyles fightStyle)
    {
        Texture2D iconTemp = null;
        // Linear search where the first entry with a matching style wins, so later duplicates are
        // ignored.
        foreach(FightStyleIcon fightStyleIcon in _fightStyleIconList)
        {
            if(fightStyleIcon.FightStyle == fightStyle)
            {
                iconTemp = fightStyleIcon.IconTexture;
                break;
            }
        }

        // With no match the sprite keeps its previous texture and only a warning is logged.
        if(iconTemp != null)
        {
            _enemyIcon.SetTexture(iconTemp);
        }
        else
        {
            Debug.LogWarning("FightStyle icon not found! (" + fightStyle + ")");
        }
    }
}
