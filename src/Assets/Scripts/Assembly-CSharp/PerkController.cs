/*
 * Wires the player's equipped perks into a combat. Init takes the player, enemy and GUI
 * controllers from the CombatController and registers callbacks through which those controllers
 * ask for resurrection, bleed and leech. It then builds the perk overlay once. Restart runs from
 * both CreatePerksOverlay and DestroyPerksOverlay: it disables every perk in the overlay's
 * PerksSet, enables the ones in the player's slots, and copies perk factors and bonuses onto the
 * player and enemy controllers. The callbacks read that shared PerksSet to decide whether an
 * effect fires, so Init must run before any other method.
 */
using System;
using UnityEngine;

#pragma warning disable
#pragma warning restore
public class PerkController : MonoBehaviour
{
    //
    // Fields
    //
    
    private PlayerController _playerController;
    
    private EnemyController _enemyController;
    
    private GuiController _guiController;
    
    private PlayerConfig _playerConfig;
    
    private EnemyData _enemyData;
    
    private PerksSet _perksSet;
    
    private PlayerProfile _playerProfile;

    /// <summary>
    /// Instantiated only on the first CreatePerksOverlay call; the resulting overlay supplies the
    /// PerksSet that every perk lookup here reads.
    /// </summary>
    public GameObject _perksOverlayPrefab;
	
    public GameObject _perkCombatSlotFrame;
	
    /// <summary>
    /// Handed to the overlay at creation, then hidden by CreatePerksOverlay and shown by
    /// ShowPerkSlots.
    /// </summary>
    public PerkFrameController[] _perkCombatPrepareSlots;

    private GameObject _perksOverlay;
    private PerkOverlayController _perksOverlayController;
    /// <summary>
    /// Set once the resurrection perk has revived the player and cleared by Restart, so a revive
    /// happens at most once between restarts.
    /// </summary>
    private bool _resurrected;
	
    /// <summary>
    /// Passed to Perk.SetRank together with the slot's forced unlock level when perks are enabled.
    /// </summary>
    private int _playerLevel;
	
    /// <summary>
    /// True for tutorial combats; EnableActivePerks then enables nothing, so every perk stays off
    /// after Restart's DisableAll.
    /// </summary>
    private bool _disableAllPerks;
    
    //
    // Accessor methods
    //
    public GameObject PerkCombatSlotFrame
    {
        get
        {
            return _perkCombatSlotFrame;
        }
    }
    
    public PerkOverlayController PerksOverlayController
    {
        get
        {
            return _perksOverlayController;
        }
    }
    
    //
    // Methods
    //
    public void Init(CombatController combatController, int playerLevel, bool isTutorialCombat)
    {
        _playerProfile = combatController.PlayerProfile;
        _playerController = combatController.PlayerControllerWrapper;
        _enemyController = combatController.EnemyControllerWrapper;
        _guiController = combatController.GuiControllerWrapper;
        _playerLevel = playerLevel;
        _disableAllPerks = isTutorialCombat;
        this._playerConfig = this._playerController.PlayerConfig;
        this._enemyData = this._enemyController.EnemyDataWrapper;
        // The player and enemy controllers call back through these delegates; OnDestroy clears
        // them so they do not keep calling this component after it is gone.
        this._playerController.EventResurrect = new Func<bool>(this.DoResurrection);
        this._enemyController.EventBleed = new Action(this.DoBleed);
        this._enemyController.EventLeech = new Action(this.DoLeech);
        // Runs last because Restart, called from here, reads the controllers assigned above.
        CreatePerksOverlay();
    }
    
    public void CreatePerksOverlay()
    {
        // The overlay is built only on the first call; later calls reuse it and only reset perks
        // and hide the slot icons.
        if (_perksOverlayController == null) {
            _perksOverlay = Instantiate(_perksOverlayPrefab) as GameObject;
            _perksOverlayController = _perksOverlay.GetComponent<PerkOverlayController>();
            _perksOverlayController.Init(_playerProfile, false, _perkCombatPrepareSlots);
            _perksSet = _perksOverlayController.PerksSet;
        }
        // Restart needs _perksOverlayController, so it must follow the creation block.
        Restart();

        // Disable icons
        foreach (var perkFrameController in _perkCombatPrepareSlots) {
            perkFrameController.gameObject.SetActiveRecursively(false);
        }

    }
    
