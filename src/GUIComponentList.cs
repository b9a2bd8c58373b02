/*
 * Holds GUI sub components of one kind, chosen at construction. AddSubComponent checks each
 * candidate against the list's type with an as cast and silently drops null or mismatched
 * components, except for SimpleSprite lists, which accept any non-null sub component. Changing
 * Type later does not re-check items already in the list.
 */
using System.Collections;

/// <summary>
/// List that contains all the GUI components of a given type
/// </summary>
public class GUIComponentList
{
    public enum ComponentType
    {
        SimpleSprite,
        Sprite,
        Text,
        ProgressBar,
        LifeBar,
        Panel
    };

    private ComponentType	    _type;
    /// <summary>
    /// Untyped list; readers must cast items back to the sub component class matching _type.
    /// </summary>
    private ArrayList		    _componentList;

    #region CONSTRUCTORS

    /// <summary>
    /// Default constructor
    /// </summary>
    public GUIComponentList(ComponentType type)
    {
        _componentList = new ArrayList();
        _type = type;
    }

    #endregion CONSTRUCTORS

    #region PROPERTIES

    /// <summary>
    /// Getter/Setter of the component type
    /// </summary>
    public ComponentType Type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// Getter/Setter of the component list
    /// </summary>
    public ArrayList ComponentList
    {
        get { return _componentList; }
        // Replacing the list bypasses the type check done by AddSubComponent.
        set { _componentList = value; }
    }

    #endregion PROPERTIES

    #region METHODS

    /// <summary>
    /// Adds a sub component to the list when it matches the list's component type
    /// </summary>
    /// <param name="component">Sub component to add</param>
    public void AddSubComponent(GUISubComponent component)
    {
        // A type with no matching case adds nothing.
        switch (_type)
        {
            // No cast here, so any non-null GUISubComponent is accepted, whatever its concrete
            // class.
            case ComponentType.SimpleSprite:
                {
                    if (null != component)
                        _componentList.Add(component);
                    break;
                }
            case ComponentType.Sprite:
                {
                    // The as cast yields null for other classes, so a component of the wrong kind
                    // is skipped without error.
                    GUISpriteSubComponent sprite = component as GUISpriteSubComponent;
                    if (null != sprite)
                        _componentList.Add(sprite);
                    break;
                }
            case ComponentType.Text:
                {
                    GUITextSubComponent text = component as GUITextSubComponent;
                    if (null != text)
                        _componentList.Add(text);
                    break;
                }
            case ComponentType.Panel:
                {
                    GUIPanelSubComponent panel = component as GUIPanelSubComponent;
                    if (null != panel)
                        _componentList.Add(panel);
                    break;
                }
            case ComponentType.ProgressBar:
                {
                    GUIProgressBarSubComponent progressBar = component as GUIProgressBarSubComponent;
                    if (null != progressBar)
                        _componentList.Add(progressBar);
                    break;
                }   
            case ComponentType.LifeBar:
                {
                    GUILifeBarSubComponent lifeBar = component as GUILifeBarSubComponent;
                    if (null != lifeBar)
                        _componentList.Add(lifeBar);
                    break;
                } 
        }
    }

    #endregion METHODS
}
