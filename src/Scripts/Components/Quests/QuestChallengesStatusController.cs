/*
 * Drives a popup panel that announces either a completed challenge with its rewards or a newly
 * available challenge. Start registers OnOK on the OK button so that a tap dismisses the panel.
 * Each Show overload brings the panel in, then switches the label and reward objects on or off so
 * that only the ones for its case stay visible.
 */
using UnityEngine;

public class QuestChallengesStatusController : MonoBehaviour {

    public SpriteText _description;
    public SpriteText _currencyReward;
    public SpriteText _xpReward;
    public GameObject _labelChallengeCompleted;
    public GameObject _labelNewChallenge;
    public GameObject _labelNewChallengeText;
    public GameObject _labelQuestCompleted;
    public GameObject _labelNewQuest;
    public UIPanelBase _completePanel;
    public UIButton _buttonOK; 
    
    [TextId]
    public string _labelChallengeCompleteId = "LabelChallengeComplete";
    [TextId]
    public string _buttonOkId = "buttonOk";
    
    private void Start()
    {
        _buttonOK.AddInputDelegate(OnOK);
    }

    /// <summary>
    /// Removes the OnOK delegate that Start added to the button.
    /// </summary>
    private void Destroy()
    {
        _buttonOK.RemoveInputDelegate(OnOK);
    }

    /// <summary>
    /// Shows the completed-challenge layout: localized title and button text, one currency value
    /// and the XP reward, with the description and all new-challenge and quest labels hidden.
    /// </summary>
    public void Show(Reward reward)
    {
        _labelChallengeCompleted.GetComponent<SpriteText>().Text = LocaleManager.GetString(_labelChallengeCompleteId);
        _buttonOK.GetComponentInChildren<SpriteText>().Text = LocaleManager.GetString(_buttonOkId);

        // Soft currency is shown whenever it is positive; otherwise the hard amount is shown, even
        // when it is zero. Each value gets its own prefix character in front of the number.
        if (reward.SoftCurrency > 0)
            _currencyReward.Text = ">" + reward.SoftCurrency;
        else
            _currencyReward.Text = "<" + reward.HardCurrency;
        
        _xpReward.Text = "~" + reward.XP;

        _completePanel.BringIn();

        _description.gameObject.SetActiveRecursively(false);
        _currencyReward.gameObject.SetActiveRecursively(true);
        _xpReward.gameObject.SetActiveRecursively(true);

        _labelChallengeCompleted.SetActiveRecursively(true);
        _labelNewChallenge.SetActiveRecursively(false);
        _labelNewChallengeText.SetActiveRecursively(false);
        _labelQuestCompleted.SetActiveRecursively(false);
        _labelNewQuest.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shows the new-challenge layout: only the two new-challenge labels, without description,
    /// rewards or the completed label. No text is changed here.
    /// </summary>
    public void Show()
    {
        _completePanel.BringIn();

        _description.gameObject.SetActiveRecursively(false);
        _currencyReward.gameObject.SetActiveRecursively(false);
        _xpReward.gameObject.SetActiveRecursively(false);

        _labelChallengeCompleted.SetActiveRecursively(false);
        _labelNewChallenge.SetActiveRecursively(true);
        _labelNewChallengeText.SetActiveRecursively(true);
        _labelQuestCompleted.SetActiveRecursively(false);
        _labelNewQuest.SetActiveRecursively(false);
    }

    private void OnOK(ref POINTER_INFO inf)
    {   
        // Other pointer events on the button are ignored; only a tap closes the panel.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            _completePanel.Dismiss();
        }
    }
}
