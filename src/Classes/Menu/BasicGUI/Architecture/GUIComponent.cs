/*
 * Groups the GUI pieces of one menu element (sprites, simple sprites, texts, progress bars, life
 * bars and panels) into one list per kind and drives them together. The Add methods wrap each
 * object in a matching GUISubComponent and file it under its type. State, visibility and value
 * changes then walk either one type's list or a flat cache of every sub component. That cache is
 * built lazily on first use, extended by later adds, and rebuilt by CleanNullObjects after
 * destroyed objects are pruned. The typed setters such as SetText, ChangeProgressBarValue and the
 * life bar calls expect at least one component of their type to have been added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIComponent
{

    /// <summary>
    /// Starts as the enum's first value, Active. Only ChangeComponentState updates it; the per-type
    /// state change leaves it as it was.
    /// </summary>
    private GUISubComponentWrapper.ComponentState _componentCurrentState;
    /// <summary>
    /// Holds one GUIComponentList per component type, created by the first add. Methods that walk
    /// it need at least one add to have happened first.
    /// </summary>
    private ArrayList _componentLists;
    //Array containing every GUISubComponent, for optimization
    private ArrayList _allGUIElements;
    //Overall flags
    private bool _visible = true;           //For components to be visible by default
    /// <summary>
    /// SetRenderer rewrites this on every show or hide, so it mirrors the last renderer toggle that
    /// was applied.
    /// </summary>
    private bool _renderActive = true;      //Flag to ensure render components work all the time
    private bool _active = true;            //For components to be active by default

    /*
     * Region Attribute Methods
     * 
     * Encapsulate the class' attributes.
     */
    #region Attribute Methods
    public bool Visible
    {
        get { return this._visible; }
        set { this._visible = value; }
    }

    public bool RenderActive
    {
        get { return this._renderActive; }
        set { this._renderActive = value; }
    }

    public bool Active
    {
        get { return this._active; }
        set { this._active = value; }
    }

    public GUISubComponentWrapper.ComponentState CurrentState
    {
        get { return this._componentCurrentState; }
    }
    #endregion
    /*
     * END Region Attribute Methods 
     */

    /*
     * Region Common Methods
     * 
     * Methods that are useful for all GUISubComponents.
     */
    #region Common methods
    //Removes deleted GUISubComponent - using IEnumerator
    //to allow the mecanism to destroy the gameObject
    public IEnumerator CleanNullObjects()
    {
        // Waiting one frame lets Unity finish pending Destroy calls. After that, a destroyed
        // GameObject compares equal to null and is caught by the check below.
        yield return null;
        for (int i = 0; i < this._componentLists.Count; i++)
        {
            GUIComponentList currentList = (GUIComponentList)this._componentLists[i];
            for (int j = 0; j < currentList.ComponentList.Count; j++)
            {
                GUISubComponent subComponent = (GUISubComponent)currentList.ComponentList[j];
                if (subComponent.GUIObject == null)
                {
                    // Removing shifts later items down one index, so j is stepped back to test the
                    // item that moved into this slot. For example, removing index 2 of 5 rechecks
                    // the new index 2.
                    currentList.ComponentList.Remove(subComponent);
                    j--;
                }
            }
        }
        // Until the rebuild after the next frame, the cache is empty rather than null. Calls made
        // in between therefore do not rebuild it and reach no sub components.
        if (this._allGUIElements != null) this._allGUIElements.Clear();
        yield return null;
        this.SetUpAllGUIElementsArray();
    }

    //Changes the state of every subComponent
    public void ChangeComponentState(GUISubComponentWrapper.ComponentState state)
    {
        _componentCurrentState = state;
        // The cache is built on demand. The state then goes to every sub component of every type,
        // and each subclass decides what that state means for it.
        if (this._allGUIElements == null)
        {
            this.SetUpAllGUIElementsArray();
        }
        for (int i = 0; i < _allGUIElements.Count; i++)
        {
            GUISubComponent element = (GUISubComponent)_allGUIElements[i];
            element.ChangeComponentState(state);
        }
    }

    //Changes the visibility of an especific type of subComponent
    public void ChangeEspecificComponentVisibility(GUIComponentList.ComponentType type, bool visible)
    {
        if (this._allGUIElements == null)
        {
            this.SetUpAllGUIElementsArray();
        }
        // A missing type list gives null, and the loop condition turns that into no work. Only
        // each element's own renderer is toggled, not its child renderers as in SetRenderer.
        GUIComponentList list = this.GetListOfType(type);
        for (int i = 0; list != null && i < list.ComponentList.Count; i++)
        {
            GUISubComponent element = (GUISubComponent)list.ComponentList[i];
            Renderer elementRenderer = element.GUIObject.GetComponent<Renderer>();
            if (elementRenderer != null)
            {
                elementRenderer.enabled = visible;
            }
        }
    }

    //Enables the render of every subComponent
    public void ShowComponents()
    {
        // Visible gates showing only, so a component marked invisible stays hidden even when asked
        // to show.
        if (this.Visible)
        {
            this.SetRenderer(true);
        }
    }

    //Disables the render of every subComponent
    public void HideComponents()
    {
        this.SetRenderer(false);
    }

    //Changes the state of an especific type of subComponent
    public void ChangeEspecificComponentState(GUISubComponentWrapper.ComponentState state, GUIComponentList.ComponentType type)
    {
        if (this._allGUIElements == null)
        {
            this.SetUpAllGUIElementsArray();
        }
        GUIComponentList list = this.GetListOfType(type);
        // Unlike ChangeComponentState, this does not update CurrentState.
        if (list != null)
        {
            for (int i = 0; i < list.ComponentList.Count; i++)
            {
                GUISubComponent element = (GUISubComponent)list.ComponentList[i];
                element.ChangeComponentState(state);
            }
        }
    }

    //Enables or Disables the render for every subComponent
    private void SetRenderer(bool enabled)
    {
        if (this._allGUIElements == null)
        {
            this.SetUpAllGUIElementsArray();
        }

        // Recorded before the loop so RenderActive reflects the last show or hide request.
        _renderActive = enabled;

        for (int i = 0; i < _allGUIElements.Count; i++)
        {
            GUISubComponent element = (GUISubComponent)_allGUIElements[i];

            Renderer elementRenderer = element.GUIObject.GetComponent<Renderer>();
            // The root object may have no renderer, for example when it is an empty parent, so the
            // null check skips it.
            if (elementRenderer != null)
            {
                elementRenderer.enabled = enabled;
            }
            // This also affects sub renderers.
            Renderer[] childRenderers = element.GUIObject.GetComponentsInChildren<Renderer>();
            // GetComponentsInChildren skips inactive GameObjects by default, so renderers under
            // inactive children keep their previous state.
            for (int j = 0; j < childRenderers.Length; j++)
            {
                childRenderers[j].enabled = enabled;
            }
        }
    }

    //Sets up the all GUI elements array for heavy operations
    private void SetUpAllGUIElementsArray()
    {
        if (this._allGUIElements != null)
        {
            this._allGUIElements = null;
        }
        this._allGUIElements = new ArrayList();
        // Flattens the lists in the order they were created, so elements of the first type added
        // come first.
        for (int i = 0; i < this._componentLists.Count; i++)
        {
            GUIComponentList list = (GUIComponentList)this._componentLists[i];
            this._allGUIElements.AddRange(list.ComponentList);
        }
    }

    //Get the list of the respective component type
    private GUIComponentList GetListOfType(GUIComponentList.ComponentType type)
    {
        // Returns the first list whose type matches, or null when there is none.
        // AddComponentToList keeps at most one list per type.
        for (int i = 0; i < this._componentLists.Count; i++)
        {
            GUIComponentList list = (GUIComponentList)this._componentLists[i];
            if (list.Type == type)
            {
                return list;
            }
        }
        return null;
    }
    #endregion
    /*
     * END Region Common Methods 
     */

    /*
     * Region Sprite Methods
     * 
     * Methods only used to manipulate sprites.
     */
    #region Sprite Methods
    //Adds any sub component to the list of its type
    private void AddComponentToList(GUIComponentList.ComponentType type, GUISubComponent component)
    {
        if (this._componentLists == null)
        {
            this._componentLists = new ArrayList();
        }
        bool isAdd = false;
        // The loop does not stop at a match, but a new list is only created when no match exists,
        // so each type still ends up with a single list.
        for (int i = 0; i < _componentLists.Count; i++)
        {
            GUIComponentList list = (GUIComponentList)this._componentLists[i];
            if (list.Type == type)
            {
                list.AddSubComponent(component);
                isAdd = true;
            }
        }
        if (!isAdd)
        {
            GUIComponentList newList = new GUIComponentList(type);
            newList.AddSubComponent(component);
            this._componentLists.Add(newList);
        }

        // The cache is extended only when it already exists. If it is still null, the next lazy
        // build includes this component anyway.
        if (this._allGUIElements != null)
        {
            this._allGUIElements.Add(component);
        }
    }

    /// <summary>
    /// Each sub component's setter also points GUIObject at the wrapped object's GameObject. The
    /// renderer and progress bar code later query that GameObject.
    /// </summary>
    public void AddSpriteObject(PackedSprite spriteToAdd)
    {
        GUISpriteSubComponent subComponent = new GUISpriteSubComponent();
        subComponent.Sprite = spriteToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.Sprite, subComponent);
    }

    public void AddSimpleSpriteObject(SimpleSprite spriteToAdd)
    {
        GUISimpleSpriteSubComponent subComponent = new GUISimpleSpriteSubComponent();
        subComponent.SimpleSprite = spriteToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.SimpleSprite, subComponent);
    }

    public void AddTextObject(SpriteText textToAdd)
    {
        GUITextSubComponent subComponent = new GUITextSubComponent();
        subComponent.SpriteText = textToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.Text, subComponent);
    }

    public void AddProgressBarObject(UIProgressBar barToAdd)
    {
        GUIProgressBarSubComponent subComponent = new GUIProgressBarSubComponent();
        subComponent.UIBar = barToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.ProgressBar, subComponent);
    }

    public void AddLifeBarObject(LifeBar barToAdd)
    {
        GUILifeBarSubComponent subComponent = new GUILifeBarSubComponent();
        subComponent.LifeBar = barToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.LifeBar, subComponent);
    }

    public void AddPanelObject(UIPanel panelToAdd)
    {
        GUIPanelSubComponent subComponent = new GUIPanelSubComponent();
        subComponent.Panel = panelToAdd;
        this.AddComponentToList(GUIComponentList.ComponentType.Panel, subComponent);
    }

    public string GetText()
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.Text);
        // Reads only the first text sub component, so it needs a text list with at least one
        // entry.
        GUITextSubComponent subComponent = (GUITextSubComponent)list.ComponentList[0];
        return subComponent.SpriteText.Text;
    }

    //Sets the text to the respective GUITextSubComponent
    public void SetText(string textToSet)
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.Text);
        // Writes the same text into every text sub component of this element.
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUITextSubComponent subComponent = (GUITextSubComponent)list.ComponentList[i];
            subComponent.SpriteText.Text = textToSet;
        }
    }

    /*
     * Adds the animation of a state to the sprite subComponent
     * that holds the target sprite.
     */
    public void AddStateToImage(PackedSprite targetSprite, GUISubComponentWrapper.ComponentState ComponentState, string animationName)
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.Sprite);
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUISpriteSubComponent subComponent = (GUISpriteSubComponent)list.ComponentList[i];
            // Matching is by reference, so the animation is attached to every sub component
            // wrapping that exact sprite instance. It plays when ChangeComponentState later
            // reaches that state.
            if (subComponent.Sprite == targetSprite)
            {
                subComponent.AddAnimation(ComponentState, animationName);
            }
        }
    }
    #endregion
    /*
     * END Region Sprite Methods 
     */

    /*
     * Region Bar Methods
     * 
     * Methods only used to manipulate UIBar components.
     */
    #region Bar Methods
    //Sets the value to every progress bar component
    public void ChangeProgressBarValue(float valueToSet)
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.ProgressBar);
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUISubComponent element = (GUISubComponent)list.ComponentList[i];
            // Reads the bar through GUIObject rather than the stored UIBar, and writes only when
            // the value differs, which avoids reassigning an unchanged value.
            if (element.GUIObject.GetComponent<UIProgressBar>().Value != valueToSet)
            {
                element.GUIObject.GetComponent<UIProgressBar>().Value = valueToSet;
            }
        }
    }
    #endregion
    /*
     * END Region Bar Methods 
     */

    /*
     * Region LifeBar Methods
     * 
     * Methods only used to manipulate life bars.
     */
    #region LifeBar Methods
    //Sets the value to every life bar component
    public void ChangeLifeBar(float currentHitPoints, float maxHitPoints, bool useBigTextFeedback)
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.LifeBar);
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUILifeBarSubComponent lifeBarComponent = (GUILifeBarSubComponent)list.ComponentList[i];
            // Every life bar receives the same hit point values and feedback flag.
            lifeBarComponent.LifeBar.ChangeLife(currentHitPoints, maxHitPoints, useBigTextFeedback);
        }
    }

    public void LeechLifeBar(float currentHitPoints, float maxHitPoints, GameObject leechEffect, 
                            AudioClip sfx, GameObject player, GameObject enemy)
    {
        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.LifeBar);
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUILifeBarSubComponent lifeBarComponent = (GUILifeBarSubComponent)list.ComponentList[i];
            // Every life bar runs the same leech with the same effect, sound and participants.
            lifeBarComponent.LifeBar.Leech(currentHitPoints, maxHitPoints, leechEffect, sfx, player, enemy);
        }
    }

    public void Bleed(float damageOverTime, float maxHitPoints, int cyclesNumber, System.Action<float> applyDamage,
                    GameObject bleedEffect, AudioClip sfx, GameObject enemy)
    {
        SpriteText tooltipText = null;
        GUIComponentList textList = this.GetListOfType(GUIComponentList.ComponentType.Text);
        // The loop keeps overwriting tooltipText, so the last text sub component wins. With no
        // text list it stays null, and null is passed on.
        for (int i = 0; textList != null && i < textList.ComponentList.Count; i++)
        {
            GUITextSubComponent textComponent = (GUITextSubComponent)textList.ComponentList[i];
            tooltipText = textComponent.SpriteText;
        }

        GUIComponentList list = this.GetListOfType(GUIComponentList.ComponentType.LifeBar);
        for (int i = 0; i < list.ComponentList.Count; i++)
        {
            GUILifeBarSubComponent lifeBarComponent = (GUILifeBarSubComponent)list.ComponentList[i];
            // Each life bar gets the same tooltip text, damage callback, effect and sound.
            lifeBarComponent.LifeBar.Bleed(tooltipText, damageOverTime, maxHitPoints, cyclesNumber, applyDamage,
                                            bleedEffect, sfx, enemy);
        }
    }
    #endregion
    /*
     * END Region LifeBar Methods 
     */
}
