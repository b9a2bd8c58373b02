// Define all the available perks. (Ugly, but it saves us from building an asset ID system).
public class PerksSet : UnityEngine.ScriptableObject
{
    /// <summary>
    /// Each field holds one perk asset set in the inspector. Several share a type, such as the
    /// three PerkFactor fields, so callers pick a perk by field and not by type.
    /// </summary>
    public PerkLeech        _perkLeech;     
    public PerkBleed        _perkBleed;     
    public PerkTimeUpgrade  _perkPotionUpgrade;     
    public PerkFactor       _perkSpecialDamage;        
    public PerkFactor       _perkSpecialCharge;       
    public PerkBonus        _perkBaseXpReward;        
    public PerkBonus        _perkCrowdReward;     
    public PerkFactor       _perkComboDamage; 
    public PerkResurrection _perkResurrection;
    public PerkTimeUpgrade  _perkGloriousDodgeUpgrade;
    /// <summary>
    /// _perkLocked and _perkEmpty are plain Perk assets and are the only two fields DisableAll
    /// leaves untouched.
    /// </summary>
    public Perk             _perkLocked;
    public Perk             _perkEmpty;
    public PerkBonus PerkBaseXpReward { get { return _perkBaseXpReward; } }
    public PerkBleed PerkBleed { get { return _perkBleed; } }
    public PerkBonus PerkCrowdReward { get { return _perkCrowdReward; } }
    public PerkLeech PerkLeech { get { return _perkLeech; } }
    public PerkResurrection PerkResurrection { get { return _perkResurrection; } }
    public PerkFactor PerkSpecialCharge { get { return _perkSpecialCharge; } }
    public PerkFactor PerkSpecialDamage { get { return _perkSpecialDamage; } }
    public PerkTimeUpgrade PerkPotionUpgrade { get { return _perkPotionUpgrade; } }
    public PerkFactor PerkComboDamage { get { return _perkComboDamage; } }
    public PerkTimeUpgrade PerkGloriousDodgeUpgrade { get { return _perkGloriousDodgeUpgrade; } }
    public Perk PerkLocked { get { return _perkLocked; } }
    public Perk PerkEmpty { get { return _perkEmpty; } }
    
    /// <summary>
    /// Sets Enabled to false on the ten typed perks in field order. All ten must be assigned in the
    /// asset: an empty one throws at its line, and the perks after it stay enabled. The flag lives
    /// on the shared assets, so every holder of this set sees the change.
    /// </summary>
    public void DisableAll() {
        _perkLeech.Enabled = false;
        _perkBleed.Enabled = false;
        _perkPotionUpgrade.Enabled = false;
        _perkSpecialDamage.Enabled = false;
        _perkSpecialCharge.Enabled = false;
        _perkBaseXpReward.Enabled = false;
        _perkCrowdReward.Enabled = false;
        _perkComboDamage.Enabled = false;
        _perkResurrection.Enabled = false;
        _perkGloriousDodgeUpgrade.Enabled = false;
    }
}
