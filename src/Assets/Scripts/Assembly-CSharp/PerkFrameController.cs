/*
 * Perk slot frame that extends the icon base with a frame sprite, rank star rows, a next-rank
 * description, and mastered and new markers. The frame's animation index selects one of four
 * looks. ChangeToPerk builds the icons through the base class, then sets the name and tap prompt.
 * SetRankInformation reads the assigned perk's rank, so a perk must be set before it runs. The
 * Make methods choose the frame animation and, outside cards, show or hide the button and price
 * texts.
 */
using System;
using System.Text;
using UnityEngine;

#pragma warning disable
#pragma warning restore
public class PerkFrameController : PerkIconController
{
    //
    // Nested Types
    //
    
    private enum FrameState
    {
        /// <summary>
        /// The declared order matches the frame animation indices the Make methods play: Locked 0,
        /// Active 1, Selected 2, Normal 3.
        /// </summary>
        Locked,
        Active,
        Selected,
        Normal
    }
    
    //
    // Fields
    //
    
    [TextId]
    public string _tapHereText;
    public GameObject _nameObject;

    public GameObject _frameObject;
    public PackedSprite _frame;
    public PerkRankController[] _rankStars;
    [TextId]
    public string _rankTextId;
    public PerkRankController[] _nextRankStars;
    public SpriteText _nextRankDescriptionLabel;
    public SpriteText _masteredLabel;
    public SpriteText _newLabel;
    public PackedSprite[] _newFrames;
    
    //
    // Accessor methods
    //
    public PackedSprite Frame
    {
        get
        {
            return _frame;
        }
    }
    
    //
    // Methods
    //
    public void Awake()
    {
        // Taps are hooked only when no button has been found yet; a UIButton3D on the button
        // object is preferred over a UIButton.
        if (_buttonObject != null && !_button && !_button3D) {
            _button3D = this._buttonObject.GetComponent<UIButton3D>();
            if (_button3D != null) {
                _button3D.AddInputDelegate(this.HandleTap);
            } else {
                _button = this._buttonObject.GetComponent<UIButton>();
                if (_button != null) {
                    _button.AddInputDelegate(this.HandleTap);
                }
            }
        }
        if (_frame == null) {
            // Falls back to the frame object's sprite when none was assigned, so _frameObject must
            // be set in that case.
            _frame = _frameObject.GetComponent<PackedSprite>();
        }
        if (_buttonObject != null) {
            _buttonSprite = _buttonObject.GetComponent<PackedSprite>();
        }
    }
    
    public override void ChangeToPerk(Perk perk, int rank)
    {
        base.ChangeToPerk(perk, rank);
        // A rank-0 perk shows the tap prompt text id on the thumbnail icon in place of its own
        // text.
        if (_perkThumbIcon != null && rank == 0) {
            SpriteText levelText = _perkThumbIcon.GetComponent<SpriteText>();
            if (levelText != null) {
                _perkThumbIcon.GetComponent<SpriteText>().Text = _tapHereText;
                _perkThumbIcon.GetComponent<SpriteText>().TextChanged();
            }
        }
        if (_nameObject) {
            // Reads perk.Name, so a null perk must not reach this override.
            _nameObject.GetComponent<SpriteText>().Text = perk.Name;
        }
    }

    public void SetRankInformation(bool isNew)
    {
        // Ranks.GetLength(0) - 1 is the top rank index. Below it, the next rank's details are
        // shown; at or above it, the mastered label is shown. For example, with 3 ranks and Rank
        // 1, the description of rank 2 is shown.
        if (_perk.Rank < _perk.Ranks.GetLength(0) - 1) {
            // A negative rank hides the description, and the loop below hides every next-rank
            // star.
            if (_perk.Rank >= 0) {
                if (!String.IsNullOrEmpty(_perk.Ranks[_perk.Rank + 1].Description2)) {
					_nextRankDescriptionLabel.Text = LocaleManager.GetString(_perk.Ranks[_perk.Rank + 1].Description2);
                } else {
                    _nextRankDescriptionLabel.Hide(true);
                }
            } else {
                _nextRankDescriptionLabel.Hide(true);
            }
            if (_nextRankStars.Length > _perk.Rank) {
                for (var i = 0; i < _nextRankStars.Length; i++) {
                    if (_nextRankStars[i] != null) {
                        if (_perk.Rank >= 0) {
                            // Stars beyond the next rank play animation 0, and stars up to the
                            // next rank play animation 1. For example, Rank 0 gives stars 0 and 1
                            // animation 1 and stars from 2 onward animation 0.
                            if (i > _perk.Rank + 1) {
                                _nextRankStars[i].RankStar.PlayAnim(0);
                            } else {
                                _nextRankStars[i].RankStar.PlayAnim(1);
                            }
                        } else {
                            _nextRankStars[i].RankStar.Hide(true);
                        }
                    }
                }
            }
            _masteredLabel.Hide(true);
        } else {
            _masteredLabel.Hide(false);
            _nextRankDescriptionLabel.Hide(true);
            for (var j = 0; j < _nextRankStars.Length; j++) {
                if (_nextRankStars[j] != null) {
                    _nextRankStars[j].RankStar.Hide(true);
                }
            }
        }
        // The new markers are toggled the same way ShowNewEffect does, whatever the rank.
        foreach (PackedSprite ps in _newFrames) {
            ps.Hide(!isNew);
        }
        _newLabel.Hide(!isNew);
    }

    public void ShowNewEffect(bool isNew)
    {
        foreach (PackedSprite ps in _newFrames) {
            ps.Hide(!isNew);
        }
        _newLabel.Hide(!isNew);
    }
    
    public void MakeSelected()
    {
        if (!UsedInCard) {
            HideTexts(true);
        }
        if (_frame != null) {
            _frame.PlayAnim(2);
            // Selection also unhides the frame, which MakeLocked hides when the frame is used in a
            // card.
            _frame.Hide(false);
        }
    }
    
    public void MakeActive()
    {
        if (!UsedInCard) {
            HideTexts(true);
        }
        if (_frame != null) {
            _frame.PlayAnim(1);
        }
    }
    
    public void MakeLocked()
    {
        if (!UsedInCard) {
            HideTexts(false);
        }
        if (_frame != null) {
            _frame.PlayAnim(0);
            // In a card, a locked frame is hidden entirely rather than only showing the locked
            // animation.
            if (UsedInCard) {
                _frame.Hide(true);
            }
        }
    }
    
    public void MakeNormal()
    {
        if (!UsedInCard) {
            HideTexts(true);
        }
        if (_frame != null) {
            _frame.PlayAnim(3);
        } else {
            // Logs with the game object as context so the frameless object can be found in the
            // editor.
            Debug.Log(gameObject.name + " has no frame! " + _frame, gameObject);
        }
    }
    
    public void HideTexts(bool hide)
    {
        if (_buttonText != null) {
            _buttonText.Hide(hide);
        }
        if (_priceText != null) {
            _priceText.Hide(hide);
        }
    }
}
