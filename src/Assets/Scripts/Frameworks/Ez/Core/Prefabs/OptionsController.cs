using UnityEngine;
using System;

/// <summary>
/// Handles all the inner options of the game, including switch sounds on and off, help, credits, etc. It also notifies
/// when the options menu is shown and hiden.
/// </summary>
public class OptionsController : MonoBehaviour
{
    /// <summary>
    /// The options list (EZScrollList).
    /// </summary>
    public GameObject _settingList;

    /// <summary>
    /// The settings button.
    /// </summary>
    public UIRadioBtn _settingsButton;

    /// <summary>
    /// The help button.
    /// </summary>
    public UIRadioBtn _helpButton;

    /// <summary>
    /// The combo button.
    /// </summary>
    public UIRadioBtn _comboButton;

    /// <summary>
    /// The potions button.
    /// </summary>
    public UIRadioBtn _potionsButton;

    /// <summary>
    /// The perks button.
    /// </summary>
    public UIRadioBtn _perksButton;

    /// <summary>
    /// The credits button.
    /// </summary>
    public UIRadioBtn _creditsButton;

    /// <summary>
    /// The about button.
    /// </summary>
    public UIRadioBtn _aboutButton;

    /// <summary>
    /// The OK/Close button.
    /// </summary>
    public UIButton _okButton;

    /// <summary>
    /// The background music button.
    /// </summary>
    public UIButton _bgMusicButton;

    /// <summary>
    /// The crowd button.
    /// </summary>
    public UIButton _crowdButton;

    /// <summary>
    /// The sound button.
    /// </summary>
    public UIButton _soundButton;

    /// <summary>
    /// The more games button.
    /// </summary>
    public UIButton _moreGamesButton;

    /// <summary>
    /// The app rate button.
    /// </summary>
    public UIButton _appRateButton;

    /// <summary>
    /// The intermission button.
    /// </summary>
    public UIButton _intermissionButton;

    /// <summary>
    /// The community button.
    /// </summary>
    public UIButton _communityButton;

    /// <summary>
    /// The friends button.
    /// </summary>
    public UIButton _friendsButton;

    /// <summary>
    /// The game button.
    /// </summary>
    public UIButton _gameButton;

    /// <summary>
    /// The text to show when a setting is enabled.
    /// </summary>
    [TextId]
    public string _onTextId;

    /// <summary>
    /// The text to show when a setting is disabled.
    /// </summary>
    [TextId]
    public string _offTextId;

    /// <summary>
    /// The background music button image.
    /// </summary>
    public PackedSprite _bgMusicImage;

    /// <summary>
    /// The crowd button image.
    /// </summary>
    public PackedSprite _crowdImage;

    /// <summary>
    /// The sound button image.
    /// </summary>
    public PackedSprite _soundImage;

    /// <summary>
    /// The intermission button image.
    /// </summary>
    public PackedSprite _intermissionImage;

    /// <summary>
    /// The community button image.
    /// </summary>
    public PackedSprite _communityImage;

    /// <summary>
    /// The friends button image.
    /// </summary>
    public PackedSprite _friendsImage;

    /// <summary>
    /// The game button image.
    /// </summary>
    public PackedSprite _gameImage;

    /// <summary>
    /// The violence button image.
    /// </summary>
    public PackedSprite _violenceImage;

    /// <summary>
    /// The more potions button.
    /// </summary>
    public UIButton _morePotionsButton;

    /// <summary>
    /// The potion category.
    /// </summary>
    public string _potionCategory = "Consumable";

    /// <summary>
    /// The settings pannel content.
    /// </summary>
    public GameObject _settingsPannelContent;

    /// <summary>
    /// The help pannel content.
    /// </summary>
    public GameObject _helpPannelContent;

    /// <summary>
    /// The credits pannel content.
    /// </summary>
    public GameObject _creditsPannelContent;

    /// <summary>
    /// The about pannel content.
    /// </summary>
    public GameObject _aboutPannelContent;

    /// <summary>
    /// The combo content.
    /// </summary>
    public GameObject _comboContent;

    /// <summary>
    /// The potions content.
    /// </summary>
    public GameObject _potionsContent;

    /// <summary>
    /// The perks content.
    /// </summary>
    public GameObject _perksContent;

    /// <summary>
    /// Sound to play when opening the options.
    /// </summary>
    public AudioClip _openOptions;

    /// <summary>
    /// Sound to play when calosing the options.
    /// </summary>
    public AudioClip _closeOptions;

    /// <summary>
    /// Sound to play when selecting a category of the options.
    /// </summary>
    public AudioClip _selectCategory;

    private Camera _mainCamera;

