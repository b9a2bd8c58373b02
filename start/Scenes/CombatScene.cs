// The host's part: the Combat scene (GameManager.SCENE_COMBAT), in its plainest form: the objects, names, tags,
// components and fields that the fight's code looks up or reads, nothing for looks.
using UnityEngine;

public static partial class Scenes
{
	// the HUD's unit: a button's width on the UI camera
	const float Unit = 0.2f;

	/// <summary>
	/// These three prefabs are static, so they outlive a single build of the scene.
	/// BuildFightPrefabs fills all three together, and each later call of Combat hands the same
	/// objects to CombatController and PerkController.
	/// </summary>
	static GameObject _playerPrefab;
	static GameObject _enemyPrefab;
	static GameObject _perkSlotFramePrefab;

	/// <summary>
	/// Order matters here. BuildFightPrefabs has to run before the prefab fields are read at 198,
	/// 199 and 208, or the first fight would get nulls. The UI camera object must exist before Hud,
	/// CombatPrepare, PauseOverlay and ResultWindows, because each of them parents its screen under
	/// it.
	/// </summary>
	static void Combat()
	{
		BuildFightPrefabs();

		GameObject mainCamera = MainCamera().gameObject;
		mainCamera.AddComponent<CameraController>();
		mainCamera.AddComponent<CombatCameraController>()._defaultCameraConfiguration = Resources.Load<CombatCameraConfig>("CombatCamera");

		// This one transform is shared by CombatController (200) and the blood controller (182),
		// so blood spawns wherever the fight is placed.
		GameObject combatPosition = new GameObject("CombatPosition");

		// FightUICamera returns the UI camera's GameObject with the feedback components added.
		// That object is the parent that every fight screen below is built under.
		GameObject uiCamera = FightUICamera();
		UIManager();

		// the effects the fight spawns, found by name
		GameObject effects = new GameObject("GeneralEffectsController");
		GeneralEffectsController general = effects.AddComponent<GeneralEffectsController>();
		general.EnemySpecialAttackSparkSpawner = new GameObject("EnemySpecialAttackSparkSpawner");
		// These GetComponent calls read components that are not added here, so they rely on them
		// being on the object once GeneralEffectsController is added. In this section, only
		// GeneralEffectsController and PowerUpEffectsController are added explicitly.
		effects.GetComponent<ParryEffectController>()._parryParticle = FightPrefab("Effect");
		SparkEffectController spark = effects.GetComponent<SparkEffectController>();
		spark._sparkParticle = FightPrefab("Effect");
		spark._criticalParticle = FightPrefab("Effect");
		EnemyEffectsController enemyEffects = effects.GetComponent<EnemyEffectsController>();
		// A chained assignment gives all three fields the one object returned by a single
		// FightPrefab call.
		enemyEffects._commonEffect = enemyEffects._blocklessEffect = enemyEffects._dodgelessEffect = FightPrefab("Effect");
		enemyEffects._giantCommonEffect = enemyEffects._giantBlocklessEffect = enemyEffects._giantDodgelessEffect = FightPrefab("Effect");
		BloodEffectsController blood = effects.GetComponent<BloodEffectsController>();
		blood._bloodParticlePlayer = blood._bloodParticleEnemy = blood._bloodFlowHeadEmitterEnemy = blood._bloodFlowNeckEmitterEnemy = FightPrefab("Effect");
		blood._bloodPoolPlayer = BloodPool(effects, "BloodPoolPlayer");
		blood._bloodPoolEnemy = BloodPool(effects, "BloodPoolEnemy");
		blood._spawnPosition = combatPosition.transform;
		PlayerEffectsController playerEffects = effects.GetComponent<PlayerEffectsController>();
		playerEffects._scratchEffect = playerEffects._attackEffect = playerEffects._comboEffect = FightPrefab("Effect");
		playerEffects._criticalAttackEffect = playerEffects._specialAttackEffect = FightPrefab("Effect");
		// The normal and drain spawn points share one transform, the "SpawnPosition" child.
		playerEffects._spawnPosition = playerEffects._spawnPositionDrain = FightChild(effects, "SpawnPosition").transform;
		playerEffects._spawnPositionSpecialAttackCenter = FightChild(effects, "SpecialCenter").transform;
		playerEffects._spawnPositionSpecialAttackLeft = FightChild(effects, "SpecialLeft").transform;
		playerEffects._spawnPositionSpecialAttackRight = FightChild(effects, "SpecialRight").transform;
		PowerUpEffectsController powerUp = effects.AddComponent<PowerUpEffectsController>();
		powerUp._healthPotionEffect = powerUp._attackPowerPotionEffect = powerUp._staminaPotionEffect = powerUp._reviveEffect = FightPrefab("Effect");

		// Nothing here keeps a reference to the two trails, so only their names tie them to the
		// fight.
		foreach (string trail in new string[] { "EnemyRightWeaponTrail", "EnemyLeftWeaponTrail" })
			new GameObject(trail).AddComponent<EnemyWeaponTrail>();

		// Besides CombatController, this object also gets InputController and GuiController
		// (through Hud) and PerkController.
		GameObject controller = new GameObject("CombatController");
		CombatController combat = controller.AddComponent<CombatController>();
		combat._playerPrefab = _playerPrefab;
		combat._enemyPrefab = _enemyPrefab;
		combat._combatPosition = combatPosition.transform;
		combat._crowdController = Crowd();
		combat._cinematicPlayer = new GameObject("CinematicPlayer").AddComponent<CinematicPlayer>();
		combat._combatPrepareController = CombatPrepare(uiCamera);
		combat._pauseOverlay = PauseOverlay(uiCamera);
		Hud(controller, uiCamera);
		PerkController perks = controller.AddComponent<PerkController>();
		perks._perksOverlayPrefab = Asset<GameObject>(Prefabs.PerksOverlay);
		perks._perkCombatSlotFrame = _perkSlotFramePrefab;
		// The prepare screen's slots hang under its "PerkSlots" child. With Unit 0.2, slot i sits
		// at x = (-2 + 2i) × 0.2 and y = -0.4, so slots 0, 1 and 2 fall at x -0.4, 0 and 0.4.
		GameObject prepareSlots = FightChild(combat._combatPrepareController.gameObject, "PerkSlots");
		// The array and the loop are both bounded by Prefabs.PerkSlots, so every entry is filled.
		perks._perkCombatPrepareSlots = new PerkFrameController[Prefabs.PerkSlots];
		for (int i = 0; i < Prefabs.PerkSlots; i++)
			perks._perkCombatPrepareSlots[i] = Prefabs.PerkFrame(prepareSlots.transform, "Slot" + i, new Vector3((-2f + 2f * i) * Unit, -2f * Unit, 0f), false);

		ResultWindows(uiCamera);
	}

