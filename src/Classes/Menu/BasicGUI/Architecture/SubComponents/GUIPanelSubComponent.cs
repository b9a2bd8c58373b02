using UnityEngine;
/*
 * Class GUIPanelSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type UIPanel.
 */
public class GUIPanelSubComponent : GUISubComponent
{

    private UIPanel _panel;

    #region Attribute Methods
    public UIPanel Panel
    {
        get { return this._panel; }
        set { this._panel = value; this._guiObject = value.gameObject; }
    }
    #endregion

    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        // Active brings the panel in and Inactive dismisses it; the other states do nothing.
        switch (state)
        {
            case GUISubComponentWrapper.ComponentState.Active:
                _panel.BringIn();
                break;

            case GUISubComponentWrapper.ComponentState.Inactive:
                _panel.Dismiss();
                break;
        }
    }
}
