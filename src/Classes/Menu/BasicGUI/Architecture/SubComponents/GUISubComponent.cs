/*
 * Base for the per-kind wrappers. It holds the GameObject whose renderers the container toggles
 * and a list of state-to-animation pairs, and each subclass turns a ComponentState into its own
 * visual change.
 */
using UnityEngine;
using System.Collections;

public abstract class GUISubComponent
{

    protected ArrayList _animationsWrappers;
    protected GameObject _guiObject;
    protected string _id;

    #region Properties
    public GameObject GUIObject
    {
        get { return this._guiObject; }
        set { this._guiObject = value; }
    }

    public string ID
    {
        get { return this._id; }
        set { this._id = value; }
    }
    #endregion

    #region Common Methods
    public abstract void ChangeComponentState(GUISubComponentWrapper.ComponentState state);

    /// <summary>
    /// Appends without checking whether an entry for the same state already exists.
    /// </summary>
    public void AddAnimation(GUISubComponentWrapper.ComponentState state, string animation)
    {
        if (this._animationsWrappers == null)
        {
            this._animationsWrappers = new ArrayList();
        }
        GUISubComponentWrapper wrapper = new GUISubComponentWrapper();
        wrapper.State = state;
        wrapper.GUIAnimationName = animation;
        this._animationsWrappers.Add(wrapper);
    }

    /// <summary>
    /// Returns the first wrapper for the state, or null. Since AddAnimation never replaces entries,
    /// a second animation added for the same state is never found.
    /// </summary>
    protected GUISubComponentWrapper GetImageWrapper(GUISubComponentWrapper.ComponentState state)
    {
        if (this._animationsWrappers != null)
        {
            for (int i = 0; i < this._animationsWrappers.Count; i++)
            {
                GUISubComponentWrapper t_wrapper = (GUISubComponentWrapper)this._animationsWrappers[i];
                if (t_wrapper.State == state)
                {
                    return t_wrapper;
                }
            }
        }
        return null;
    }
    #endregion
}