	// The arena's crowd: its murmur and the cheers, gasps and boos it plays through the SoundManager.
	static CrowdController Crowd()
	{
		// Each kind of crowd reaction gets a one-clip array. The murmur is the only clip that is
		// not in an array.
		CrowdController crowd = new GameObject("Crowd").AddComponent<CrowdController>();
		crowd._ambientLoop = new AudioClip("CrowdMurmur", 8f);
		crowd._cheerClips = new AudioClip[] { new AudioClip("CrowdCheer", 1.5f) };
		crowd._bigCheerClips = new AudioClip[] { new AudioClip("CrowdBigCheer", 2.5f) };
		crowd._gaspClips = new AudioClip[] { new AudioClip("CrowdGasp", 1f) };
		crowd._booClips = new AudioClip[] { new AudioClip("CrowdBoo", 2f) };
		return crowd;
	}

	#region The UI camera and its feedback

	static GameObject FightUICamera()
	{
		GameObject go = UICamera().gameObject;

		TextFeedbackCombatController text = go.AddComponent<TextFeedbackCombatController>();
		// Every text below is its own TextFeedback child of this single "Feedback" screen, which
		// sits 10 units in front of the camera.
		GameObject feedback = FightScreen(go, "Feedback", 10f);
		text._outOfStamina = FightText(feedback, "OutOfStamina");
		text._regularBlockSuccessful = FightText(feedback, "RegularBlockSuccessful");
		text._regularBlockFail = FightText(feedback, "RegularBlockFail");
		text._lastBlockSuccessful = FightText(feedback, "LastBlockSuccessful");
		text._lastBlockFail = FightText(feedback, "LastBlockFail");
		text._dodgeSuccessful = FightText(feedback, "DodgeSuccessful");
		text._dodgeFail = FightText(feedback, "DodgeFail");
		text._dodgeLastSuccessful = FightText(feedback, "DodgeLastSuccessful");
		text._dodgeLastFail = FightText(feedback, "DodgeLastFail");
		text._parrySuccessful = FightText(feedback, "ParrySuccessful");
		text._parryFail = FightText(feedback, "ParryFail");
		text._parryLastSuccessful = FightText(feedback, "ParryLastSuccessful");
		text._parryLastFail = FightText(feedback, "ParryLastFail");
		text._scratch = FightText(feedback, "Scratch");
		text._goodHit = FightText(feedback, "GoodHit");
		text._hitCounter = FightText(feedback, "HitCounter");
		text._hit = FightText(feedback, "Hit");
		text._lastAttack = FightText(feedback, "LastAttack");
		text._attackMissed = FightText(feedback, "AttackMissed");
		text._attackBlocked = FightText(feedback, "AttackBlocked");
		text._lastEnemyAttack = FightText(feedback, "LastEnemyAttack");
		text._perfectBreak = FightText(feedback, "PerfectBreak");
		text._perfectBreak2 = FightText(feedback, "PerfectBreak2");
		text._special = FightText(feedback, "Special");
		text._victory = FightText(feedback, "Victory");
		text._lost = FightText(feedback, "Lost");
		text._healthPotion = FightText(feedback, "HealthPotion");
		text._attackPowerPotion = FightText(feedback, "AttackPowerPotion");
		text._staminaPotion = FightText(feedback, "StaminaPotion");
		text._fullHealth = FightText(feedback, "FullHealth");

		// the texts (ids without an entry in the strings file show as written)
		text._outOfStaminaTextId = "Out of stamina!";
		text._regularBlockSuccessfulTextId = "Blocked!";
		text._regularBlockFailTextId = "Block failed";
		text._lastBlockSuccessfulTextId = "Great block!";
		text._lastBlockFailTextId = "Block failed";
		text._dodgeSuccessfulTextId = "Dodged!";
		text._dodgeFailTextId = "Dodge failed";
		text._dodgeLastSuccessfulTextId = "Great dodge!";
		text._dodgeLastFailTextId = "Dodge failed";
		text._parrySuccessfulTextId = "Parried!";
		text._parryFailTextId = "Parry failed";
		text._parryLastSuccessfulTextId = "Great parry!";
		text._parryLastFailTextId = "Parry failed";
		text._scratchTextId = "Graze";
		text._goodHitTextId = "Hit!";
		text._criticalHitTextId = "Critical!";
		// The {0} in these ids takes a number from whoever shows the text. For a count of 5, the
		// combo texts read "5-hit combo!", with one to three exclamation marks depending on which
		// of the three ids is used.
		text._hitCounterTextId = "{0}";
		text._hitTextId = "hit";
		text._hitsTextId = "hits";
		text._lastAttackId1 = "{0}-hit combo!";
		text._lastAttackId2 = "{0}-hit combo!!";
		text._lastAttackId3 = "{0}-hit combo!!!";
		text._attackMissedTextId = "Missed";
		text._attackBlockedTextId = "Attack blocked";
		text._lastEnemyAttackTextId = "Watch out!";
		text._perfectBreakTextId = "Perfect break!";
		text._perfectBreak2TextId = "Perfect break!";
		text._specialTextId = "Special attack!";
		text._victoryTextId = "Victory!";
		text._lostTextId = "Defeat";
		text._healthPotionId = "Health potion";
		text._attackPowerPotionId = "Attack potion";
		text._staminaPotionId = "Stamina potion";
		text._fullHealthId = "Full health";

		// The quest popup reuses the feedback screen and the same text-object recipe as the combat
		// texts.
		go.AddComponent<PopupFeedbackCombatController>()._popUp = FightText(feedback, "QuestPopup");
		go.AddComponent<HudFade>()._texture = FightPrefab("ScreenTexture");
		go.AddComponent<HudFlash>()._texture = FightPrefab("ScreenTexture");
		HudBlood hudBlood = go.AddComponent<HudBlood>();
		// All eight directions of the screen blood point at the same single loaded "Effect"
		// object.
		hudBlood._bloodUp = hudBlood._bloodDown = hudBlood._bloodRight = hudBlood._bloodLeft = FightPrefab("Effect");
		hudBlood._bloodUpRight = hudBlood._bloodUpLeft = hudBlood._bloodDownLeft = hudBlood._bloodDownRight = FightPrefab("Effect");
		return go;
	}

