using UnityEngine;
/// <summary>
/// State used to control the main tutorial management on the store.
/// </summary>
public class TutorialStateStore : TutorialManager.TutorialState
{
    
    /// <summary>
    /// Override of the update function from the parent.
    /// </summary>
    public override void Update()
    {
    }
}
