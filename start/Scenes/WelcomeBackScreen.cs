// The host's part: the welcome-back and daily-bonus screen of the WorldMap scene, hidden until GameManager shows it (on the
// welcome-back manager's EventShowWelcomeScreen, or the HUD's daily-bonus button). "WelcomeBackController" holds the screen:
// the message, its banner (DynamicBanner: a tap opens its link, store item or category), the days' cards, the wins towards
// the boosted bonus and the close button.
using UnityEngine;

public static partial class Scenes
{
	static WelcomeBackController WelcomeBackScreen()
	{
		WelcomeBackController controller = Child(null, "WelcomeBackController", new Vector3(0f, 0f, 1f)).AddComponent<WelcomeBackController>();
		GameObject screen = Panel(controller.transform, "Screen", Vector3.zero).gameObject;
		Transform t = screen.transform;
		controller._screen = screen;
		controller._lblMessage = Label(t, "LblMessage", new Vector3(0f, 0.8f, -0.1f), "");

		SimpleSprite image = Sprite<SimpleSprite>(t, "Banner", new Vector3(0f, 0.5f, -0.1f));
		image.width = 1f;
		image.height = 0.3f;
		DynamicBanner banner = image.gameObject.AddComponent<DynamicBanner>();
		banner._displayImage = image;
		banner._fallBackTexture = new Texture2D(8, 8);
		banner._fallBackTexture.name = "WelcomeBackBanner";
		banner._fallBackUrlWeb = "";
		banner._fallBackStoreCategory = "Consumable";
		Button(t, "ButtonBanner", new Vector3(0f, 0.5f, -0.2f), banner, "OnOfferTap");
		controller._banner = banner;

		controller._dailyBonusCardPrefab = Asset<GameObject>(Prefabs.DailyBonusCard);
		controller._cardsAnchor = Child(t, "Days", new Vector3(-1f, 0f, -0.1f)).transform;
		controller._cardSpacing = new Vector3(0.5f, 0f, 0f);
		controller._lblWins = Label(t, "LblWins", new Vector3(0f, -0.5f, -0.1f), "");
		controller._winsTextId = "dailyBonusWins";
		controller._boostedTodayTextId = "dailyBonusBoostedToday";
		Button(t, "ButtonClose", new Vector3(1.2f, 0.8f, -0.2f), controller, "OnCloseTap");
		screen.SetActive(false);
		return controller;
	}
}
