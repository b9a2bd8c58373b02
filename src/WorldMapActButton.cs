/*
 * Act button on the world map. It holds the button's index, its main and selection-mark sprites,
 * and the animation names for complete, incomplete and locked mastery states. It also exposes an
 * int callback for button-down events.
 */
using System;
using UnityEngine;

public class WorldMapActButton : MonoBehaviour
{
    private int _index;
    public PackedSprite _mainSprite;
    public PackedSprite _selectionMarkSprite;
    public string _animNameMasteryComplete;
    public string _animNameMasteryIncomplete;
    public string _animNameLocked;


    private UIButton _button;
    public Action<int> EventOnActButtonDown;

    public int Index { get { return _index; } set { _index = value; } }
    public void Awake()
    {
    }

    public bool IsSelectable()
    {
        return true;
    }

    public void Select(bool selected)
    {
    }

    public void SetState(WorldMapActData.ActMasteryLevel state)
    {
    }

    public void OnButtonDown(ref POINTER_INFO inf)
    {
    }
};
