/// <summary>
/// State used to leave the tutorial.
/// </summary>
public class TutorialStateNone : TutorialManager.TutorialState
{
	
}
