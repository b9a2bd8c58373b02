/*
 * Shows an equipped item and a store item side by side on two cards so the player can compare
 * them. Init creates both cards under their pivots and stores the data, but filling is deferred:
 * it only sets a flag, and the next Update consumes that flag once to reveal the window and fill
 * both cards. The close button just raises EventCloseCompare, so hiding or destroying the window
 * is left to whoever subscribes.
 */
using System;
using UnityEngine;

public class ItemCompareController : MonoBehaviour
#region public fields	
	{
	public Transform _equippedCardPivot;
	public Transform _storeCardPivot;

	public GameObject _cardPrefab;
	public GameObject _window;

	public UIButton _btnClose;

	public Action EventCloseCompare;
	#endregion

	#region public properties

	public ItemCardController StoreCard
	{
		get { return _storeCard; }
		set { _storeCard = value; }
	}

	#endregion

	#region private fields
	private bool _fill;
	private ItemData _equippedItem;
	private StoreData _storeItem;
	private PlayerProfile _playerProfile;

	private ItemCardController _equippedCard;
	private ItemCardController _storeCard;
	#endregion

	#region unity methods
	/// <summary>
	/// Hides the window by disabling its renderers instead of deactivating it, so this component
	/// keeps receiving Update and can reveal the window again later.
	/// </summary>
	public void Awake()
	{
		if (_btnClose != null)
			_btnClose.AddInputDelegate(OnClose);

		if (_window != null)
			SetWindowVisible(false);
	}
	#endregion

	#region public methods

	public void Init(ItemData equippedItem, StoreData storeItem, PlayerProfile playerProfile)
	{
		// Init must run before the fill flag is read, because Update dereferences both cards
		// whenever the flag is set.
		GameObject go = Instantiate(_cardPrefab) as GameObject;
		go.transform.parent = _equippedCardPivot;
		_equippedCard = go.GetComponent<ItemCardController>();
		Utils.ResetXform(_equippedCard.transform);

		go = Instantiate(_cardPrefab) as GameObject;
		go.transform.parent = _storeCardPivot;
		_storeCard = go.GetComponent<ItemCardController>();
		Utils.ResetXform(_storeCard.transform);

		_equippedItem = equippedItem;
		_storeItem = storeItem;
		_playerProfile = playerProfile;

		_fill = true;
	}

	#endregion

	#region event handler
	public void OnClose(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventCloseCompare != null)
				EventCloseCompare();
		}
	}

	void SetWindowVisible(bool visible)
	{
		
		// Passing true includes inactive children, so their renderers are switched as well.
		var renderers = _window.GetComponentsInChildren<Renderer>(true);
		for (var i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = visible;
		}
	}

	#endregion

	public void Update()
	{
		if (_fill)
		{
			// Clearing the flag first makes the fill happen exactly once per Init call.
			_fill = false;
			if (_window != null)
				SetWindowVisible(true);
			
			_equippedCard.FillData(_equippedItem, _playerProfile);
			_equippedCard.StandaloneCard();

			_storeCard.FillData(_storeItem, _playerProfile, false);
			_storeCard.StandaloneCard();
		}
	}
}
