/*
 * Pairs one ComponentState with the name of the animation a sprite sub component plays when it
 * enters that state.
 */
using UnityEngine;

public class GUISubComponentWrapper {

    public enum ComponentState { Active, Inactive, Pressed, ActionInProgress, Buffed, Unbuffed, TemporarelyBlocked };

    private ComponentState _state;
    private string _guiAnimationName;

    #region Accessors
    public ComponentState State
    {
        get { return this._state; }
        set { this._state = value; }
    }

    public string GUIAnimationName
    {
        get { return this._guiAnimationName; }
        set { this._guiAnimationName = value; }
    }
    #endregion
}
