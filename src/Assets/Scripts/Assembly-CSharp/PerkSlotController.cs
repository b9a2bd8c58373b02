/*
 * Keeps the two views of one slot, a full frame and a simplified icon, plus an effect sprite,
 * showing the same perk. Enable and Disable drive both views together, and the full frame is shown
 * as selected while disabled. The view references are assigned from outside and must be set before
 * any method runs.
 */
#pragma warning disable
#pragma warning restore
public class PerkSlotController
{
    //
    // Fields
    //
    
    private PerkFrameController _frameController;
    private PerkFrameController _simplifiedIconController;

    /// <summary>
    /// Shown by EnableEffect and hidden by DisableEffect.
    /// </summary>
    public PackedSprite EffectSlot;
    private PerkCardController _cardController;
    private Perk _perk;
    
    //
    // Accessor methods
    //
    public PerkCardController CardController
    {
        get
        {
            return _cardController;
        }
        set
        {
            _cardController = value;
        }
    }
    
    public PerkFrameController SimplifiedIconController
    {
        get
        {
            return _simplifiedIconController;
        }
        set
        {
            _simplifiedIconController = value;
        }
    }
    
    public PerkFrameController FrameController
    {
        get
        {
            return _frameController;
        }
        set
        {
            _frameController = value;
        }
    }
    
    public Perk Perk
    {
        get
        {
            return _perk;
        }
    }
    
    //
    // Methods
    //
    public void Enable()
    {
        _frameController.Enable();
        _frameController.MakeNormal();
        _simplifiedIconController.Enable();
        _simplifiedIconController.MakeNormal();
    }
    
    public void Disable()
    {
        _frameController.Disable();
        // Only the full frame switches to the selected look; the simplified icon keeps its current
        // frame.
        _frameController.MakeSelected();
        _simplifiedIconController.Disable();
    }
    
    public void ChangeToPerk(Perk perk)
    {
        _frameController.ChangeToPerk(perk);
        // Both views receive the perk before it is stored, so a failure in either view leaves the
        // stored perk unchanged.
        _simplifiedIconController.ChangeToPerk(perk);
        this._perk = perk;
    }
    
    public UnityEngine.GameObject GetPerkIcon()
    {
        // The mini icon comes from the simplified view only.
        return _simplifiedIconController.PerkMiniIcon;
    }
    
    public void ChangeToPerk(Perk perk, int rank)
    {
        _frameController.ChangeToPerk(perk, rank);
        _simplifiedIconController.ChangeToPerk(perk, rank);
        this._perk = perk;
    }

    public void EnableEffect()
    {
        EffectSlot.Hide(false);
    }

    public void DisableEffect()
    {
        EffectSlot.Hide(true);
    }
}
