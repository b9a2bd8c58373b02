/*
 * Front for the end-of-battle windows. Awake fetches the victory, defeat and second-chance
 * controllers from the same GameObject and instantiates the victory feedback, and the other
 * methods forward to one of them. The setters and Show methods therefore need Awake to have run
 * and ClearMemory not to have.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResultWindowsController : MonoBehaviour
{

	public GameObject _victoryFeedbackPrefab;

	private GameObject _victoryFeedback;
	private VictoryFeedbackController _victoryFeedbackController;
	
	private CombatVictoryWindowController _combatVictoryWindowController;
	private CombatDefeatWindowController _combatDefeatWindowController;
	private SecondChanceWindowController _secondChanceWindowController;
	
	/// <summary>
	/// Navigation callbacks go to both result controllers, so either window leads to the same
	/// screens.
	/// </summary>
	public void SetEventGoToWorldMap(Action e){
		_combatVictoryWindowController.EventGoToWorldMap = e;
		_combatDefeatWindowController.EventGoToWorldMap = e;
	}
	
	public void SetEventGoToCinematic(Action e){
		_combatVictoryWindowController.EventGoToCinematic = e;
		_combatDefeatWindowController.EventGoToCinematic = e;
	}
	
	public void SetEventGoToStore(Action e){
		_combatVictoryWindowController.EventGoToStore = e;
		_combatDefeatWindowController.EventGoToStore = e;
	}
	
	public void SetEventGoToCharacterStats(Action e){
		_combatVictoryWindowController.EventGoToStatsMenu = e;
		_combatDefeatWindowController.EventGoToStatsMenu = e;
	}
	
	/// <summary>
	/// Only the defeat controller gets a restart callback.
	/// </summary>
	public void SetEventRestartBattle(Action e){
		_combatDefeatWindowController.EventRestartBattle = e;
	}

	private void Awake()
	{
		// The feedback object is created once and kept inactive until ShowVictoryFeedback.
		_victoryFeedback = Instantiate(_victoryFeedbackPrefab) as GameObject;
		_victoryFeedbackController = _victoryFeedback.GetComponent<VictoryFeedbackController>();
		_victoryFeedback.SetActiveRecursively(false);
		
		_combatVictoryWindowController = gameObject.GetComponent<CombatVictoryWindowController>();
		_combatDefeatWindowController = gameObject.GetComponent<CombatDefeatWindowController>();
		_secondChanceWindowController = gameObject.GetComponent<SecondChanceWindowController>();
	}
	
	public void ShowResultVictoryWindow(ResultVictoryData data, PerkController perkController)
	{
		_combatVictoryWindowController.ShowResultVictoryWindow(data, perkController);
	}
	
	public void ShowResultDefeatWindow(ResultDefeatData data)
	{
		_combatDefeatWindowController.ShowResultDefeatWindow(data);
	}
	
	public void ShowSecondChanceWindow(List<Quest> questWonDuringCombat, PlayerProfile profile)
	{
		// Resets the countdown to its full length before the window opens, so each use starts with
		// a full timer.
		_secondChanceWindowController.Reset();
		_secondChanceWindowController.ShowSecondChanceWindow(questWonDuringCombat, profile);
	}
	
	public void ShowVictoryFeedback(ResultVictoryData data)
	{
		// The data is passed to Init before the object is activated.
		_victoryFeedbackController.Init(data);
		_victoryFeedback.SetActiveRecursively(true);
	}
	
	public void HideVictoryFeedback()
	{
		_victoryFeedback.SetActiveRecursively(false);
	}
	
	public void HideSecondChanceFeedback()
	{
		_secondChanceWindowController.HideWindow();
	}
	
	/// <summary>
	/// Drops the controller references; after this, any forwarding call dereferences null. The
	/// victory feedback object itself is kept.
	/// </summary>
	public void ClearMemory(){
		_victoryFeedbackController = null;
		_combatVictoryWindowController = null;
		_combatDefeatWindowController = null;
		_secondChanceWindowController = null;
	}
}
