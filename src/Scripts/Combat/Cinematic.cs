using UnityEngine;

/// <summary>
/// A cut scene that a CinematicPlayer plays: placed on the object that holds the scene's
/// animated objects. The combat sets its scene up and restores it through
/// CinematicPlayer.EventSetup.
/// </summary>
public class Cinematic : MonoBehaviour
{
}