    /// <summary>
    /// Called when the options menu is opened.
    /// </summary>
    public Action EventOptionsOpened;

    /// <summary>
    /// Called when the options menu is closed.
    /// </summary>
    public Action EventOptionsClosed;

    /// <summary>
    /// Called when the "More ..." button is selected.
    /// </summary>
    public Action<string> EventGoToCategoryInStore;

    /// <summary>
    /// Clears the open and close listeners; with them null, Show and OnClose both do nothing.
    /// EventGoToCategoryInStore is kept.
    /// </summary>
    public void Destroy()
    {
        EventOptionsOpened = null;
        EventOptionsClosed = null;
    }

    public void Start()
    {
        _settingsButton.AddInputDelegate(OnSettings);
        _helpButton.AddInputDelegate(OnHelp);
        _creditsButton.AddInputDelegate(OnCredits);
        _aboutButton.AddInputDelegate(OnAbout);
        _okButton.AddInputDelegate(OnClose);
        _comboButton.AddInputDelegate(OnCombo);
        _potionsButton.AddInputDelegate(OnPotions);
        _perksButton.AddInputDelegate(OnPerks);
        _bgMusicButton.AddInputDelegate(OnBgMusic);
        _crowdButton.AddInputDelegate(OnCrowdButton);
        _soundButton.AddInputDelegate(OnSoundButton);
        _moreGamesButton.AddInputDelegate(OnMoreGamesButton);
        _appRateButton.AddInputDelegate(OnAppRateButton);
        _intermissionButton.AddInputDelegate(OnIntermissionButton);
        _gameButton.AddInputDelegate(OnGameButton);
        _morePotionsButton.AddInputDelegate(OnMorePotions);
        
        // Order matters: PrepareList hides every panel and empties the list, so the settings panel
        // is reactivated and then added as the only item.
        PrepareList();
        
        _settingsPannelContent.SetActiveRecursively(true);
        
        _settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());

        // The toggle buttons lose their own renderers; their on/off state shows through the
        // PackedSprite images that SwitchButton sets next.
        DisableToggleRenderers();
        
