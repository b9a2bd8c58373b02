// The host's part: the welcome-back screen's prefab, the card of one day of the daily bonus (DailyBonusCardController): its day,
// the regular and the boosted reward (amount or item name, the currency icons, the item's anchor), the tags and checks of the
// bonus received today, and the "received" mark of the days before.
using UnityEngine;

public static partial class Prefabs
{
	public const string DailyBonusCard = "DailyBonusCard";

	static void WelcomeBack()
	{
		Register(DailyBonusCard, delegate
		{
			GameObject root = Scenes.Child(null, DailyBonusCard, Vector3.zero);
			Transform t = root.transform;
			DailyBonusCardController card = root.AddComponent<DailyBonusCardController>();
			card._dayTextId = "dailyBonusDay";
			card._lblDay = Scenes.Label(t, "LblDay", new Vector3(0f, 0.2f, 0f), "");
			card._dayAwarded = Sprite(t, "DayAwarded", 0.2f, "Off", "On");

			Transform rewards = Scenes.Child(t, "Rewards", Vector3.zero).transform;
			card._objectsToDismiss = new GameObject[] { rewards.gameObject };
			card._lblRegularCurrency = Scenes.Label(rewards, "LblRegular", new Vector3(0f, 0.05f, 0f), "");
			card._lblRegularName = Scenes.Label(rewards, "LblRegularName", new Vector3(0f, 0.05f, 0f), "");
			card._iconSoftCurrencyRegular = Sprite(rewards, "IconRegularSC", 0.05f, "Off", "On");
			card._iconHardCurrencyRegular = Sprite(rewards, "IconRegularHC", 0.05f, "Off", "On");
			card._itemAnchorRegular = Scenes.Child(rewards, "ItemRegular", new Vector3(0f, 0.1f, 0f)).transform;
			card._tagRegular = Sprite(rewards, "TagRegular", 0.05f, "Off", "On");
			card._checkRegular = Sprite(rewards, "CheckRegular", 0.05f, "Off", "On");
			card._lblBoosted = Scenes.Label(rewards, "LblBoostedTitle", new Vector3(0f, -0.1f, 0f), "Boosted");
			card._lblBoostedCurrency = Scenes.Label(rewards, "LblBoosted", new Vector3(0f, -0.15f, 0f), "");
			card._lblBoostedName = Scenes.Label(rewards, "LblBoostedName", new Vector3(0f, -0.15f, 0f), "");
			card._iconSoftCurrencyBoosted = Sprite(rewards, "IconBoostedSC", 0.05f, "Off", "On");
			card._iconHardCurrencyBoosted = Sprite(rewards, "IconBoostedHC", 0.05f, "Off", "On");
			card._itemAnchorBoosted = Scenes.Child(rewards, "ItemBoosted", new Vector3(0f, -0.1f, 0f)).transform;
			card._tagBoosted = Sprite(rewards, "TagBoosted", 0.05f, "Off", "On");
			card._checkBoosted = Sprite(rewards, "CheckBoosted", 0.05f, "Off", "On");
			foreach (PackedSprite sprite in new PackedSprite[] { card._tagRegular, card._checkRegular, card._tagBoosted, card._checkBoosted })
				sprite.Hide(true);
			// the tags of the bonus received today carry their words (shown with the tag's sprite)
			card._tagRegular.gameObject.AddComponent<SpriteText>().text = "Received today";
			card._tagBoosted.gameObject.AddComponent<SpriteText>().text = "Boosted today";

			card._doneText = Scenes.Label(t, "LblDone", Vector3.zero, "Received").gameObject;
			card._doneCheck = Scenes.Child(t, "DoneCheck", new Vector3(0f, -0.1f, 0f));
			card._doneCheckMark = Sprite(card._doneCheck.transform, "Check", 0.1f, "Off", "On");
			return root;
		});
	}
}
