/*
 * Places an upgrade button over a suggested item, labelled with the item type and a threat colour
 * and text taken from the score ratio. Pressing it opens a store card through a four-state
 * machine: Showing and Hidding wait for their clips, and Shown and Hidden are entered at once.
 * ChangeState records each request in _stateToChange, and Update retries that request each frame
 * until it is entered. Update also moves the card while it animates and closes it shortly after
 * any key press while Shown. Init must supply the card and its clips before any show or hide.
 */
using UnityEngine;
using System.Collections;

public class UpgradeButtonController : MonoBehaviour {

    public PackedSprite _buttonIcon;
    public PackedSprite _skullImage;
    public SpriteText _skullText;
    public SpriteText _upgradeInfoText;

    public string _enemyDangerHighText;
    public string _enemyDangerLowText;

    public Transform _leftAnchor;
	public SpriteText _lblItemType;
    /// <summary>
    /// Set in Awake from the button width and used to keep the whole button right of _leftAnchor.
    /// </summary>
    private float _upgradeButtonHalfWidth;
    
	[TextId]
	public string _weaponString = "UpgradeItemWeapon";
	[TextId]
	public string _helmetString = "UpgradeItemHelmet";
	[TextId]
	public string _shieldString = "UpgradeItemShield";
	[TextId]
	public string _armorString = "UpgradeItemArmor";
    
	private enum StoreCardState
    {
        Showing, Shown, Hidding, Hidden
    }

    private StoreData _suggestedItem;
    private Transform _suggestedItemPosition;

    private StoreCardState _currentState = StoreCardState.Hidden;
    /// <summary>
    /// Latest requested state; while it differs from _currentState, Update calls ChangeState again.
    /// </summary>
    private StoreCardState _stateToChange = StoreCardState.Hidden;
    private Renderer[] _buttonRenderers;
    private GameObject _storeCard;
    private AnimationClip _showCard;
    private AnimationClip _hideCard;
    private BoxCollider _collider;

    public Transform GetSuggestedItemPosition()
    {
        return _suggestedItemPosition;
    }

    public void SetSuggestedItem(StoreData item)
    {
        _suggestedItem = item;
    }

    public void SetSkullAndTextData(EnemyInfoUI uiData, float playerScore, float enemyScore)
    {
        // The first threat level in array order whose Limit is at least this ratio supplies colour
        // and texts. For example, scores of 80 and 100 give 0.8, which picks a 1.0 limit listed
        // after 0.5. If no level matches, the previous skull and texts stay.
        float scoreDiff = playerScore / enemyScore;

        for (int i = 0; i < uiData.Threat.Level.Length; ++i)
        {
            if (scoreDiff <= uiData.Threat.Level[i].Limit)
            {
                _skullImage.SetColor(uiData.Threat.Level[i].Color);
                _skullText.Color = uiData.Threat.Level[i].Color;
                _skullText.Text = uiData.Threat.Level[i].UpgradeWarning;

                _upgradeInfoText.Text = uiData.Threat.Level[i].UpgradeDescription;
                break;
            }
        }
    }

    public void SetSuggestedItemPosition(Transform itemPosition, ItemEquippable.EquipType type)
    {
        _suggestedItemPosition = itemPosition;

        // Chooses the icon frame for the item type, from 0 for armor to 3 for weapon.
        switch (type)
        {
            case ItemEquippable.EquipType.Armor:
                _buttonIcon.PlayAnim(0);
                break;
            case ItemEquippable.EquipType.Helmet:
                _buttonIcon.PlayAnim(1);
                break;
            case ItemEquippable.EquipType.Shield:
                _buttonIcon.PlayAnim(2);
                break;
            case ItemEquippable.EquipType.Weapon:
                _buttonIcon.PlayAnim(3);
                break;
        }
		
		switch (type)
        {
            case ItemEquippable.EquipType.Armor:
                _lblItemType.Text = _armorString;
                break;
            case ItemEquippable.EquipType.Helmet:
                _lblItemType.Text = _helmetString;
                break;
            case ItemEquippable.EquipType.Shield:
                _lblItemType.Text = _shieldString;
                break;
            case ItemEquippable.EquipType.Weapon:
                _lblItemType.Text = _weaponString;
                break;
        }
        
		// The button becomes visible and pressable only once it has an item position.
		EnableButtonRender(true);
    }