	// A text that pops up over the fight (its show clip plays forwards, then backwards to hide it).
	static TextFeedback FightText(GameObject parent, string name)
	{
		// FightChild copies the parent's layer, and that parent may not be on the UI layer
		// (LifeBarText's root is a fresh GameObject), so the layer is set explicitly here.
		GameObject go = FightChild(parent, name);
		go.layer = UILayer;
		go.AddComponent<Animation>().clip = Resources.Load<AnimationClip>("UI_TextFeedback");
		go.AddComponent<SpriteText>();
		go.AddComponent<AnimationUtil>();
		return go.AddComponent<TextFeedback>();
	}

	#endregion

	#region The HUD (CombatController's object: InputController and GuiController)

	/// <summary>
	/// Each HudButton call returns the touch area to InputController and hands the sprite child to
	/// GuiController through out. Input and GUI therefore refer to parts of the same button.
	/// Positions are in HUD units: ButtonLeft's (-6, 0) becomes localPosition (-1.2, 0, 0).
	/// </summary>
	static void Hud(GameObject controller, GameObject uiCamera)
	{
		GameObject hud = FightScreen(uiCamera, "HUD", 10f);
		InputController input = controller.AddComponent<InputController>();
		GuiController gui = controller.AddComponent<GuiController>();

		input._objectLeftButton = HudButton(hud, "ButtonLeft", -6f, 0f, out gui._objectLeftButton, "Active", "Pressed", "Disabled");
		input._objectRightButton = HudButton(hud, "ButtonRight", 6f, 0f, out gui._objectRightButton, "Active", "Pressed", "Disabled");
		input._objectBlockButton = HudButton(hud, "ButtonShield", -6f, -3f, out gui._objectBlockButton, "Pressed", "BlockInProgress", "StaminaOut", "Active", "Disabled");
		// The shield controller goes on the sprite child, not on the button object.
		gui._objectBlockButton.gameObject.AddComponent<ShieldButtonController>();
		input._objectPauseButton = HudButton(hud, "ButtonPause", 6f, 4f, out gui._objectPauseButton, "Over", "Pause");
		PackedSprite skipSprite;
		// Skip is given no sprite states, and its sprite is dropped. The GUI gets the button's
		// label child instead.
		input._objectSkipButton = HudButton(hud, "ButtonSkip", 6f, -4f, out skipSprite);
		gui._objectSkipButton = FightLabel(input._objectSkipButton.gameObject, "Label", "Skip").gameObject;
		input._objectPotionMenuButton = HudButton(hud, "ButtonPotions", -4f, -4f, out gui._objectPotionMenuButton, "active", "deactive");

		// the potion panel rises over the potion menu button: health, attack power, stamina
		GameObject potionPanel = FightChild(hud, "PotionMenu", -4f * Unit, -2.5f * Unit, 0f);
		potionPanel.AddComponent<UIPanel>();
		potionPanel.AddComponent<PotionMenuController>();
		gui._objectPotionMenuPanel = potionPanel;
		// The input and GUI arrays run in parallel, so index i in both is the same potion, in the
		// order health, attack, stamina.
		input._objectPotionButtons = new UIButton[3];
		gui._objectPotionButtons = new GameObject[3];
		string[] potions = { "PotionHealth", "PotionAttack", "PotionStamina" };
		for (int i = 0; i < 3; i++)
		{
			PackedSprite sprite;
			// Buttons stack upward from the panel's origin by 1.2 units each: y is 0, 0.24 and
			// 0.48, with the panel itself at (-0.8, -0.5).
			input._objectPotionButtons[i] = HudButton(potionPanel, potions[i], 0f, i * 1.2f, out sprite, "active", "deactive");
			gui._objectPotionButtons[i] = input._objectPotionButtons[i].gameObject;
			// Each potion button also carries an "Amount" label and a "Timer" bar, the bar with
			// the default filled states.
			FightLabel(gui._objectPotionButtons[i], "Amount", "");
			FightBar(gui._objectPotionButtons[i], "Timer");
		}

		// the special attack: its button, bar, level number and glows
		PackedSprite specialSprite;
		input._objectSpecialAttackButton = HudButton(hud, "ButtonSpecial", 0f, -4f, out specialSprite, "enable", "disable");
		GameObject special = input._objectSpecialAttackButton.gameObject;
		SpecialAttackButtonController specialController = special.AddComponent<SpecialAttackButtonController>();
		// This bar names three level states in place of the default "normal" and "buffed".
		specialController._progressBarObject = FightBar(special, "Bar", "level1", "level2", "level3").gameObject;
		specialController._progressBarNumberObject = FightLabel(special, "Level", "0").gameObject;
		specialController._focusObject = FightSprite(special, "Focus").gameObject;
		specialController._blinkObject = FightSprite(special, "Blink").gameObject;
		specialController._focusInSprite = FightSprite(special, "FocusIn").gameObject;
		// There are four bar-level sprites (Level0 to Level3), but only three glows and three text
		// colours.
		specialController._barLevels = new GameObject[] { FightSprite(special, "Level0").gameObject, FightSprite(special, "Level1").gameObject, FightSprite(special, "Level2").gameObject, FightSprite(special, "Level3").gameObject };
		specialController._glow = new GameObject[] { FightSprite(special, "Glow1").gameObject, FightSprite(special, "Glow2").gameObject, FightSprite(special, "Glow3").gameObject };
		specialController._TextLevelColors = new Color[] { Color.white, Color.yellow, Color.red };
		gui._specialAttackGroup = special;

		gui._playerLifeBarGroup = LifeBarGroup(hud, "PlayerLife", -3f, 4f);
		gui._enemyLifeBarGroup = LifeBarGroup(hud, "EnemyLife", 3f, 4f);
		gui._staminaLifeBarGroup = LifeBarGroup(hud, "Stamina", -3f, 3.5f);
		// In the group, the only LifeBar is the one LifeBarGroup adds to "Bar", so that bar is the
		// one that receives the "Stamina" tag.
		gui._staminaLifeBarGroup.GetComponentInChildren<LifeBar>().gameObject.tag = "Stamina";
		gui._attackPowerIconObject = FightSprite(hud, "BuffAttackPower").gameObject;
		gui._attackPowerIconObject.AddComponent<BounceAlpha>();
		gui._staminaIconObject = FightSprite(hud, "BuffStamina").gameObject;
		gui._staminaIconObject.AddComponent<BounceAlpha>();
		// The three perk slots are empty children at the HUD's origin.
		gui._perkSlots = new GameObject[] { FightChild(hud, "PerkSlot0"), FightChild(hud, "PerkSlot1"), FightChild(hud, "PerkSlot2") };
		gui._cinematicsStripTop = FightSprite(hud, "StripTop");
		gui._cinematicsStripTop.gameObject.AddComponent<UIPanel>();
		gui._cinematicsStrioBottom = FightSprite(hud, "StripBottom");
		gui._cinematicsStrioBottom.gameObject.AddComponent<UIPanel>();
		gui._objectsQteArrow = FightBar(hud, "QteArrow");

		// The blocker's collider starts disabled, so it takes no touches until something enables
		// it.
		input._inputBlocker = FightChild(hud, "InputBlocker").AddComponent<BoxCollider>();
		input._inputBlocker.enabled = false;
	}

