// The host's part: the tutorials' screens (the TutorialUI lists of src/Data/Tutorial/Tutorial.json name them). A screen is a text the
// player reads, over a darkened screen that takes no touch (the map and the store lock themselves with their own input blockers).
// The flag tutorial's screen also carries the hand ("pivot") that TutorialStateFlag01 moves onto the battle's panel.
using UnityEngine;

public static partial class Prefabs
{
	static void Tutorials()
	{
		Register("TutorialFlag", delegate
		{
			GameObject root = TutorialScreen("TutorialFlag", "Your first fight awaits: tap Fight!");
			Scenes.Label(Scenes.Child(root.transform, "pivot", Vector3.zero).transform, "Hand", Vector3.zero, "hand");
			return root;
		});
		TutorialScreens("TutorialStore", "Your gold buys a better weapon: tap the store!", "", "Buy the Duellator!",
			"Well done, the Duellator is yours. Tap to continue.");
		TutorialScreens("TutorialBlock", "Your enemy is about to attack. Tap to continue.", "Hold the shield to block!",
			"Well blocked! Tap to continue.");
		TutorialScreens("TutorialDodge", "Your enemy is quick. Tap to continue.", "Tap the left dodge!", "Tap the right dodge!",
			"He is open: swipe to attack!");
		TutorialScreens("TutorialCombo", "Attacks in a row make a combo. Tap to continue.", "Hold the shield to block!",
			"Your special attack is ready: tap it!", "He is stunned: swipe left!", "Now swipe right!", "And left again!", "Great combo! Tap to continue.");
		TutorialScreens("TutorialPotion", "You are hurt: open the potion menu!", "Drink the health potion!",
			"Your health is back. Tap to continue.");
		TutorialScreens("TutorialParry", "Strike back when he attacks. Tap to continue.", "Parry: swipe against his blow!",
			"Parry once more!", "Dodge his rush, then slash!", "He is open: attack!");
	}

	// The screens name1, name2... one for each text ("" leaves the place empty).
	static void TutorialScreens(string name, params string[] texts)
	{
		for (int i = 0; i < texts.Length; i++)
		{
			string screenName = name + (i + 1);
			string text = texts[i];
			if (text.Length > 0)
				Register(screenName, delegate { return TutorialScreen(screenName, text); });
		}
	}

	static GameObject TutorialScreen(string name, string text)
	{
		GameObject root = Scenes.Child(null, name, new Vector3(0f, 0f, 12f));
		Scenes.Sprite<SimpleSprite>(root.transform, "black", Vector3.zero);
		Scenes.Label(root.transform, "tutorialText", new Vector3(0f, 0.5f, -0.1f), text);
		return root;
	}
}
