/*
 * Drives the world map overlay. Init fills the currency, XP, battle and mastery labels, adds store
 * badges and builds a row of waypoint buttons; Start then sets _initialized, which the waypoint,
 * options, currency, badge and menu tap handlers check before acting. Each frame, Update selects
 * the waypoint button whose map x is nearest the map camera's x, so Init must have built the
 * buttons before the first Update that has waypoints. Taps are not acted on here but forwarded
 * through the public System.Action events; handlers that null-check their event do nothing when it
 * is unassigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMapUIController : MonoBehaviour {
	public UIComponents _uiComponents;
	/// <summary>
	/// Enabling this collider is how all buttons are disabled; the store button is moved on z
	/// relative to it by EnableStoreButton and DisableStoreButton.
	/// </summary>
	public BoxCollider _inputBlocker;
	public OptionsController _optionsController;
	public ItemData _addSoftCurrencyItem;
	public ItemData _addHardCurrencyItem;
	public StoreOfferBannersData _storeOfferData;
	
	/// <summary>
	/// Horizontal gap between adjacent waypoint buttons, in the same units as the button width.
	/// </summary>
	public float _waypointButtonGap = 0.005f;
	
	[System.Serializable]
	public class UIComponents {
		public UIProgressBar _xpProgressBar;
		
		public SpriteText _lblXpAmount;
		public SpriteText _lblLevel;
		public SpriteText _lblSoftCurrency;
		public SpriteText _lblHardCurrency;
		public SpriteText _lblCaravanTimer;
		public SpriteText _lblTotalBattles;
		public SpriteText _lblOneStarMastery;
		public SpriteText _lblTwoStarsMastery;
		public SpriteText _lblThreeStarsMastery;
		
		public StoreBadges _storeBadges;
		public StoreBadges _storeButtonBadges;
		
		/// <summary>
		/// Badge objects whose renderers are shown while the profile has at least one unspent stat
		/// point.
		/// </summary>
		public GameObject[] _statsPointsAvaliable;
		public GameObject _leftArrow;
		public GameObject _rightArrow;
		public GameObject _storeBtn;
		public GameObject _friendsBtn;
		public GameObject _btnWaypointPrefab;
		public Transform _btnWaypointAnchor;
		/// <summary>
		/// One map position per waypoint button: button i reports _mapWaypoints[i] when tapped, and
		/// Update compares only the x of each entry with the camera.
		/// </summary>
		public Vector3[] _mapWaypoints;
		
		/// <summary>
		/// Waypoint buttons created by Init, in the same order as _mapWaypoints, so an index into
		/// one matches the other.
		/// </summary>
		List<GameObject> _actInstance;
		
		[System.Serializable]
		public class StoreBadges {
			/// <summary>
			/// Badge slots filled in order as badges are created; CheckStoreBadges can create up to
			/// three at once, each needing its own anchor.
			/// </summary>
			public Transform[] _anchor;
			public GameObject _giftPrefab;
			public GameObject _newItemPrefab;
			public GameObject _newSalePrefab;
			
			/// <summary>
			/// Set when the matching badge is created and read back by that badge's tap handler.
			/// </summary>
			ButtonOffer _giftButton;
			ButtonOffer _newItemButton;
			ButtonOffer _newSaleButton;
			
			public Transform[] Anchor{get{return _anchor;}}
			
			public GameObject GiftPrefab{get{return _giftPrefab;}}
			public GameObject NewItemPrefab{get{return _newItemPrefab;}}
			public GameObject NewSalePrefab{get{return _newSalePrefab;}}
			
			public ButtonOffer GiftButton{get{return _giftButton;} set{_giftButton = value;}}
			public ButtonOffer NewItemButton{get{return _newItemButton;} set{_newItemButton = value;}}
			public ButtonOffer NewSaleButton{get{return _newSaleButton;} set{_newSaleButton = value;}}
		}
		
		public UIProgressBar XpProgressBar{get{return _xpProgressBar;}}
		
		public SpriteText LblSoftCurrency{get{return _lblSoftCurrency;}}
		public SpriteText LblHardCurrency{get{return _lblHardCurrency;}}
		public SpriteText LblXpAmount{get{return _lblXpAmount;}}
		public SpriteText LblLevel{get{return _lblLevel;}}
		public SpriteText LblCaravanTimer{get{return _lblCaravanTimer;}}
		public SpriteText LblTotalBattles{get{return _lblTotalBattles;}}
		public SpriteText LblOneStarMastery{get{return _lblOneStarMastery;}}
		public SpriteText LblTwoStarsMastery{get{return _lblTwoStarsMastery;}}
		public SpriteText LblThreeStarsMastery{get{return _lblThreeStarsMastery;}}
		
		public StoreBadges StoreBadgesScreen{get{return _storeBadges;}}
		public StoreBadges StoreButtonBadges{get{return _storeButtonBadges;}}
		
		public GameObject[] StatsPointsAvaliable{get{return _statsPointsAvaliable;}}
		public GameObject LeftArrow{get{return _leftArrow;}}
		public GameObject RightArrow{get{return _rightArrow;}}
		public GameObject StoreBtn{get{return _storeBtn;} }
		public GameObject FriendsBtn{get{return _friendsBtn;} }
		public GameObject BtnWaypointPrefab{get{ return _btnWaypointPrefab;}} 
		public Transform BtnWaypointAnchor{get{ return _btnWaypointAnchor;}} 
		public Vector3[] MapWaypoints{get{return _mapWaypoints;}} 
		public List<GameObject> WaypointInstance{get{return _actInstance;} set{ _actInstance = value;}} 
		
	}

	private PlayerProfile _playerProfile;
	/// <summary>
	/// Until this is set, tapping a gift or sale badge opens the store front instead of the offer's
	/// item or category.
	/// </summary>
	private bool _finishedStoreTutorial = false;
	/// <summary>
	/// Set in Start; the tap handlers ignore input while it is false.
	/// </summary>
	private bool _initialized = false;
	
	#region Events
	public System.Action EventGoToCurrentEnemy;
	public System.Action<Vector3> EventOnGoToWaypoint;
	public System.Action EventGoToStore;
	public System.Action<string> EventGoToItemInStore;
	public System.Action<string> EventGoToCategoryInStore;
	public System.Action EventGoToPlayerStats;
	public System.Action EventGoToFriends;
	public System.Action EventGoToAchievements;
	public System.Action EventGoToDailyBonus;
	#endregion
	
	public bool FinishedStoreTutorial { set{_finishedStoreTutorial = value;} get{return _finishedStoreTutorial;} }
	public OptionsController OptionsController{get{return _optionsController;}}

	/// <summary>
	/// Each count is left-padded to two digits over the total, so 7 of 24 becomes "07/24"; counts
	/// of three digits are kept whole.
	/// </summary>
	public void Init(PlayerProfile playerProfile, WorldMapActData.ActMasteryLevel[] actList, 
										int lastActOpen, int enabledBattles, int totalBattles, 
										int enabledOneStar, int enabledTwoStars, int enabledThreeStars){
		_playerProfile = playerProfile;
		UpdateCurrencies();
		UpdateXp();
		CheckStatPointsBuffer();
		// The battle and mastery labels are optional, and a null label is skipped.
		if(_uiComponents.LblTotalBattles != null){
			_uiComponents.LblTotalBattles.Text = enabledBattles.ToString().PadLeft(2, '0') + "/" + totalBattles.ToString();
		}
		if(_uiComponents.LblOneStarMastery != null){
			_uiComponents.LblOneStarMastery.Text = enabledOneStar.ToString().PadLeft(2, '0') + "/" + totalBattles.ToString();
		}
		if(_uiComponents.LblTwoStarsMastery != null){
			_uiComponents.LblTwoStarsMastery.Text = enabledTwoStars.ToString().PadLeft(2, '0') + "/" + totalBattles.ToString();
		}
		if(_uiComponents.LblThreeStarsMastery != null){
			_uiComponents.LblThreeStarsMastery.Text = enabledThreeStars.ToString().PadLeft(2, '0') + "/" + totalBattles.ToString();
		}
		
		CheckStoreBadges();
		
		// build waypoints.
		int length = _uiComponents.MapWaypoints.Length; 
		_uiComponents.WaypointInstance = new List<GameObject>();
		float buttonWidth = _uiComponents.BtnWaypointPrefab.GetComponent<UIButton>().width;
		// The row width is n button widths plus n-1 gaps, centred on x 0. With width 0.1, gap
		// 0.005 and 3 waypoints, the row spans 0.31, the step is 0.105 and the first centre is
		// -0.105, giving -0.105, 0 and 0.105.
		float offsetBar = (buttonWidth * length) + _waypointButtonGap * (length - 1);
		float buttonOffset = buttonWidth + _waypointButtonGap;
		float initialPos = -(offsetBar / 2f) + buttonWidth/2f;
		for(int i=0; i < length; ++i) {
			_uiComponents.WaypointInstance.Add(Instantiate(_uiComponents.BtnWaypointPrefab) as GameObject);
			_uiComponents.WaypointInstance[i].transform.parent = _uiComponents.BtnWaypointAnchor;
			Utils.ResetXform(_uiComponents.WaypointInstance[i].transform);
			Vector3 pos = _uiComponents.WaypointInstance[i].transform.position;
			// Only x is overwritten, and in world space; y and z keep whatever the reset under the
			// anchor produced.
			pos.x = initialPos + buttonOffset * i;							
			_uiComponents.WaypointInstance[i].transform.position = pos;
			// Each button carries its map position and reports taps to OnWaypointDown, which
			// forwards the position through EventOnGoToWaypoint.
			_uiComponents.WaypointInstance[i].GetComponent<WorldMapWaypointButton>().MapPos = _uiComponents.MapWaypoints[i];
			_uiComponents.WaypointInstance[i].GetComponent<WorldMapWaypointButton>().EventOnWaypointButtonDown = OnWaypointDown;
		}
		
		// Every call to Init creates new waypoint buttons and badges and adds another handler
		// here, so repeated calls accumulate them.
		_optionsController.EventOptionsClosed += OnOptionsClosed;
	}
	
	/// <summary>
	/// Marks the controller ready for input, copies the ButtonALVEVEL child of GameManager's
	/// collection under the scene object AnchorLeft, and deactivates AnchorRight/ButtonAddSC.
	/// </summary>
	public void Start(){		
		
		_initialized = true;
		
		// ALVEVEL Button
		GameObject goBtn = Instantiate(GameManager.Instance._ALVEVELCollection.transform.Find("ButtonALVEVEL").gameObject) as GameObject;
		Transform goBtnTransform = goBtn.transform;
		// The local position is read before reparenting and restored afterwards, because setting
		// the parent keeps the world position and would otherwise shift the button's local offset.
		Vector3 goBtnTransformLocalPosition = goBtnTransform.localPosition;
		goBtnTransform.parent = GameObject.Find("AnchorLeft").transform;
		goBtnTransform.localPosition = goBtnTransformLocalPosition;
		
		GameObject.Find("AnchorRight/ButtonAddSC").SetActiveRecursively(false);
	}
	
	#region bottom panel update functions
	/// <summary>
	/// Left and Right show only that arrow, Center hides both, and any other value leaves the
	/// arrows unchanged.
	/// </summary>
	public void ShowArrow(WorldMapController.EventVisibility visibility) {
		switch(visibility) {
		case WorldMapController.EventVisibility.Left:
			_uiComponents.LeftArrow.renderer.enabled = true;
			_uiComponents.RightArrow.renderer.enabled = false;
			break;
		case WorldMapController.EventVisibility.Right:
			_uiComponents.LeftArrow.renderer.enabled = false;
			_uiComponents.RightArrow.renderer.enabled = true;
			break;
		case WorldMapController.EventVisibility.Center:
			_uiComponents.LeftArrow.renderer.enabled = false;
			_uiComponents.RightArrow.renderer.enabled = false;
			break;
		}
	}

	/// <summary>
	/// Deselects every button, then selects the one at waypoint, which must be a valid index into
	/// the buttons Init created.
	/// </summary>
	public void SetCurrentWaypoint(int waypoint) {
		for(int i=0; i < _uiComponents.WaypointInstance.Count; ++i) {
			_uiComponents.WaypointInstance[i].GetComponent<WorldMapWaypointButton>().Select(false);
		}
		_uiComponents.WaypointInstance[waypoint].GetComponent<WorldMapWaypointButton>().Select(true);
	}
    #endregion
	
	public void EnableAllButtons() {
        _inputBlocker.enabled = false;
	}
	
	public void DisableAllButtons() {
        _inputBlocker.enabled = true;
	}
	
	public float InputBlockerZ() {
		return _inputBlocker.transform.position.z;
	}
	
	/// <summary>
	/// Sets the store button's z to the blocker's z minus 0.1, the opposite side from where
	/// DisableStoreButton puts it (the blocker's z plus 1.0).
	/// </summary>
	public void EnableStoreButton() {
		Vector3 pos = _uiComponents.StoreBtn.transform.position;
		pos.z = _inputBlocker.transform.position.z - 0.1f;
		_uiComponents.StoreBtn.transform.position = pos;
	}
	
	/// <summary>
	/// Picks the waypoint with the smallest x distance to the map camera. Because the comparison is
	/// &lt;=, a tie goes to the later index: with the camera at x 5 and waypoints at 4 and 6, the
	/// waypoint at 6 is selected.
	/// </summary>
	void Update(){
		if(_uiComponents.MapWaypoints.Length > 0) {
			float minDistance = float.MaxValue;
			int nearestWaypoint = 0;
			for(int i=0; i < _uiComponents.MapWaypoints.Length; ++i) {
				float distance = Mathf.Abs(WorldMapController.Instance.CameraController.transform.position.x - _uiComponents.MapWaypoints[i].x);
				if(distance <= minDistance) {
					minDistance = distance;
					nearestWaypoint = i;
				}
			}
			
			SetCurrentWaypoint(nearestWaypoint);
		}
	}
	
	public void DisableStoreButton() {
		Vector3 pos = _uiComponents.StoreBtn.transform.position;
		pos.z = _inputBlocker.transform.position.z + 1.0f;
		_uiComponents.StoreBtn.transform.position = pos;
	}
	
    #region update UI elements functions
	public void UpdateCurrencies() {
		GuiPlayerStats.UpdateCurrencies(_playerProfile, _uiComponents.LblSoftCurrency, _uiComponents.LblHardCurrency, false);		
	}
	
	public void UpdateXp() {
		GuiPlayerStats.UpdateXpBar(_playerProfile, _uiComponents.LblLevel, _uiComponents.LblXpAmount, _uiComponents.XpProgressBar);
	}
	
	private void UpdateActs(WorldMapActData.ActMasteryLevel[] actList) {
		int length = actList.Length;
		for(int i=0; i < length; ++i) {
		}
	}
	#endregion
	
    #region update notifications badges functions
	/// <summary>
	/// Shows the badges when StatPointsBuffer is 1 or more and hides them at 0; a null array and
	/// null entries are skipped.
	/// </summary>
	private void CheckStatPointsBuffer() {
		bool active = false;
		if(_playerProfile.StatPointsBuffer >= 1) {
			active = true;
		}
		if(_uiComponents.StatsPointsAvaliable != null) {
			for(int i =0; i < _uiComponents.StatsPointsAvaliable.Length; ++i) {
				if(_uiComponents.StatsPointsAvaliable[i] != null) {
					_uiComponents.StatsPointsAvaliable[i].renderer.enabled = active;
				}
			}
		}
	}
	
	/// <summary>
	/// Badges take anchors in the fixed order gift, new sale, new item, each in the next free slot,
	/// so with no gift available the sale badge takes Anchor[0].
	/// </summary>
	private void CheckStoreBadges() {
		int numOfGifts = 0;
		
		// this badges are changed by distributing a gift into a particular anchor	
		//// check first if can give a chest
		if(_playerProfile.IsGiftAvaliable()) {
			GameObject go = (GameObject)Instantiate(_uiComponents.StoreBadgesScreen.GiftPrefab);
			go.transform.parent = _uiComponents.StoreBadgesScreen.Anchor[numOfGifts];
			Utils.ResetXform(go.transform);
			_uiComponents.StoreBadgesScreen.GiftButton = go.GetComponent<ButtonOffer>();
			_uiComponents.StoreBadgesScreen.GiftButton.HitArea.AddInputDelegate(OnGiftTap);
			numOfGifts++;
		}
		//// check for a new offer
		if(_storeOfferData.ShowNewSaleBanner == true) {
			GameObject goNewSale = (GameObject)Instantiate(_uiComponents.StoreBadgesScreen.NewSalePrefab);
			goNewSale.transform.parent = _uiComponents.StoreBadgesScreen.Anchor[numOfGifts];
			Utils.ResetXform(goNewSale.transform);
			_uiComponents.StoreBadgesScreen.NewSaleButton = goNewSale.GetComponent<ButtonOffer>();
			_uiComponents.StoreBadgesScreen.NewSaleButton.HitArea.AddInputDelegate(OnNewSaleTap);
			numOfGifts++;
		}
		//// check if just unlocked an item
		if(_playerProfile.JustUnlockedItems) {
			GameObject goNewItem = (GameObject)Instantiate(_uiComponents.StoreBadgesScreen.NewItemPrefab);
			goNewItem.transform.parent = _uiComponents.StoreBadgesScreen.Anchor[numOfGifts];
			Utils.ResetXform(goNewItem.transform);
			_uiComponents.StoreBadgesScreen.NewItemButton = goNewItem.GetComponent<ButtonOffer>();
			_uiComponents.StoreBadgesScreen.NewItemButton.HitArea.AddInputDelegate(OnNewItemTap);
			numOfGifts++;
		}
	}
    #endregion
	
	/// Inputs /////////
    #region Inputs
	public void TapJoyShowOffers() {
		// After the offers open, input is blocked and then re-enabled 1.5 seconds later by Invoke.
		// Invoke finds EnableAllButtons by its name string, so renaming that method stops the
		// re-enable.
		TapjoyManagerWrapper.Instance.ShowOffers();
		if(_inputBlocker) {
			_inputBlocker.enabled = true;
		}
		Invoke("EnableAllButtons",1.5f);
	}
	
	public void PlayHavenMoreGames() {
		PlayHavenManagerWrapper.Instance.ShowMoreGames("WorldMap");
	}
	
	//// waypoints
	public void OnWaypointDown(Vector3 pos) {
		if(_initialized) {
			if(EventOnGoToWaypoint != null) {
				EventOnGoToWaypoint(pos);
			}
		}
	}
	
	//// options
	public void OnShowOptionsDown() {
		if(_initialized) {
			FlurryManager.Instance.Caller.MapActivity("Options");
			_optionsController.Show();
		}
	}
	
	//// BUY soft and hard currency first tab in store.
	public void OnAddHCDown() {
		if(_initialized) {
			if(EventGoToItemInStore != null) {
				// Both currency buttons open the store at a fixed item taken from the ItemData
				// assigned on this component.
				EventGoToItemInStore(_addHardCurrencyItem.Id);
			}
		}
	}
	
	public void OnAddSCDown() {
		if(_initialized) {
			if(EventGoToItemInStore != null) {
				EventGoToItemInStore(_addSoftCurrencyItem.Id);
			}
		}
	}
	
	//// store gifts/new
	public void OnGiftTap(ref POINTER_INFO inf) {
		if(_initialized) {
			// Only TAP events act; any other pointer event reaching this delegate is ignored.
			if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				FlurryManager.Instance.Caller.MapActivity("Gift");
				OnOfferTap(_uiComponents.StoreBadgesScreen.GiftButton);
			}
		}
	}
	
	public void OnNewSaleTap(ref POINTER_INFO inf) {
		if(_initialized) {
			if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				FlurryManager.Instance.Caller.MapActivity("New Sale");
				OnOfferTap(_uiComponents.StoreBadgesScreen.NewSaleButton);
			}
		}
	}
	
	public void OnNewItemTap(ref POINTER_INFO inf) {
		if(_initialized) {
			if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				FlurryManager.Instance.Caller.MapActivity("New Item");
				// Opens the store at the item the profile last unlocked.
				EventGoToItemInStore(_playerProfile.UnlockedItem.ItemData.Id);
			}
		}
	}
	
	/// <summary>
	/// After the store tutorial, an offer with a PromoItem opens that item; otherwise a non-empty
	/// PromoCategory opens that category, and with neither nothing happens. Before the tutorial is
	/// finished, any offer opens the store front.
	/// </summary>
	private void OnOfferTap(ButtonOffer btnOffer) {
		if(_finishedStoreTutorial) {
			if(btnOffer.PromoItem != null) {
				FlurryManager.Instance.Caller.StoreOfferBannerClick("WorldMap",btnOffer.PromoItem.Name+"; "+btnOffer.PromoItem.Id);
				if(EventGoToItemInStore != null) {
					EventGoToItemInStore(btnOffer.PromoItem.Id);
				}
			}
			else if(btnOffer.PromoCategory != null && btnOffer.PromoCategory != string.Empty) {
				if(EventGoToCategoryInStore != null) {
					EventGoToCategoryInStore(btnOffer.PromoCategory);
				}
			}
		}
		else {
			OnStoreDown();
		}
	}
	
	//// store
	public void OnStoreDown() {
		if(_initialized) {
			if(EventGoToStore != null) {
				FlurryManager.Instance.Caller.MapActivity("Store");
				EventGoToStore();
			}
		}
	}
	
	//// player stats
	public void OnPlayerStatsDown() {
		if(_initialized) {
			if(EventGoToPlayerStats != null) {
				FlurryManager.Instance.Caller.MapActivity("Stats");
				EventGoToPlayerStats();
			}
		}
	}
	
	//// friends
	public void OnFriendsDown() {
		if(_initialized) {
			if(EventGoToFriends != null) {
				FlurryManager.Instance.Caller.MapActivity("Friends");
				EventGoToFriends();
			}
		}
	}
	
	//// achievements
	public void OnAchievementsDown() {
		if(_initialized) {
			if(EventGoToAchievements != null) {
				EventGoToAchievements();
			}
		}
	}
	
	public void OnDailyBonusDown() {
		if(_initialized) {
			if(EventGoToDailyBonus != null) {
				EventGoToDailyBonus();
			}
		}
	}
    #endregion

	
	#region OnOptionsClosed
	/// <summary>
	/// Runs when the options window closes, through the subscription made in Init.
	/// </summary>
	public void OnOptionsClosed() {
		FlurryManager.Instance.Caller.MapScrollDwell();
	}
	#endregion
}
