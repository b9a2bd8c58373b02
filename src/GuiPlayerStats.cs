/*
 * Static helpers that write player profile values into HUD labels. They set the soft and hard
 * currency amounts, capped for display and optionally prefixed, along with the level number, the
 * XP text and the XP bar fill.
 */
using UnityEngine;

public class GuiPlayerStats
{
    /// <summary>
    /// Prefixes added only when addCurrencyIcon is true.
    /// </summary>
    private const string _hcPrefix = "<";
    private const string _scPrefix = ">";
    /// <summary>
    /// Display cap, so any amount above seven digits shows as 9999999.
    /// </summary>
    private const int    _labelCurrencyMaxValue = 9999999;

    /// <summary>
    /// Locale key looked up through LocaleManager for the text after the XP numbers.
    /// </summary>
    [TextId]
    private const string _xpSuffix = "xpBarSuffix";

    public static void UpdateCurrencies(PlayerProfile playerProfile, GameObject scLabel, GameObject hcLabel, bool addCurrencyIcon = false)
    {
        // Both GameObjects must be non-null, or GetComponent throws; one lacking a SpriteText
        // passes null and is skipped below.
        UpdateCurrencies(playerProfile, scLabel.GetComponent<SpriteText>(), hcLabel.GetComponent<SpriteText>(), addCurrencyIcon);
    }

    public static void UpdateCurrencies(PlayerProfile playerProfile, SpriteText scLabel, SpriteText hcLabel, bool addCurrencyIcon = false)
    {
        if(scLabel != null)
        {
            // similar to hp, if the money has reached the string display limit, 
            // lock the string to the string limit
            int labelSCValue = Mathf.Min(_labelCurrencyMaxValue, playerProfile.CurrentSoftCurrency);

            if (addCurrencyIcon)
            {
                scLabel.Text = _scPrefix + labelSCValue.ToString();
            }
            else
            {
                scLabel.Text = labelSCValue.ToString();
            }
        }

        if(hcLabel != null)
        {
            // similar to hp, if the money has reached the string display limit, 
            // lock the string to the string limit
            int labelHCValue = Mathf.Min(_labelCurrencyMaxValue, playerProfile.CurrentHardCurrency);

            if (addCurrencyIcon)
            {
                hcLabel.Text = _hcPrefix + labelHCValue.ToString();
            }
            else
            {
                hcLabel.Text = labelHCValue.ToString();
            }
        }
    }
    
    /// <summary>
    /// Both the required-XP label and the bar read table index CurrentLevel. E.g. 150 XP against a
    /// RequiredXP of 400 gives 150/400 plus the suffix, and a fill of 0.375. CurrentLevel must be a
    /// valid index, and a RequiredXP of 0 yields an infinite or NaN fill.
    /// </summary>
    public static void UpdateXpBar(PlayerProfile playerProfile, SpriteText levelLabel, SpriteText xpLabel, UIProgressBar xpBar)
    {
        levelLabel.Text = playerProfile.CurrentLevel.ToString();

        int currentXp = playerProfile.CurrentXp;
        int requiredXpThisLevel = playerProfile.LevelsInfo.Table[playerProfile.CurrentLevel].RequiredXP;
        string xpSuffix = LocaleManager.GetString(_xpSuffix);
        string xpString = currentXp.ToString() + "/" + requiredXpThisLevel.ToString() + " " + xpSuffix;

        xpLabel.Text = xpString;
        
        int requiredXpNextLevel = playerProfile.LevelsInfo.Table[playerProfile.CurrentLevel].RequiredXP;
        xpBar.Value = (float)playerProfile.CurrentXp / (float)requiredXpNextLevel;
    }
}
