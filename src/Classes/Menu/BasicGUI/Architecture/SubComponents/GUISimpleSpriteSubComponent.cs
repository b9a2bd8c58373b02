using UnityEngine;
/*
 * Class GUISimpleSpriteSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type SimpleSprite.
 */
public class GUISimpleSpriteSubComponent : GUISubComponent
{
    private SimpleSprite _sprite;

    #region Attribute Methods
    public SimpleSprite SimpleSprite
    {
        get { return this._sprite; }
        set { this._sprite = value; this._guiObject = value.gameObject; }
    }
    #endregion

    /// <summary>
    /// Left empty so that state changes applied to all elements can include simple sprites.
    /// </summary>
    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        //There aren't states to change on Simple Sprites
    }
}
