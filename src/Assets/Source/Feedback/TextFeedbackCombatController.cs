/*
 * Drives the combat popups: each public method picks one or more TextFeedback instances, gives
 * them a text id or a localized formatted string and shows them. The _enable flag gates most of
 * these calls, and Pause, Resume, Hide and Enable act on the list built in Awake. Some calls first
 * cut other popups so that similar-looking texts do not overlap.
 */
using UnityEngine;

public class TextFeedbackCombatController : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake; Pause, Resume and Hide loop over it, so every entry must be assigned in the
    /// inspector.
    /// </summary>
    TextFeedback[] _textFeedbacks;

    /// <summary>
    /// Each TextFeedback field below is paired with the text id it shows.
    /// </summary>
    public TextFeedback _outOfStamina;
    [TextId]
    public string _outOfStaminaTextId;

    public TextFeedback _regularBlockSuccessful;
    [TextId]
    public string _regularBlockSuccessfulTextId;

    public TextFeedback _regularBlockFail;
    [TextId]
    public string _regularBlockFailTextId;

    public TextFeedback _lastBlockSuccessful;
    [TextId]
    public string _lastBlockSuccessfulTextId;

    public TextFeedback _lastBlockFail;
    [TextId]
    public string _lastBlockFailTextId;

    public TextFeedback _dodgeSuccessful;
    [TextId]
    public string _dodgeSuccessfulTextId;

    public TextFeedback _dodgeFail;
    [TextId]
    public string _dodgeFailTextId;

    public TextFeedback _dodgeLastSuccessful;
    [TextId]
    public string _dodgeLastSuccessfulTextId;

    public TextFeedback _dodgeLastFail;
    [TextId]
    public string _dodgeLastFailTextId;

    public TextFeedback _parrySuccessful;
    [TextId]
    public string _parrySuccessfulTextId;

    public TextFeedback _parryFail;
    [TextId]
    public string _parryFailTextId;

    public TextFeedback _parryLastSuccessful;
    [TextId]
    public string _parryLastSuccessfulTextId;

    public TextFeedback _parryLastFail;
    [TextId]
    public string _parryLastFailTextId;

    public TextFeedback _scratch;
    [TextId]
    public string _scratchTextId;

    public TextFeedback _goodHit;
    [TextId]
    public string _goodHitTextId;

    /// <summary>
    /// Critical text has no popup of its own; Scratch, Attack and LastAttack put it on _scratch or
    /// _goodHit.
    /// </summary>
    [TextId]
    public string _criticalHitTextId;

    public TextFeedback _hitCounter;
    [TextId]
    public string _hitCounterTextId;
    
    public TextFeedback _hit;
    [TextId]
    public string _hitTextId;
    
    /// <summary>
    /// Label shown on _hit when an attack lands more than one hit.
    /// </summary>
    [TextId]
    public string _hitsTextId;

    public TextFeedback _lastAttack;
    /// <summary>
    /// Three format ids picked by last attack size: 3 uses this one, 4 the second and 5 the third.
    /// </summary>
    [TextId]
    public string _lastAttackId1;
    
    [TextId]
    public string _lastAttackId2;
    
    [TextId]
    public string _lastAttackId3;

    public TextFeedback _attackMissed;
    [TextId]
    public string _attackMissedTextId;

    public TextFeedback _attackBlocked;
    [TextId]
    public string _attackBlockedTextId;

    public TextFeedback _lastEnemyAttack;
    [TextId]
    public string _lastEnemyAttackTextId;

	public TextFeedback _perfectBreak;
	[TextId]
	public string _perfectBreakTextId;
	public TextFeedback _perfectBreak2;
	[TextId]
	public string _perfectBreak2TextId;

    public TextFeedback _special;
    [TextId]
    public string _specialTextId;

    public TextFeedback _victory;
    [TextId]
    public string _victoryTextId;

    public TextFeedback _lost;
    [TextId]
    public string _lostTextId;

    public TextFeedback _healthPotion;
    [TextId]
    public string _healthPotionId;

    public TextFeedback _attackPowerPotion;
    [TextId]
    public string _attackPowerPotionId;

    public TextFeedback _staminaPotion;
    [TextId]
    public string _staminaPotionId;

    public TextFeedback _fullHealth;
    [TextId]
    public string _fullHealthId;

    /// <summary>
    /// When false, most feedback calls do nothing; Pause, Resume and Enable set it.
    /// </summary>
    bool _enable = true;

    public void Awake()
    {
        // 29 slots, one for each popup field except _lastEnemyAttack, so Pause, Resume and Hide
        // leave that popup alone.
        _textFeedbacks = new TextFeedback[29];

        _textFeedbacks[0] = _outOfStamina;
        _textFeedbacks[1] = _regularBlockSuccessful;
        _textFeedbacks[2] = _regularBlockFail;
        _textFeedbacks[3] = _lastBlockSuccessful;
        _textFeedbacks[4] = _lastBlockFail;
        _textFeedbacks[5] = _dodgeSuccessful;
        _textFeedbacks[6] = _dodgeFail;
        _textFeedbacks[7] = _dodgeLastSuccessful;
        _textFeedbacks[8] = _dodgeLastFail;
        _textFeedbacks[9] = _parrySuccessful;
        _textFeedbacks[10] = _parryFail;
        _textFeedbacks[11] = _parryLastSuccessful;
        _textFeedbacks[12] = _parryLastFail;
        _textFeedbacks[13] = _scratch;
        _textFeedbacks[14] = _goodHit;
        _textFeedbacks[15] = _hitCounter;
        _textFeedbacks[16] = _hit;
        _textFeedbacks[17] = _lastAttack;
        _textFeedbacks[18] = _attackMissed;
        _textFeedbacks[19] = _attackBlocked;
        _textFeedbacks[20] = _special;
        _textFeedbacks[21] = _victory;
        _textFeedbacks[22] = _lost;
        _textFeedbacks[23] = _healthPotion;
        _textFeedbacks[24] = _attackPowerPotion;
        _textFeedbacks[25] = _staminaPotion;
        _textFeedbacks[26] = _fullHealth;
		_textFeedbacks[27] = _perfectBreak;
		_textFeedbacks[28] = _perfectBreak2;
    }

    /// <summary>
    /// Only true shows the warning; false does not hide one already showing.
    /// </summary>
    public void OutOfStamina(bool isStaminaOut)
    {
        if (_enable)
        {
            if (isStaminaOut)
            {
                _outOfStamina.SetText(_outOfStaminaTextId);
                _outOfStamina.Show();
            }
        }
    }

    public void RegularBlockSuccessful()
    {
        if (_enable)
        {
            _regularBlockSuccessful.SetText(_regularBlockSuccessfulTextId);
            _regularBlockSuccessful.Show();
        }
    }

    public void RegularBlockFail()
    {
        if (_enable)
        {
            _regularBlockFail.SetText(_regularBlockFailTextId);
            _regularBlockFail.Show();
        }
    }

    public void LastBlockSuccessful()
    {
        if (_enable)
        {
            _lastBlockSuccessful.SetText(_lastBlockSuccessfulTextId);

            // Scratch has a very similar appearance and thus need to hide to avoid bad visualization.
            _scratch.HideNow();

            _lastBlockSuccessful.Show();
        }
    }

    public void LastBlockFail()
    {
        if (_enable)
        {
            _lastBlockFail.SetText(_lastBlockFailTextId);
            _lastBlockFail.Show();
        }
    }

    public void DodgeSuccessful()
    {
        if (_enable)
        {
            _dodgeSuccessful.SetText(_dodgeSuccessfulTextId);
            _dodgeSuccessful.Show();
        }
    }

    public void DodgeFail()
    {
        if (_enable)
        {
            _dodgeFail.SetText(_dodgeFailTextId);
            _dodgeFail.Show();
        }
    }

    public void DodgeLastSuccessful()
    {
        if (_enable)
        {
            _dodgeLastSuccessful.SetText(_dodgeLastSuccessfulTextId);

            // Scratch has a very similar appearance and thus need to hide to avoid bad visualization.
            _scratch.HideNow(); 
            
            _dodgeLastSuccessful.Show();
        }
    }

    public void DodgeLastFail()
    {
        if (_enable)
        {
            _dodgeLastFail.SetText(_dodgeLastFailTextId);
            _dodgeLastFail.Show();
        }
    }

	/// <summary>
	/// Cuts the last-action popups and the scratch text, then shows both perfect-break popups
	/// together.
	/// </summary>
	public void PerfectBreak()
	{
		if (_enable)
		{
			HideAttackNow();
			_perfectBreak.SetText(_perfectBreakTextId);
			_scratch.HideNow();
			_perfectBreak.Show();

			_perfectBreak2.SetText(_perfectBreak2TextId);
			_perfectBreak2.Show();

		}
	}

    public void ParrySuccessful()
    {
        if (_enable)
        {
            _parrySuccessful.SetText(_parrySuccessfulTextId);
            _parrySuccessful.Show();
        }
    }

    public void ParryFail()
    {
        if (_enable)
        {
            _parryFail.SetText(_parryFailTextId);
            _parryFail.Show();
        }
    }

    public void ParryLastSuccessful()
    {
        if (_enable)
        {
            _parryLastSuccessful.SetText(_parryLastSuccessfulTextId);

            // Scratch has a very similar appearance and thus need to hide to avoid bad visualization.
            _scratch.HideNow();

            _parryLastSuccessful.Show();
        }
    }

    public void ParryLastFail()
    {
        if (_enable)
        {
            _parryLastFail.SetText(_parryLastFailTextId);
            _parryLastFail.Show();
        }
    }

    /// <summary>
    /// A critical scratch reuses the critical hit text on the scratch popup.
    /// </summary>
    public void Scratch(bool critical)
    {
        if (_enable)
        {
            if (critical)
            { 
                _scratch.SetText(_criticalHitTextId);
            }
            else
            {
                _scratch.SetText(_scratchTextId);
            }

            _scratch.Show();
        }
    }

    /// <summary>
    /// Shows the hit popup with critical or normal text and cuts the last-action popups; with more
    /// than one hit it also shows the counter and the plural hits label, so hitCount 3 is passed to
    /// the counter format while 1 shows only the hit popup.
    /// </summary>
    public void Attack(float hitCount, bool critical)
    {
        if (_enable)
        {
            if (critical)
            {
                _goodHit.SetText(_criticalHitTextId);
            }
			  else
			  {
                _goodHit.SetText(_goodHitTextId);
			  }

            _goodHit.Show();

            // Runs after _goodHit is shown and cuts only the last-action popups, so _goodHit
            // stays.
            HideAttackNow();
        
		  if (hitCount > 1)
		  {
                // The id goes through LocaleManager first because the result serves as a format
                // string; the other popups receive the raw text id.
                _hitCounter.SetText(string.Format(LocaleManager.GetString(_hitCounterTextId), hitCount));
			    _hitCounter.Show();
			
			    _hit.SetText(_hitsTextId);
			    _hit.Show();
		  }
		}
    }

    /// <summary>
    /// Runs Attack with critical false first, then sets the hit text to critical or normal and
    /// calls Show again; that second Show does nothing while the clip plays and restarts the timer
    /// during the hold.
    /// </summary>
    public void LastAttack(int lastAttackSize, int hitCount, bool isEnemyAlive, bool critical)
    {
        if (_enable)
        {
            Attack(hitCount, false);
        
            string lastAttackTextId = string.Empty;

            // Sizes 3, 4 and 5 pick the three format ids and any other size falls back to the
            // first, e.g. size 6 uses _lastAttackId1 yet still formats with 6.
            switch(lastAttackSize)
            {
                case 3:
                    lastAttackTextId = _lastAttackId1;
                    break;

                case 4:
                    lastAttackTextId = _lastAttackId2;
                    break;
            
                case 5:
                    lastAttackTextId = _lastAttackId3;
                    break;

                default:
                    lastAttackTextId = _lastAttackId1;
                    break;
            }

            if (critical)
            {
                _goodHit.SetText(_criticalHitTextId);
            }
			  else
			  {
                _goodHit.SetText(_goodHitTextId);
			  }

            _goodHit.Show();

            _lastAttack.SetText(string.Format(LocaleManager.GetString(lastAttackTextId), lastAttackSize));
            _lastAttack.Show();
        }
    }

    public void AttackMissed()
    {
        if (_enable)
        {
            _attackMissed.SetText(_attackMissedTextId);
            _attackMissed.Show();
        }
    }

    public void AttackBlocked()
    {
        if (_enable)
        {
            _attackBlocked.SetText(_attackBlockedTextId);
            _attackBlocked.Show();
        }
    }

    public void LastEnemyAttack()
    {
        if (_enable)
        {
            _lastEnemyAttack.SetText(_lastEnemyAttackTextId);
        
            // Scratch has a very similar appearance and thus need to hide to avoid bad visualization.
            _scratch.HideNow();
        
            _lastEnemyAttack.Show();
        }
    }

    /// <summary>
    /// Not gated by _enable, so it shows even while paused or disabled; the victory and lost
    /// methods below behave the same.
    /// </summary>
    public void Special(int specialLevel)
    {
        _special.SetText(string.Format(LocaleManager.GetString(_specialTextId), specialLevel));
        _special.Show();
    }

    public void PlayerVictory()
    {
        _victory.SetText(_victoryTextId);
        _victory.Show();
    }

    public void PlayerLost()
    {
        _lost.SetText(_lostTextId);
        _lost.Show();
    }

    /// <summary>
    /// Plays the reverse clip instead of cutting the popup as HideNow would.
    /// </summary>
    public void HidePlayerLost()
    {
        _lost.Hide();
    }

    public void HidePlayerVictory()
    {
        _victory.Hide();
    }

    /// <summary>
    /// Only the three listed types have popups; PotionType.None shows nothing.
    /// </summary>
    public void Potion(ItemPotion.PotionType type)
    {
        if (_enable)
        {
            switch (type)
            {
                case ItemPotion.PotionType.AttackPowerBuff:
                    _attackPowerPotion.SetText(_attackPowerPotionId);
                    _attackPowerPotion.Show();
                    break;

                case ItemPotion.PotionType.StaminaBuff:
                    _staminaPotion.SetText(_staminaPotionId);
                    _staminaPotion.Show();
                    break;
                    
                case ItemPotion.PotionType.Health:
                    _healthPotion.SetText(_healthPotionId);
                    _healthPotion.Show();
                    break;
            }
        }
    }
    
    public void FullHealthWarning()
    {
        if (_enable)
        {
            _fullHealth.SetText(_fullHealthId);
            _fullHealth.Show();
        }
    }

    /// <summary>
    /// Blocks new feedback and freezes every listed popup where it is.
    /// </summary>
    public void Pause()
    {
        _enable = false;

        for (int i = 0; i < _textFeedbacks.Length; i++)
        {
            _textFeedbacks[i].Pause();
        }
    }

    public void Resume()
    {
        _enable = true;

        for (int i = 0; i < _textFeedbacks.Length; i++)
        {
            _textFeedbacks[i].Resume();
        }
    }

    public void Hide()
    {
        for (int i = 0; i < _textFeedbacks.Length; i++)
        {
            _textFeedbacks[i].HideNow();
        }
    }

    /// <summary>
    /// Disabling also cuts every listed popup at once; enabling only lets new calls through.
    /// </summary>
    public void Enable(bool enable)
    {
        _enable = enable;

        if (!enable)
        {
            Hide();
        }
    }

	/// <summary>
	/// Cuts the popups for last block, dodge, parry and enemy attack; Attack and PerfectBreak call
	/// it before showing their texts.
	/// </summary>
	public void HideAttackNow()
	{
		_lastBlockSuccessful.HideNow();
		_dodgeLastSuccessful.HideNow();
		_parryLastSuccessful.HideNow();
		_lastEnemyAttack.HideNow();
	}

    /// <summary>
    /// Cuts every listed popup, then unpauses them and turns feedback back on.
    /// </summary>
    public void Restart()
    {
        Hide();
        Resume();
    }
}