    public void DestroyPerksOverlay()
    {
        Restart();
        // Resets the perks and hides the overlay's slot group; the overlay object itself is kept
        // and reused by CreatePerksOverlay.
        _perksOverlayController.HidePerkSlotGroup();
    }
    
    public void ShowPerkSlots()
    {
        if (_perksOverlayController != null) {
            _perksOverlayController.ShowPerkSlotGroup();
        }
        foreach (var perkFrameController in _perkCombatPrepareSlots) {
            perkFrameController.gameObject.SetActiveRecursively(true);
        }
    }
    
    private void OnDestroy()
    {
        // Checked because ClearMemory may already have nulled these references.
        if (_playerController != null) {
            _playerController.EventResurrect = null;
        }
        if (_enemyController != null) {
            _enemyController.EventBleed = null;
            _enemyController.EventLeech = null;
        }
        ClearMemory();
    }
    
    public void ClearMemory()
    {
        this._enemyData = null;
        this._playerController = null;
        this._enemyController = null;
        this._guiController = null;
    }

    public void Restart()
    {
        // The set is re-read from the overlay on every restart rather than kept from Init.
        _perksSet = _perksOverlayController.PerksSet;
        // Clearing every Enabled flag first keeps perks that are no longer equipped switched off.
        _perksSet.DisableAll();
        EnableActivePerks();
        this._resurrected = false;
        
        // Perk Upgrades
        _playerController.PerkAttackPotionAdditionalTime = _perksSet.PerkPotionUpgrade.AdditionalTime;
        _playerController.PerkStaminaPotionAdditionalTime = _perksSet.PerkPotionUpgrade.AdditionalTime;
        _playerController.PerkSpecialDamageFactor = _perksSet.PerkSpecialDamage.Factor;
        _playerController.PerkSpecialChargeFactor = _perksSet.PerkSpecialCharge.Factor;
        _playerController.PerkComboDamageFactor = _perksSet.PerkComboDamage.Factor;
        _playerController.PerkBaseXpBonus = _perksSet.PerkBaseXpReward.Bonus;
        _playerController.PerkBaseScBonus = _perksSet.PerkCrowdReward.Bonus;
        _playerController.PerkMasteryXpBonus = _perksSet.PerkCrowdReward.Bonus;
        _playerController.PerkMasteryScBonus = _perksSet.PerkCrowdReward.Bonus;

        _enemyController.PerkPerfectBreakAddidionalTime = _perksSet.PerkGloriousDodgeUpgrade.AdditionalTime;
        EnableActivePerks();
    }
    
    public void EnableActivePerks()
    {
        if (_disableAllPerks) {
            // don't enable any perks
        } else {
            // Walks the player's equipped slots; a slot whose type maps to no perk is skipped.
            for (var i = 0; i < this._playerController.PlayerPerks.PerkSlot.Length; ++i) {
                Perk perk = null;
                PerkSlotType activePerkSlot = this._playerController.PlayerPerks.PerkSlot[i];
                perk = this.GetPerkBySlotType(activePerkSlot);
                if (perk != null) {
                    perk.Enabled = true;
                    // PerkLevelForcedUnlock is indexed by the slot type's enum value, not by i.
                    // For example, a leech perk in slot 0 reads entry (int)PerkSlotType.leech.
                    int forcedLevelToUnlockPerk = this._playerController.PlayerPerks.PerkLevelForcedUnlock[(int)activePerkSlot];
                    perk.SetRank(_playerLevel, forcedLevelToUnlockPerk);
                }
            }
        }
    }
    
