/*
 * Forwards combat health values to a player Bar and an enemy Bar, and shows a victory or defeat
 * label. The setup methods fill a bar to its total; PlayerHit and EnemyHit pass absolute values,
 * which Bar clamps.
 */
using UnityEngine;

public class CombatGui : MonoBehaviour
{
	public Bar _playerBar;
	public Bar _enemyBar;
	public GUITexture _restartApp;
	public GUIText _restartAppTxt;

	public void PlayerHit( float current )
	{
		_playerBar.Set( current );
	}
	
	public void EnemyHit( float current )
	{
		_enemyBar.Set( current );
	}
	
	public void SetupEnergyBar(float playerTotal, float enemyTotal)
	{
		_playerBar.Setup( playerTotal, playerTotal );
		_enemyBar.Setup( enemyTotal, enemyTotal );
	}

	public void SetupPlayerEnergyBar(float playerTotal)
	{
		_playerBar.Setup( playerTotal, playerTotal );
	}

	public void SetupEnemyEnergyBar(float enemyTotal)
	{
		_enemyBar.Setup( enemyTotal, enemyTotal );
	}

	public void SetVictory()
	{
		_restartAppTxt.text = "Victory";
		// The label stays visible once shown; nothing here hides it again.
		_restartApp.guiTexture.enabled = true;
		_restartAppTxt.guiText.enabled = true;
	}

	public void SetLost()
	{
		_restartAppTxt.text = "Defeat";
		_restartApp.guiTexture.enabled = true;
		_restartAppTxt.guiText.enabled = true;
	}
}
