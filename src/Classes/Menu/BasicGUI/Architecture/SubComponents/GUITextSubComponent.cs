/*
 * Wraps a SpriteText and dims it to half alpha when Inactive, restoring full alpha when Active.
 */
using UnityEngine;
/*
 * Class GUITextSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type SpriteText.
 */
public class GUITextSubComponent : GUISubComponent
{

    private SpriteText _spriteText;

    #region Attribute Methods
    public SpriteText SpriteText
    {
        get { return this._spriteText; }
        set { this._spriteText = value; this._guiObject = value.gameObject; }
    }
    #endregion

    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        Color t_textColor = this._spriteText.Color;
        // Other states fall through and write the colour back unchanged, unlike the progress bar,
        // which sets them to full alpha.
        switch(state)
        {
            case(GUISubComponentWrapper.ComponentState.Active):
                t_textColor.a = 1;
                break;
            case (GUISubComponentWrapper.ComponentState.Inactive):
                t_textColor.a = 0.5f;
                break;
        }
        this._spriteText.Color = t_textColor;
    }
}