	/// <summary>
	/// x and y are in HUD units. The group holds the main "Bar" with its LifeBar, a "BackBar" used
	/// as the yellow bar, and a "Value" label. Each call builds two new text prefabs, so every
	/// group has feedback of its own.
	/// </summary>
	static GameObject LifeBarGroup(GameObject parent, string name, float x, float y)
	{
		GameObject group = FightChild(parent, name, x * Unit, y * Unit, 0f);
		UIProgressBar bar = FightBar(group, "Bar");
		LifeBar life = bar.gameObject.AddComponent<LifeBar>();
		life._yellowBar = FightBar(group, "BackBar").gameObject;
		life._textFeedBack = LifeBarText("Feedback");
		life._bigTextFeedBack = LifeBarText("BigFeedback");
		// Both colours start green, so the current colour matches the main one from the start.
		life._mainColor = life._currentColor = Color.green;
		FightLabel(group, "Value", "");
		return group;
	}

	// The prefab of a life bar's change: its text hides itself, then destroys its copy (the text's parent).
	static GameObject LifeBarText(string name)
	{
		return EngineHost.BuildPrefab(delegate
		{
			GameObject root = new GameObject(name);
			FightText(root, "Text")._autoDestroy = true;
			return root;
		});
	}

	#endregion

	#region The prepare screen

