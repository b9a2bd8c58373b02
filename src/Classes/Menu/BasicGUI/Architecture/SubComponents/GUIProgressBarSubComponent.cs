/*
 * Wraps a UIProgressBar and shows its state through alpha. Active sets alpha to 1 and Inactive to
 * 0.5 on the bar colour and on every filled and empty layer, keeping each colour's own RGB.
 */
using UnityEngine;
/*
 * Class GUIProgressBarSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type UIProgressBar.
 */
public class GUIProgressBarSubComponent : GUISubComponent
{

    private UIProgressBar _uiBar;

    #region Attribute Methods
    public UIProgressBar UIBar
    {
        get { return this._uiBar; }
        set { this._uiBar = value; this._guiObject = value.gameObject; }
    }
    #endregion

    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        Color t_color = this._uiBar.Color;
        float t_alpha = 1;
        // Any other state, such as Pressed, keeps the default of 1 and so renders fully opaque.
        switch (state)
        {
            case (GUISubComponentWrapper.ComponentState.Active):
                t_alpha = 1;
                break;
            case (GUISubComponentWrapper.ComponentState.Inactive):
                t_alpha = 0.5f;
                break;
        }
        t_color.a = t_alpha;
        // Color is a struct, so the modified copy must be assigned back for the change to take
        // effect.
        this._uiBar.Color = t_color;

        for (int i = 0; i < _uiBar.filledLayers.Length; i++)
        {
            t_color = _uiBar.filledLayers[i].Color;
            t_color.a = t_alpha;
            _uiBar.filledLayers[i].Color = t_color;
        }
        for (int i = 0; i < _uiBar.emptyLayers.Length; i++)
        {
            t_color = _uiBar.emptyLayers[i].Color;
            t_color.a = t_alpha;
            _uiBar.emptyLayers[i].Color = t_color;
        }
    }
}
