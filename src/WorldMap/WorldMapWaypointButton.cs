/*
 * A waypoint button on the map bar. Awake hooks its UIButton so that a tap raises
 * EventOnWaypointButtonDown with the MapPos the owner assigned, and Select plays the select or
 * deselect animation.
 */
using UnityEngine;

public class WorldMapWaypointButton : MonoBehaviour {
	public PackedSprite _mainSprite;
	
	public string _animNameSelect;
	public string _animNameDeselect;
	
	Vector3 _mapPos = Vector3.zero; 
	
	public Vector3 MapPos{get{return _mapPos;} set{_mapPos = value;}}
	
	private UIButton _button;
	
	public System.Action<Vector3> EventOnWaypointButtonDown;
	
	// Use this for initialization
	public void Awake () {
		// Needs a UIButton on the same object, because the input delegate is attached to it here.
		_button = gameObject.GetComponent<UIButton>();
		_button.AddInputDelegate(OnButtonDown);
	}
	
	public void Select(bool selected) {
		if(selected) {
			// An animation name that the sprite does not have is skipped rather than played, in
			// both branches.
			if(_mainSprite.GetAnim(_animNameSelect) != null) {
				_mainSprite.DoAnim(_animNameSelect);
			}
		}
		else {
			if(_mainSprite.GetAnim(_animNameDeselect) != null) {
				_mainSprite.DoAnim(_animNameDeselect);
			}
		}
	}
	
	#region OnButtonDown // button callback
	public void OnButtonDown(ref POINTER_INFO inf) {
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if(EventOnWaypointButtonDown != null) {
				EventOnWaypointButtonDown(MapPos);
			}
		}
	}
	#endregion
}