	/// <summary>
	/// The screen sits 10 units before the UI camera and carries its UIPanel on the same object.
	/// Fight, at (0, 1), ends up at (0, 0.2).
	/// </summary>
	static CombatPrepareController CombatPrepare(GameObject uiCamera)
	{
		GameObject go = FightScreen(uiCamera, "CombatPrepare", 10f);
		CombatPrepareController prepare = go.AddComponent<CombatPrepareController>();
		prepare._panel = go.AddComponent<UIPanel>();
		PackedSprite sprite;
		// The same sprite variable is overwritten by each HudButton call. It is first read at 445,
		// where it holds the Upgrade button's sprite, the one with the Armor, Helmet, Shield and
		// Weapon states.
		prepare._fightButton = HudButton(go, "Fight", 0f, 1f, out sprite);
		FightLabel(prepare._fightButton.gameObject, "Label", "Fight");
		prepare._backButton = HudButton(go, "Back", -6f, 4f, out sprite);
		prepare._getMorePotionsButton = HudButton(go, "GetMorePotions", 2f, 1f, out sprite);
		prepare._lifeBarsButton = HudButton(go, "LifeBars", 4f, 1f, out sprite);
		prepare._potionsLabel = FightLabel(go, "Potions", "");
		prepare._showDelay = 0.5f;

		// the enemy's name, rank and threat; the upgrade the store suggests against him: its button and the store card it slides out
		EnemyInfoUI info = FightChild(go, "EnemyInfo", 4f * Unit, 4f * Unit).AddComponent<EnemyInfoUI>();
		info._threat = Asset<ThreatLevelData>("ThreatLevels");
		info._lblEnemyName = FightLabel(info.gameObject, "Name", "");
		info._lblEnemyRank = FightLabel(info.gameObject, "Rank", "");
		info._lblEnemyThreat = FightLabel(info.gameObject, "Threat", "");
		prepare._enemyInfo = info;
		UpgradeButtonController upgrade = HudButton(go, "Upgrade", -4f, 1f, out sprite, "Armor", "Helmet", "Shield", "Weapon").gameObject.AddComponent<UpgradeButtonController>();
		upgrade._buttonIcon = sprite;
		upgrade._skullImage = FightSprite(upgrade.gameObject, "Skull");
		upgrade._skullText = FightLabel(upgrade.gameObject, "Warning", "");
		upgrade._upgradeInfoText = FightLabel(upgrade.gameObject, "Description", "");
		upgrade._lblItemType = FightLabel(upgrade.gameObject, "ItemType", "");
		prepare._upgradeButton = upgrade;
		// the card rests beside the button, behind the screen's controls, until the button slides it out
		GameObject card = (GameObject)Object.Instantiate(Asset<GameObject>(Prefabs.ItemCard));
		card.transform.parent = FightChild(go, "StoreCard", -2f * Unit, 1f * Unit, 0.5f).transform;
		// Setting transform.parent keeps the card's world position, so this reset is what places
		// the card at StoreCard's origin.
		card.transform.localPosition = Vector3.zero;
		prepare._storeCard = card.GetComponent<ItemCardController>();
		// Show and hide share one clip. It is added once under its own name, so it can be played
		// by that name.
		prepare._showCardAnim = prepare._hideCardAnim = Asset<AnimationClip>("UI_TextFeedback");
		card.AddComponent<Animation>().AddClip(prepare._showCardAnim, prepare._showCardAnim.name);
		return prepare;
	}

