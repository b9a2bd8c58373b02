// The host's part: the TutorialManager's inspector values (its serialized fields, same names), kept as data in src/Data/Tutorial/Tutorial.json.
using UnityEngine;

public class TutorialManagerData : ScriptableObject
{
	public bool _enableTutorial;
	public ItemConsumablePack _tutorialPotion;
	public TutorialData _tutorialData;
}
