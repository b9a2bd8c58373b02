/*
 * Wraps a PackedSprite and shows each state by playing the named animation registered for it
 * through AddAnimation.
 */
using UnityEngine;
using System.Collections;
/*
 * Class GUISpriteSubComponent
 * 
 * GUI object representation of a GameObject which its basic
 * class is of the type PackedSprite.
 */
public class GUISpriteSubComponent : GUISubComponent {
    
    private PackedSprite _sprite;

    #region Attribute Methods
    public PackedSprite Sprite
    {
        get { return this._sprite; }
        set { this._sprite = value; this._guiObject = value.gameObject; }
    }
    #endregion

    public ArrayList GetAnimationsWrappers()
    {
        return _animationsWrappers;
    }

    /// <summary>
    /// Replaces the animation list wholesale and repoints GUIObject at the owner, which need not be
    /// the sprite's own GameObject.
    /// </summary>
    public void SetAnimationsWrappers(ArrayList animations, GameObject owner)
    {
        _animationsWrappers = animations;
        _guiObject = owner;
    }

    public override void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        GUISubComponentWrapper t_wrapper = GetImageWrapper(state);
        // Nothing plays unless a sprite is set, an animation was registered for this state, and
        // the sprite actually has an animation by that name.
        if (this._sprite != null && t_wrapper != null && this._sprite.GetAnim(t_wrapper.GUIAnimationName) != null)
        {
            this._sprite.DoAnim(t_wrapper.GUIAnimationName);
        }
    }
}