	#endregion

	#region Prefabs made once from the data (the player's and enemy's inspector values are data)

	/// <summary>
	/// Only _playerPrefab is checked, but all three prefabs are set in this one call, so that
	/// single null check covers them. The data asset is loaded once and read by the player prefab's
	/// builder.
	/// </summary>
	static void BuildFightPrefabs()
	{
		if (_playerPrefab != null)
			return;

		PlayerPrefabData data = Resources.Load<PlayerPrefabData>("PlayerPrefabData");
		_playerPrefab = EngineHost.BuildPrefab(delegate
		{
			GameObject go = new GameObject("Player");
			PlayerController player = go.AddComponent<PlayerController>();
			// The player prefab takes four values from the data asset. The enemy prefab is given
			// no data here.
			player._playerCombatData = data._playerCombatData;
			player._perfectBreakConfig = data._perfectBreakConfig;
			player._lifeLossProfile = data._lifeLossProfile;
			player._noGrazeEnabled = data._noGrazeEnabled;
			go.AddComponent<PlayerSoundController>();
			return go;
		});
		_enemyPrefab = EngineHost.BuildPrefab(delegate
		{
			GameObject go = new GameObject("Enemy");
			go.AddComponent<EnemyController>();
			go.AddComponent<EnemySoundController>();
			return go;
		});
		_perkSlotFramePrefab = EngineHost.BuildPrefab(delegate
		{
			GameObject go = new GameObject("PerkCombatSlotFrame");
			go.AddComponent<PackedSprite>();
			// The slot frame's icon is a plain child that takes the frame's layer.
			FightChild(go, "Icon");
			return go;
		});
	}

