// The host's part: the quests' panel on the map, "Quest_panel" (looked up by the tutorial), with QuestsUIController and the panel it
// brings in and dismisses: a row (QuestUIItemController) for each challenge after the story quests' places, which the controller
// skips, the challenges' countdown, the group's reward and its glow, the all-clear label, and the banner it shows when a group is
// cleared or renewed. "ButtonQuests", outside the panel (a closed panel is scaled to nothing), opens and closes it and carries the
// new-challenges tag.
using UnityEngine;

public static partial class Scenes
{
	static void QuestPanel()
	{
		UIPanel panel = Panel(null, "Quest_panel", new Vector3(0f, 0f, 20f));
		Transform t = panel.transform;
		QuestsUIController quests = panel.gameObject.AddComponent<QuestsUIController>();

		int storyQuests = QuestsManager.Instance.MaxStoryQuests;
		quests._objectiveItems = new QuestUIItemController[storyQuests + QuestsManager.Instance.MaxRandomQuests];
		for (int i = storyQuests; i < quests._objectiveItems.Length; i++)
		{
			quests._objectiveItems[i] = QuestRow(t, "Challenge" + (i - storyQuests + 1), new Vector3(0f, 0.4f - (i - storyQuests) * 0.25f, -0.1f));
		}
		quests._counter = Label(t, "LblTime", new Vector3(0.6f, 0.7f, -0.1f), "");
		quests._lblCompleteAll = Label(t, "LblCompleteAll", new Vector3(0f, -0.45f, -0.1f), "");
		quests._reward = Label(t, "LblGroupReward", new Vector3(0.6f, -0.45f, -0.1f), "");
		quests._rewardGlow = Sprite<SimpleSprite>(t, "RewardGlow", new Vector3(0.6f, -0.45f, -0.05f)).gameObject;
		quests._questChallengesStatusControllerPrefab = Asset<GameObject>(Prefabs.QuestChallengesStatus);

		UIButton button = Button(null, "ButtonQuests", new Vector3(1.3f, -0.3f, 10f), null, null);
		quests._closeButton = button;
		quests._questButton = button;
		quests._newChallengeTag = Label(button.transform, "NewChallengeTag", new Vector3(0.05f, 0.05f, -0.1f), "New!").gameObject;
	}

	// A challenge's row: its description (with the reward), XP, progress, and the stamp a finished challenge gets.
	static QuestUIItemController QuestRow(Transform parent, string name, Vector3 localPosition)
	{
		QuestUIItemController row = Child(parent, name, localPosition).AddComponent<QuestUIItemController>();
		Transform t = row.transform;
		row._descriptionControl = Label(t, "LblDescription", new Vector3(-0.4f, 0f, 0f), "");
		row._xpControl = Label(t, "LblXp", new Vector3(0.5f, 0f, 0f), "");
		row._completitionText = Label(t, "LblProgress", new Vector3(0.8f, 0f, 0f), "");
		row._completitionControl = Prefabs.Sprite(t, "Completition", 0.1f, "Empty", "Done");
		// the stamp: a sprite hidden until the challenge is done, its text shown with it
		row._completePanel = Panel(t, "Completed", new Vector3(0.3f, 0f, -0.05f));
		row._completePanel.gameObject.AddComponent<PackedSprite>().Hide(true);
		row._completePanel.gameObject.AddComponent<SpriteText>().text = "Completed";
		return row;
	}
}
