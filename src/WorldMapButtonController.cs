/*
 * Shows a world map button's earned mastery. It holds three star objects, three optional rank
 * panels and two info anchors. BringIn reveals the ranks one after another with timed coroutines.
 */
using UnityEngine;
using System.Collections;

public class WorldMapButtonController : MonoBehaviour
{
	//Fields
	public GameObject _starOne;
	public GameObject _starTwo;
	public GameObject _starThree;

	public UIPanelBase _rankOne;
	public UIPanelBase _rankTwo;
	public UIPanelBase _rankThree;

    public Transform _infoLeftAnchor;
    public Transform _infoRightAnchor;

	//Properties
	public GameObject StarOne { get { return _starOne; } }
	public GameObject StarTwo { get { return _starTwo; } }
	public GameObject StarThree { get { return _starThree; } }
	
	public UIPanelBase RankOne { get { return _rankOne; } }
	public UIPanelBase RankTwo { get { return _rankTwo; } }
	public UIPanelBase RankThree { get { return _rankThree; } }

    public Transform InfoLeftAnchor { get { return _infoLeftAnchor; } }
    public Transform InfoRightAnchor { get { return _infoRightAnchor; } }
	
	//Methods
	public void BringIn(WorldMapActData.CombatData.EventMasteryLevel mastery)
	{
		// LevelOne reveals rank one, LevelTwo reveals ranks one and two, and LevelThree reveals
		// all three; None reveals nothing. The coroutines run side by side, so their delays of 1,
		// 2 and 3 seconds all count from this call.
		if(mastery == WorldMapActData.CombatData.EventMasteryLevel.LevelOne)
		{
			StartCoroutine(BringInRankOne());
		}
		else if(mastery == WorldMapActData.CombatData.EventMasteryLevel.LevelTwo)
		{
			StartCoroutine(BringInRankOne());
			StartCoroutine(BringInRankTwo());
		}
		else if(mastery == WorldMapActData.CombatData.EventMasteryLevel.LevelThree)
		{
			StartCoroutine(BringInRankOne());
			StartCoroutine(BringInRankTwo());
			StartCoroutine(BringInRankThree());
		}
	}
	
	//Coroutines
	IEnumerator BringInRankOne()
	{
		yield return new WaitForSeconds(1.0f);
		
		// The star must be assigned because it is used without a check; activating it recursively
		// also turns on its children. The rank panel is optional.
		_starOne.SetActiveRecursively(true);
		
		if(_rankOne != null)
		{
			_rankOne.BringIn();
		}
	}
	
	IEnumerator BringInRankTwo()
	{
		yield return new WaitForSeconds(2.0f);
		
		_starTwo.SetActiveRecursively(true);
		
		if(_rankTwo != null)
		{
			_rankTwo.BringIn();
		}
	}
	
	IEnumerator BringInRankThree()
	{
		yield return new WaitForSeconds(3.0f);
		
		_starThree.SetActiveRecursively(true);
		
		if(_rankThree != null)
		{
			_rankThree.BringIn();
		}
	}
}
