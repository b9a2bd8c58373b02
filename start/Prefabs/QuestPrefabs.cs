// The host's part: the banner the quest panel shows when a group of challenges is cleared or a new group starts
// (QuestChallengesStatusController on its panel: the texts, the group's reward and the OK button).
using UnityEngine;

public static partial class Prefabs
{
	public const string QuestChallengesStatus = "QuestChallengesStatus";

	static void Quests()
	{
		Register(QuestChallengesStatus, delegate
		{
			UIPanel panel = Scenes.Panel(null, QuestChallengesStatus, new Vector3(0f, 0f, 15f));
			Transform t = panel.transform;
			QuestChallengesStatusController status = panel.gameObject.AddComponent<QuestChallengesStatusController>();
			status._completePanel = panel;
			status._description = Scenes.Label(t, "LblDescription", new Vector3(0f, 0.1f, -0.1f), "");
			status._currencyReward = Scenes.Label(t, "LblCurrencyReward", new Vector3(-0.2f, -0.1f, -0.1f), "");
			status._xpReward = Scenes.Label(t, "LblXpReward", new Vector3(0.2f, -0.1f, -0.1f), "");
			status._labelChallengeCompleted = Scenes.Label(t, "LblChallengeCompleted", new Vector3(0f, 0.3f, -0.1f), "").gameObject;
			status._labelNewChallenge = Scenes.Label(t, "LblNewChallenge", new Vector3(0f, 0.3f, -0.1f), "New challenges!").gameObject;
			status._labelNewChallengeText = Scenes.Label(t, "LblNewChallengeText", new Vector3(0f, 0.1f, -0.1f), "Finish them before the time runs out.").gameObject;
			status._labelQuestCompleted = Scenes.Label(t, "LblQuestCompleted", new Vector3(0f, 0.3f, -0.1f), "Quest complete!").gameObject;
			status._labelNewQuest = Scenes.Label(t, "LblNewQuest", new Vector3(0f, 0.3f, -0.1f), "New quest!").gameObject;
			status._buttonOK = Scenes.Button(t, "ButtonOk", new Vector3(0f, -0.4f, -0.1f), null, null);
			Scenes.Label(status._buttonOK.transform, "Label", Vector3.zero, "");
			return panel.gameObject;
		});
	}
}