	// The pool of blood under a fallen fighter: a mesh that its clips show and fade.
	static GameObject BloodPool(GameObject parent, string name)
	{
		// The pool component sits on the parent, while the mesh child carries the renderer and the
		// animation. Both clips are added under their own names, so each can be played by name.
		GameObject go = FightChild(parent, name);
		BloodPoolEffect pool = go.AddComponent<BloodPoolEffect>();
		pool._bloodPoolMesh = FightChild(go, "Mesh");
		pool._bloodPoolMesh.AddComponent<MeshRenderer>();
		Animation animation = pool._bloodPoolMesh.AddComponent<Animation>();
		pool._bloodPoolAnimation = Resources.Load<AnimationClip>("FX_BloodPool");
		pool._bloodPoolFadeAnimation = Resources.Load<AnimationClip>("FX_BloodPoolFade");
		animation.AddClip(pool._bloodPoolAnimation, pool._bloodPoolAnimation.name);
		animation.AddClip(pool._bloodPoolFadeAnimation, pool._bloodPoolFadeAnimation.name);
		return go;
	}

	#endregion

	#region UI helpers

	// A screen's root before the UI camera; its controls are laid out in HUD units (Unit wide).
	static GameObject FightScreen(GameObject uiCamera, string name, float z)
	{
		// A screen is a child of the camera at (0, 0, z). Its controls then position themselves
		// relative to it.
		return FightChild(uiCamera, name, 0f, 0f, z);
	}

