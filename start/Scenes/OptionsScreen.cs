// The host's part: what the options screen (built in WorldMapScene.cs) shows in its tabs - the help, combo, potions, perks and credits
// texts, the about text with the build's values (AboutTextChanger) - and its sounds; the fight's options screen, opened from the pause
// overlay; and the map's scenery that follows the graphics quality (GfxObjectSwitch): the lit torches on the high qualities, plain ones below.
using UnityEngine;

public static partial class Scenes
{
	static void OptionsContent(OptionsController options)
	{
		TabText(options._helpPannelContent, "optionsHelpText");
		TabText(options._comboContent, "optionsComboText");
		TabText(options._potionsContent, "optionsPotionsText");
		TabText(options._perksContent, "optionsPerksText");
		TabText(options._creditsPannelContent, "optionsCreditsText");
		// the text is made from the build's values when the tab is first shown
		SpriteText about = Label(options._aboutPannelContent.transform, "Text", new Vector3(0f, 0.2f, -0.1f), "");
		about.gameObject.AddComponent<AboutTextChanger>()._aboutTextId = "optionsAboutText";
		options._openOptions = new AudioClip("OptionsOpen", 0.3f);
		options._closeOptions = new AudioClip("OptionsClose", 0.3f);
		options._selectCategory = new AudioClip("OptionsSelect", 0.2f);
	}

	// The fight's options screen, the map's: the pause overlay's settings button shows it and its close goes back to the paused fight;
	// while it shows, the overlay's mini store doesn't scroll. The screen is the overlay's options object.
	static GameObject PauseOptions(PauseOverlay pause)
	{
		OptionsController options = Options();
		pause.EventSettings += options.Show;
		options.EventOptionsOpened += pause.DisableListDrag;
		options.EventOptionsClosed += pause.EnableListDrag;
		return options.gameObject;
	}

	static void TabText(GameObject content, string textId)
	{
		Label(content.transform, "Text", new Vector3(0f, 0.2f, -0.1f), LocaleManager.GetString(textId));
	}

	static void MapScenery()
	{
		GameObject scenery = new GameObject("Scenery");
		GfxObjectSwitch qualitySwitch = scenery.AddComponent<GfxObjectSwitch>();
		qualitySwitch._objectList = new GfxObjectSwitch.ObjectQuallity[]
		{
			SceneryObject(scenery.transform, "TorchesLit", GfxQualitySettings.GfxQuality.High, GfxQualitySettings.GfxQuality.Best, GfxQualitySettings.GfxQuality.Extreme),
			SceneryObject(scenery.transform, "TorchesPlain", GfxQualitySettings.GfxQuality.Fallback, GfxQualitySettings.GfxQuality.Low, GfxQualitySettings.GfxQuality.Medium)
		};
	}

	static GfxObjectSwitch.ObjectQuallity SceneryObject(Transform parent, string name, params GfxQualitySettings.GfxQuality[] qualities)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		GfxObjectSwitch.ObjectQuallity entry = new GfxObjectSwitch.ObjectQuallity();
		entry.name = name;
		entry._object = go;
		entry._enabledOnQuality = qualities;
		return entry;
	}
}
