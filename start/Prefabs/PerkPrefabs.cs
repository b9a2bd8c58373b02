// The host's part: the perks overlay (PerkOverlayController with the PerksSet and the perk offers) that the stats screen and the fight's
// prepare screen instantiate, the perk card of its list, the equip card shown for a chosen perk, and the perk frame (a slot or a card's
// frame: its button, icon place, name and price) that the screens and the overlay share.
using UnityEngine;

public static partial class Prefabs
{
	public const string PerksOverlay = "PerksOverlay";
	public const string PerkCard = "PerkCard";
	public const string PerkCardEquip = "PerkCardEquip";

	// the overlay's slots: slot 0 and 1 open, slot 2 bought (PlayerPerks), each with its price (PerkOverlayController.SetSlotPrice)
	public const int PerkSlots = 3;

	static void Perks()
	{
		GameObject card = Register(PerkCard, BuildPerkCard);
		GameObject equipCard = Register(PerkCardEquip, BuildPerkCardEquip);
		Register(PerksOverlay, delegate { return BuildPerksOverlay(card, equipCard); });
	}

	// The overlay is its own root (PerkOverlayController finds its list through _overlay), in front of the screen that opens it.
	static GameObject BuildPerksOverlay(GameObject card, GameObject equipCard)
	{
		GameObject go = Scenes.Child(null, PerksOverlay, new Vector3(0f, 0f, 5f));
		Transform t = go.transform;
		PerkOverlayController overlay = go.AddComponent<PerkOverlayController>();
		overlay._overlay = go;
		overlay._perksSet = Scenes.Asset<PerksSet>("PerksSet");
		overlay._unlockAllOffer = Scenes.Asset<Offer>("PerksUnlockAll");
		overlay._unlockSlot1Offer = Scenes.Asset<Offer>("PerksUnlockSlot1");
		overlay._unlockSlot2Offer = Scenes.Asset<Offer>("PerksUnlockSlot2");
		overlay._perkCardPrefab = card;
		overlay._perkCardEquipPrefab = equipCard;
		overlay._emptyPerkMiniIcon = Scenes.Asset<GameObject>("PerkIcon");
		overlay._titleText = "perksTitle";
		overlay._titleLabel = Scenes.Label(t, "Title", new Vector3(0f, 0.9f, 0f), "").gameObject;
		overlay._hcCurrency = Scenes.Label(t, "LblHardCurrency", new Vector3(1f, 0.9f, 0f), "");
		overlay._dismissButton = Scenes.Button(t, "ButtonBack", new Vector3(-1.3f, 0.8f, 0f), null, null).gameObject;
		UIButton unlockAll = Scenes.Button(t, "ButtonUnlockAll", new Vector3(1.3f, 0.8f, 0f), null, null);
		overlay._unlockAllPerksButton = unlockAll.gameObject;
		overlay._unlockAllPerksPrice = Scenes.Label(unlockAll.transform, "Price", Vector3.zero, "");
		overlay._upArrow = Sprite(t, "UpArrow", 0.1f).gameObject;
		overlay._upArrow.transform.localPosition = new Vector3(1.6f, 0f, 0f);
		overlay._downArrow = Sprite(t, "DownArrow", 0.1f).gameObject;
		overlay._downArrow.transform.localPosition = new Vector3(-1.6f, 0f, 0f);

		overlay._slotGroup = Scenes.Child(t, "SlotGroup", new Vector3(0f, 0.5f, 0f));
		overlay._perkSlotButton = new GameObject[PerkSlots];
		overlay._perkSlotEffect = new PackedSprite[PerkSlots];
		for (int i = 0; i < PerkSlots; i++)
		{
			Transform slot = Scenes.Child(overlay._slotGroup.transform, "Slot" + i, new Vector3(-0.3f + 0.3f * i, 0f, 0f)).transform;
			overlay._perkSlotButton[i] = PerkFrame(slot, "Frame", Vector3.zero, false).gameObject;
			overlay._perkSlotEffect[i] = Sprite(slot, "Effect", 0.1f);
		}

		overlay._perksScrollList = Scenes.Child(t, "PerkList", new Vector3(-1.5f, -0.3f, 0f));
		overlay._scrollList = overlay._perksScrollList.AddComponent<UIScrollList>();
		return go;
	}