    private void UpdateUpgradeButtonPos()
    {
        if (_suggestedItemPosition != null)
        {
            Vector3 screenPos = Utils.GetUIPosFrom3DPoint(_suggestedItemPosition.transform);
            // For example, an anchor at -5 and a button 2 wide give a minimum of -4, so a
            // projected x of -4.5 becomes -4.
            float minX = _leftAnchor.position.x + _upgradeButtonHalfWidth;
		
            // move button from left border if too close
            screenPos.x = Mathf.Max(screenPos.x, minX);

            gameObject.transform.position = screenPos;
        }
    }

    void Awake()
    {
        UIButton button = GetComponent<UIButton>();
        button.AddInputDelegate(this.OnUpgradeDown);
        _upgradeButtonHalfWidth = button.width / 2.0f;

        System.Collections.ArrayList ren = new System.Collections.ArrayList();

        Renderer[] btnRenderer = GetComponents<Renderer>();
        foreach (Renderer r in btnRenderer)
        {
            ren.Add(r);
        }

        // GetComponentsInChildren also returns this object's own renderers, so they appear twice
        // in the list; enabling them twice has no extra effect.
        Renderer[] btnChildrenRenderer = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in btnChildrenRenderer)
        {
            ren.Add(r);
        }

        _buttonRenderers = (Renderer[])ren.ToArray(typeof(Renderer));
        _collider = gameObject.GetComponent<BoxCollider>();
        // Starts hidden and unclickable until SetSuggestedItemPosition is called.
        EnableButtonRender(false);
    }

    public void Init(GameObject storeCard, AnimationClip showCard, AnimationClip hideCard)
    {
        _storeCard = storeCard;
        _showCard = showCard;
        _hideCard = hideCard;
    }

    void Start()
    {
    }

    private void EnableButtonRender(bool enabled)
    {
        for (int i = 0; i < _buttonRenderers.Length; ++i)
        {
            _buttonRenderers[i].enabled = enabled;
        }
        // The collider is switched along with the renderers so a hidden button cannot receive
        // presses.
        _collider.enabled = enabled;
    }

    public void ResetCard()
    {
        // ResetCard and RestoreCard only scale the card while it is Hidden, so they never
        // interfere with its show or hide clips.
        if (_currentState == StoreCardState.Hidden)
        {
            _storeCard.gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    public void RestoreCard()
    {
        if (_currentState == StoreCardState.Hidden)
        {
            _storeCard.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    private bool EnterState(StoreCardState state)
    {
        bool entered = false;

        switch (state)
        {
            case StoreCardState.Showing:
                // Showing is allowed only from Hidden with no clip playing; the button is hidden
                // and the card is moved to the button's x and y while keeping its own z.
                if (_currentState == StoreCardState.Hidden && !_storeCard.animation.isPlaying)
                {
                    _currentState = state;
                    EnableButtonRender(false);
                    _storeCard.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, _storeCard.transform.position.z);
                    _storeCard.animation.Play(_showCard.name);
                    entered = true;
                    //enter animation
                }
                break;
            case StoreCardState.Shown:
                _currentState = state;
                entered = true;

                break;
            case StoreCardState.Hidding:
                // Hiding is allowed only from Shown once the show clip has stopped.
                if (_currentState == StoreCardState.Shown && !_storeCard.animation.isPlaying)
                {
                    _currentState = state;
                    _storeCard.animation.Play(_hideCard.name);
                    entered = true;
                    //enter animation
                }
                break;
            case StoreCardState.Hidden:
                _currentState = state;
                entered = true;
                break;
        }

        return entered;
    }

    private bool ExitState(StoreCardState state)
    {
        bool exited = false;
        switch (state)
        {
            case StoreCardState.Showing:
                //exit animation
                if (!_storeCard.animation.isPlaying)
                {
                    exited = true;
                }
                break;
            case StoreCardState.Shown:
                exited = true;
                break;
            case StoreCardState.Hidding:
                //exit animation
                if (!_storeCard.animation.isPlaying)
                {
                    // Leaving Hidding re-shows the button and puts the card back at its parent's
                    // origin.
                    EnableButtonRender(true);
                    exited = true;
                    _storeCard.transform.localPosition = Vector3.zero;
                }
                break;
            case StoreCardState.Hidden:
                exited = true;
                break;
        }

        return exited;
    }

    private void ChangeState(StoreCardState state)
    {
        _stateToChange = state;
        if (_stateToChange != _currentState)
        {
            if (ExitState(_currentState))
            {
                // The result is ignored; if entry is refused, _stateToChange still differs and
                // Update retries until the state is entered or a new request replaces it.
                EnterState(_stateToChange);
            }
        }
    }

    public void ShowStoreCard()
    {
        ChangeState(StoreCardState.Showing);
    }

    public void HideStoreCard()
    {
        ChangeState(StoreCardState.Hidding);
    }

    public void OnUpgradeDown(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            ShowStoreCard();
            FlurryManager.Instance.Caller.BattlePrepUpgradeBtnDown(_suggestedItem);
        }
    }

    void Update()
    {
        if (_stateToChange != _currentState)
        {
            ChangeState(_stateToChange);
        }
        // A key or click during Shown schedules the close, which lands about 0.1 s later through
        // CloseStoreCard.
        if (Input.anyKeyDown && _currentState == StoreCardState.Shown)
        {
            StartCoroutine(CloseStoreCard());
        }
        if (_currentState == StoreCardState.Showing && !_storeCard.animation.isPlaying)
        {
            ChangeState(StoreCardState.Shown);
        }
        if (_currentState == StoreCardState.Hidding && !_storeCard.animation.isPlaying)
        {
            ChangeState(StoreCardState.Hidden);
        }
        if(_currentState == StoreCardState.Showing)
        {
            if (_storeCard.transform.localPosition.magnitude > 0.0f)
            {
                var newPos = new Vector3();
                float width = _storeCard.GetComponent<ItemCardController>().GetWidth() / 2.0f * 1.15f;
                // Mathf.Lerp clamps t to 0..1, so a clip of 1 s or longer snaps the card to its
                // target, while a 0.5 s clip covers half the remaining distance each frame. The
                // target x is half the card width times 1.15, so a width of 200 gives 115.
                newPos.x = Mathf.Lerp(_storeCard.transform.localPosition.x, width, _showCard.length);
                newPos.y = Mathf.Lerp(_storeCard.transform.localPosition.y, 0.0f, _showCard.length);
                newPos.z = Mathf.Lerp(_storeCard.transform.localPosition.z, 0.0f, _showCard.length);
                _storeCard.transform.localPosition = newPos;
            }
        }
        if (_currentState == StoreCardState.Hidding && _storeCard.transform.position != gameObject.transform.position)
        {
            var newPos = new Vector3();
            // While hiding, the card's world position is pulled toward the button with the same
            // clamped clip-length factor.
            newPos.x = Mathf.Lerp(_storeCard.transform.position.x, gameObject.transform.position.x, _hideCard.length);
            newPos.y = Mathf.Lerp(_storeCard.transform.position.y, gameObject.transform.position.y, _hideCard.length);
            newPos.z = Mathf.Lerp(_storeCard.transform.position.z, gameObject.transform.position.z, _hideCard.length);
            _storeCard.transform.position = newPos;
        }
    }

    IEnumerator CloseStoreCard()
    {
        yield return new WaitForSeconds(0.1f);
        HideStoreCard();
    }
}