	/// <summary>
	/// Every call loads by name again; nothing here caches the result.
	/// </summary>
	static GameObject FightPrefab(string name)
	{
		return Resources.Load<GameObject>(name);
	}

	/// <summary>
	/// The parent must not be null, because its layer is read first. Parenting happens before
	/// localPosition is set, so x, y and z are relative to the parent.
	/// </summary>
	static GameObject FightChild(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// A button of the HUD: the touch area (UIButton with a collider) and its sprite with the states the GUI shows.
	static UIButton HudButton(GameObject parent, string name, float x, float y, out PackedSprite sprite, params string[] states)
	{
		// The grid position in units is scaled here, and the collider is sized from Unit, so
		// buttons stay one grid step apart.
		GameObject go = FightChild(parent, name, x * Unit, y * Unit, 0f);
		go.layer = UILayer;
		UIButton button = go.AddComponent<UIButton>();
		Collider(go, Unit * 0.9f);
		sprite = FightSprite(go, "Sprite", states);
		return button;
	}

	static PackedSprite FightSprite(GameObject parent, string name, params string[] states)
	{
		GameObject go = FightChild(parent, name);
		go.layer = UILayer;
		PackedSprite sprite = go.AddComponent<PackedSprite>();
		// There is one UV animation per state name, so with no states named the sprite gets an
		// empty array.
		sprite.animations = new UVAnimation[states.Length];
		for (int i = 0; i < states.Length; i++)
			sprite.animations[i] = new UVAnimation { name = states[i] };
		return sprite;
	}

	static SpriteText FightLabel(GameObject parent, string name, string text)
	{
		GameObject go = FightChild(parent, name);
		go.layer = UILayer;
		SpriteText label = go.AddComponent<SpriteText>();
		label.Text = text;
		return label;
	}

	// the filled sprite's animations: a life bar's "normal" and "buffed" unless others are named (the special bar's levels)
	static UIProgressBar FightBar(GameObject parent, string name, params string[] filledStates)
	{
		GameObject go = FightChild(parent, name);
		go.layer = UILayer;
		UIProgressBar bar = go.AddComponent<UIProgressBar>();
		// A bar has exactly one filled layer and one empty layer. The empty layer never gets
		// states, and the filled layer falls back to "normal" and "buffed" when filledStates is
		// empty.
		bar.filledLayers = new SpriteRoot[] { FightSprite(go, "Filled", filledStates.Length > 0 ? filledStates : new[] { "normal", "buffed" }) };
		bar.emptyLayers = new SpriteRoot[] { FightSprite(go, "Empty") };
		return bar;
	}

	#endregion
}
