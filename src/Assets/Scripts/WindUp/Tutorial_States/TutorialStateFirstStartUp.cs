using UnityEngine;
/// <summary>
/// State used to control the main tutorial management.
/// </summary>
public class TutorialStateFirstStartUp : TutorialManager.TutorialState
{
    
    /// <summary>
    /// Override of the update function from the parent.
    /// </summary>
    public override void Update()
    {
    }
}
