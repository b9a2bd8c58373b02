/*
 * Asset that keeps an act's current mastery level. It also defines CombatData, which describes one
 * combat by its enemy, position Transform and reward, plus a per-event mastery level.
 */
using UnityEngine;

public class WorldMapActData : ScriptableObject
{
    //Fields 
    private ActMasteryLevel _currentActMasteryLevel;

    //Properties
    public ActMasteryLevel CurrentActMasteryLevel { get { return _currentActMasteryLevel; } set { _currentActMasteryLevel = value; } }

    //Enum
    public enum ActMasteryLevel
    {
        Complete,
        Incomplete,
        Locked
    }

    [System.Serializable]
    public class CombatData
    {
        public EnemyData _enemyData;
        public Transform _combatPostion;
        public Reward _reward;

        /// <summary>
        /// Private and without SerializeField, so Unity does not save it with the asset; it
        /// defaults to None and is set at run time through MasteryLevel.
        /// </summary>
        private EventMasteryLevel _masteryLevel;

        //Properties
        public EnemyData EnemyData { get { return _enemyData; } }
        public Transform CombatPosition { get { return _combatPostion; } }
        public Reward CombatReward { get { return _reward; } }
        /// <summary>
        /// True for None, LevelOne and LevelTwo; false only at LevelThree, the last level.
        /// </summary>
        public bool MasteryCandidate { get { return _masteryLevel != EventMasteryLevel.LevelThree; } }
        public EventMasteryLevel MasteryLevel { get { return _masteryLevel; } set { _masteryLevel = value; } }

        //Enum
        public enum EventMasteryLevel
        {
            None,
            LevelOne,
            LevelTwo,
            LevelThree
        }
    }
}