    public void DisableActivePerks()
    {
        for (var i = 0; i < this._playerController.PlayerPerks.PerkSlot.Length; ++i) {
            Perk perk = null;
            PerkSlotType activePerkSlot = this._playerController.PlayerPerks.PerkSlot[i];
            perk = this.GetPerkBySlotType(activePerkSlot);
            if (perk != null) {
                perk.Enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Maps a slot type to its perk instance in the current set; unknown values return null, which
    /// both enable and disable loops skip.
    /// </summary>
    public Perk GetPerkBySlotType(PerkSlotType activePerkSlot)
    {
        Perk perk;
        switch (activePerkSlot) {
            case PerkSlotType.bleed:
                perk = this._perksSet.PerkBleed;
                break;
            case PerkSlotType.leech:
                perk = this._perksSet.PerkLeech;
                break;
            case PerkSlotType.resurrection:
                perk = this._perksSet.PerkResurrection;
                break;
            case PerkSlotType.specialAttackDamage:
                perk = this._perksSet.PerkSpecialDamage;
                break;
            case PerkSlotType.specialAttackCharge:
                perk = this._perksSet.PerkSpecialCharge;
                break;
            case PerkSlotType.potionUpgrade:
                perk = this._perksSet.PerkPotionUpgrade;
                break;
            case PerkSlotType.comboDamageBonus:
                perk = this._perksSet.PerkComboDamage;
                break;
            case PerkSlotType.baseRewardBonus:
                perk = this._perksSet.PerkBaseXpReward;
                break;
            case PerkSlotType.crowdRewardBonus:
                perk = this._perksSet.PerkCrowdReward;
                break;
            case PerkSlotType.gloriousDodgeUpgrade:
                perk = this._perksSet.PerkGloriousDodgeUpgrade;
                break;
            default:
                perk = null;
                break;
        }
        return perk;
    }
    
    public void DoLeech()
    {
        if (this._perksSet.PerkLeech.Enabled) {
            this._playerController.StateDamage.ReEvalDamageTexture();
            // Heals by HpAmount, capped at TotalHp. For example, CurrentHp 90 with HpAmount 20 and
            // TotalHp 100 gives 100.
            float newLife = this._playerConfig.Stats.CurrentHp + this._perksSet.PerkLeech.HpAmount;
            this._playerConfig.Stats.CurrentHp = Mathf.Min(newLife, this._playerConfig.Stats.TotalHp);
            GameObject leechEffectPrefab = null;
            AudioClip leechSfx = null;
            // If several effects match the enemy's fight style, the last one wins; if none
            // matches, the prefab and sound stay null.
            foreach (PerkLeech.LeechEffect effect in this._perksSet.PerkLeech.Effects) {
                if (this._enemyController.GetEnemyFightStyle() == effect.EnemyFightStyle) {
                    leechEffectPrefab = effect.LeechEffectPrefab;
                    leechSfx = effect.LeechEffectSfx;
                }
            }
            // The GUI receives the already-updated life values together with both game objects for
            // the effect.
            this._guiController.LeechEnemyLife(this._playerConfig.Stats.CurrentHp, this._playerConfig.Stats.TotalHp, leechEffectPrefab, leechSfx, this._playerController.gameObject, this._enemyController.gameObject);
        }
    }
    
    public void DoBleed()
    {
        if (this._perksSet.PerkBleed.Enabled) {
            GameObject bleedEffectPrefab = null;
            AudioClip bleedSfx = null;
            foreach (PerkBleed.BleedEffect effect in this._perksSet.PerkBleed.Effects) {
                if (this._enemyController.GetEnemyFightStyle() == effect.EnemyFightStyle) {
                    bleedEffectPrefab = effect.BleedEffectPrefab;
                    bleedSfx = effect.BleedEffectSfx;
                }
            }
            // The GUI controller runs the bleed using the perk's damage, the enemy's hit points
            // and the duration, and passes damage amounts back through this delegate to the enemy
            // controller.
            this._guiController.Bleed(this._perksSet.PerkBleed.HpDamage, this._enemyData.EnemyStats.HitPoints, this._perksSet.PerkBleed.Duration, delegate(float damage) {
                this.ApplyEnemyDamage(damage);

            }, bleedEffectPrefab, bleedSfx, this._enemyController.gameObject);
        }
    }
    
    private void ApplyEnemyDamage(float damage)
    {
        this._enemyController.Bleed(damage);
    }
    
    /// <summary>
    /// The returned bool tells the player controller whether a revive happened; false on a second
    /// call before Restart or when the perk is off.
    /// </summary>
    private bool DoResurrection()
    {
        if (!this._resurrected && this._perksSet.PerkResurrection.Enabled) {
            this._resurrected = true;
            // Life becomes InitialLife times TotalHp. For example, 0.25 with TotalHp 200 sets
            // CurrentHp to 50.
            this._playerConfig.Stats.CurrentHp = this._perksSet.PerkResurrection.InitialLife * this._playerConfig.Stats.TotalHp;
            this._guiController.PlayerLifeBarChanged(this._playerConfig.Stats.CurrentHp, this._playerConfig.Stats.TotalHp, false);
            return true;
        }
        return false;
    }
}
