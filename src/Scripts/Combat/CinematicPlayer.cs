using UnityEngine;
using System;

/// <summary>
/// Plays cut scenes (Cinematic); before one plays, its listeners set the scene up (EventSetup).
/// </summary>
public class CinematicPlayer : MonoBehaviour
{
	public Action<Cinematic> EventSetup;

	public void Play(Cinematic cinematic)
	{
		if (EventSetup != null)
		{
			EventSetup(cinematic);
		}
	}
}