	// A card of the list: one rank of a perk, its frame (tapped to choose it), its description and the button that buys the rank.
	static GameObject BuildPerkCard()
	{
		GameObject go = Scenes.Child(null, PerkCard, Vector3.zero);
		Transform t = go.transform;
		PerkCardController card = go.AddComponent<PerkCardController>();
		card._perkFrame = PerkFrame(t, "Frame", Vector3.zero, true).gameObject;
		card._rankDescription = Scenes.Label(t, "Description", new Vector3(0f, -0.1f, 0f), "");
		card._unlockLevelLabel = Scenes.Label(t, "LblUnlockLevel", new Vector3(0f, -0.15f, 0f), "").gameObject;
		card._levelToUnlockTextId = "perkLevelToUnlock";
		card._unlockButtonObject = Scenes.Button(t, "ButtonUnlock", new Vector3(0f, -0.25f, 0f), null, null).gameObject;
		card._unlockButtonObject.AddComponent<UnlockPerkButton>();
		card._rankStars = new PerkRankController[0];
		return go;
	}

	// The card shown over the list for the chosen perk, until a slot is tapped (equip) or its back button.
	static GameObject BuildPerkCardEquip()
	{
		GameObject go = Scenes.Child(null, PerkCardEquip, new Vector3(0f, -0.7f, 4f));
		PerkCardEquipController card = go.AddComponent<PerkCardEquipController>();
		card._cardEquipBackButton = Scenes.Button3D(go.transform, "ButtonBack", new Vector3(0.3f, 0f, 0f));
		card._levelToUnlockTextId = "perkLevelToUnlock";
		return go;
	}

	// A perk frame: the button (tapped to choose a slot or a card), where the perk's icon goes, the perk's name, the button's text, the
	// price of a locked slot and the frame sprite in its states (locked, active, selected, normal). A card's frame also tells the next rank.
	public static PerkFrameController PerkFrame(Transform parent, string name, Vector3 localPosition, bool card)
	{
		GameObject go = Scenes.Child(parent, name, localPosition);
		Transform t = go.transform;
		PerkFrameController frame = go.AddComponent<PerkFrameController>();
		frame._buttonObject = Scenes.Button(t, "Button", Vector3.zero, null, null).gameObject;
		frame._iconPosition = Scenes.Child(t, "Icon", Vector3.zero);
		frame._nameObject = Scenes.Label(t, "Name", new Vector3(0f, 0.07f, 0f), "").gameObject;
		frame._buttonText = Scenes.Label(t, "ButtonText", new Vector3(0f, -0.05f, 0f), "");
		frame._priceText = Scenes.Label(t, "Price", new Vector3(0f, -0.05f, 0f), "");
		frame._frame = Sprite(t, "FrameSprite", 0.1f, "Locked", "Active", "Selected", "Normal");
		frame._frameObject = frame._frame.gameObject;
		frame._tapHereText = "";
		frame._rankStars = new PerkRankController[0];
		frame._nextRankStars = new PerkRankController[0];
		frame._newFrames = new PackedSprite[0];
		if (card)
		{
			frame._nextRankDescriptionLabel = Scenes.Label(t, "NextRank", new Vector3(0f, -0.12f, 0f), "");
			frame._masteredLabel = Scenes.Label(t, "Mastered", new Vector3(0f, -0.12f, 0f), "Mastered");
			frame._newLabel = Scenes.Label(t, "New", new Vector3(0f, 0.1f, 0f), "");
		}
		return frame;
	}
}