        // Images are synced from the stored settings so the menu opens showing current values.
        SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
        SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);
        SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
        SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
        SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);
        SwitchButton(_violenceImage, SettingsManager.Instance.ViolenceEnabled);
    }
    
    /// <summary>
    /// Opens only when something listens on EventOptionsOpened. The main camera is switched off
    /// while the menu is up and kept in _mainCamera so OnClose can turn the same one back on.
    /// </summary>
    public void Show()
    {
        if (EventOptionsOpened != null) {
            _mainCamera = Camera.mainCamera;
            if (_mainCamera != null) _mainCamera.enabled = false;
            gameObject.SetActiveRecursively(true);
            SoundManager.Instance.PlaySoundEffect(_openOptions);
            EventOptionsOpened();
        }
    }
    
    /// <summary>
    /// The one-argument Destroy calls here resolve to UnityEngine.Object.Destroy, not this class's
    /// parameterless Destroy. The removal takes effect at the end of the frame.
    /// </summary>
    private void DisableToggleRenderers()
    {
        // Remove the renderers of the toggle buttons on the settings panel
        Destroy(_bgMusicButton.gameObject.GetComponent<Renderer>());
        Destroy(_crowdButton.gameObject.GetComponent<Renderer>());
        Destroy(_soundButton.gameObject.GetComponent<Renderer>());
        Destroy(_intermissionButton.gameObject.GetComponent<Renderer>());
        Destroy(_gameButton.gameObject.GetComponent<Renderer>());
    }

    /// <summary>
    /// Leaves the list empty with every panel inactive. Each tab handler then activates one panel
    /// and adds it, so the list holds at most one item.
    /// </summary>
    private void PrepareList()
    {
        // Enable and prepare each panel
        _settingList.SetActiveRecursively(true);
        _settingsPannelContent.SetActiveRecursively(false);
        _helpPannelContent.SetActiveRecursively(false);
        _creditsPannelContent.SetActiveRecursively(false);
        _aboutPannelContent.SetActiveRecursively(false);
        _comboContent.SetActiveRecursively(false);
        _potionsContent.SetActiveRecursively(false);
        _perksContent.SetActiveRecursively(false);

        // The panel still in the list is deactivated before ClearList(false), which removes items
        // without destroying them so the panel objects can be added again later.
        UIScrollList scrollList = _settingList.GetComponent<UIScrollList>();
        if (scrollList.Count > 0)
        {
            ((IUIObject)scrollList.GetItem(0)).gameObject.SetActiveRecursively(false);
        }
        scrollList.ClearList(false);
        // Scrolls back to the top so a newly picked panel starts at its beginning.
        scrollList.ScrollListTo(0);
    }
    
    /// <summary>
    /// Handlers react only to TAP; every other pointer event is ignored. Each tab follows the same
    /// clear, activate, add sequence as Start.
    /// </summary>
    private void OnSettings (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _settingsPannelContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnHelp (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            FlurryManager.Instance.Caller.Help();
            
            PrepareList();
            
            _helpPannelContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_helpPannelContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnCredits (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _creditsPannelContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_creditsPannelContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnAbout (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _aboutPannelContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_aboutPannelContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnCombo (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _comboContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_comboContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnPotions (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _potionsContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_potionsContent.GetComponent<UIListItemContainer>());
        }
    }
    
    private void OnPerks (ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SoundManager.Instance.PlaySoundEffect(_selectCategory);
            
            PrepareList();
            
            _perksContent.SetActiveRecursively(true);
            
            _settingList.GetComponent<UIScrollList>().AddItem(_perksContent.GetComponent<UIListItemContainer>());
        }
    }

    // Android back button receiver
    public void BackKey()
    {
        // Builds a TAP so the back key passes through the same guards as the OK button.
        POINTER_INFO inf = new POINTER_INFO();
        inf.evt = POINTER_INFO.INPUT_EVENT.TAP;
        OnClose(ref inf);
    }

    private void OnClose (ref POINTER_INFO inf)
    {
        // The active check keeps a back press on a hidden menu from replaying the close sound and
        // raising EventOptionsClosed again.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventOptionsClosed != null && gameObject.active) {
            gameObject.SetActiveRecursively(false);
            if (_mainCamera != null) _mainCamera.enabled = true;
            SoundManager.Instance.PlaySoundEffect(_closeOptions);
            EventOptionsClosed();
        }
    }

    private void OnMorePotions (ref POINTER_INFO inf)
    {
        // Needs a listener and a non-blank category; a category of only spaces is ignored. The
        // menu stays open.
        if ((inf.evt == POINTER_INFO.INPUT_EVENT.TAP) && (EventGoToCategoryInStore != null) 
            && (_potionCategory.Trim().Length > 0)) {
            EventGoToCategoryInStore(_potionCategory);
        }
    }
    
    /// <summary>
    /// Expects the sprite to have "On" and "Off" animations and a SpriteText child, which receives
    /// the text id string.
    /// </summary>
    private void SwitchButton(PackedSprite button, bool switchOn)
    {
        if (switchOn) {
            button.PlayAnim("On");
            var text = button.gameObject.GetComponentInChildren<SpriteText>();
            text.Text = _onTextId;
        }
        else {
            button.PlayAnim("Off");
            var text = button.gameObject.GetComponentInChildren<SpriteText>();
            text.Text = _offTextId;
        }
    }

    private void OnBgMusic(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Flips the setting, then reads it back, so the image always follows the stored value.
            SettingsManager.Instance.BGMEnabled = !SettingsManager.Instance.BGMEnabled;
            SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
            FlurryManager.Instance.Caller.SoundToggled();
        }
    }

    private void OnCrowdButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SettingsManager.Instance.CrowdFeedback = !SettingsManager.Instance.CrowdFeedback;    
            SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);  
            FlurryManager.Instance.Caller.SoundToggled();
        }
    }
    
    private void OnSoundButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SettingsManager.Instance.SFXEnabled = !SettingsManager.Instance.SFXEnabled;
            SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
            FlurryManager.Instance.Caller.SoundToggled();
        }
    }
    
    private void OnMoreGamesButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            PlayHavenManagerWrapper.Instance.ShowMoreGames("Options");
        }
    }
    
    private void OnAppRateButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            EtceteraManagerWrapper.Instance.ShowReviewRequest();
        }
    }
    
    private void OnIntermissionButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SettingsManager.Instance.BuyingConfirmation = !SettingsManager.Instance.BuyingConfirmation;
            SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
        }
    }
    
    private void OnCommunityButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
        }
    }
    
    private void OnFriendsButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
        }
    }
    
    private void OnGameButton(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            SettingsManager.Instance.PushNotificationsEnabled = !SettingsManager.Instance.PushNotificationsEnabled;
            SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);
            // Registration follows the value just stored.
            if (SettingsManager.Instance.PushNotificationsEnabled) {
                PushNotificationManager.Instance.RegisterForPushNotification();
            }
            else {
                PushNotificationManager.Instance.UnRegisterForPushNotification();
            }
            FlurryManager.Instance.Caller.LocalNotificationsToggled();
        }
    }
}
