using UnityEngine;
/*
 * Class GUILifeBarSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type LifeBar.
 */ 
public class GUILifeBarSubComponent : GUISubComponent
{

    private LifeBar _lifeBar;

    #region Attribute Methods
    public LifeBar LifeBar
    {
        get { return this._lifeBar; }
        // Also points GUIObject at the bar's GameObject; value must not be null.
        set { this._lifeBar = value; this._guiObject = value.gameObject; }
    }
    #endregion

    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        // Only Active and Inactive toggle the LifeBar; every other state leaves enabled as it was.
        switch (state)
        {
            case (GUISubComponentWrapper.ComponentState.Active):
                this._lifeBar.enabled = true;
                break;
            case (GUISubComponentWrapper.ComponentState.Inactive):
                this._lifeBar.enabled = false;
                break;
        }
    }
}
