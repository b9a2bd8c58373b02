/*
 * Sends analytics events to the Flurry plugin through AStats.Flurry, adding "JB_" to the front of
 * each event name while IsJailBroken is set. While SuffixAB is non-empty, it also sends a second
 * copy of each event with "_" plus that value appended. Most public methods are thin wrappers that
 * fix an event name and pass a string dictionary to LogEventWithParameters, which flattens it into
 * an alternating key/value array. Timed events are opened with isTimed true and closed through
 * LogEventEnd with the same base name. The prefix and suffix are read at each call, so changing
 * either between start and end makes the end call target different names. The store transaction
 * wrappers drop their event while FlurryManager.Instance.StoreTutorialRunning is true.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Primarily here to log events using the Flurry Native plugin.
/// This class should maintain ALL of the Flurry logics and events parameters.
/// This will make Flurry debugging and migrations easier.
/// 
/// More convenient way to log and review events!
/// </summary>
public class FlurryLogger
{
    /// <summary>
    /// Does no setup; a new instance starts with no prefix and no suffix, so events go out under
    /// their bare names until the properties are set.
    /// </summary>
    public FlurryLogger()
    {
    }

    /// <summary>
    /// Backing flag for IsJailBroken; only the property setter keeps it and _preJB in step, so
    /// assign through the property rather than this field.
    /// </summary>
    private bool _isJailBroken = false;
    public bool IsJailBroken
    {
        get
        {
            return _isJailBroken;
        }
        set
        {
            // The prefix is recomputed on every assignment, so setting true and then false
            // restores the bare names, and repeated true assignments never stack prefixes.
            _isJailBroken = value;
            if (_isJailBroken)
            {
                // With the flag set, "AppStart" is sent as "JB_AppStart"; names that already start
                // with "JB_", such as those in LogJBAppStart and LogJB_IAPCompleted, become
                // "JB_JB_...".
                _preJB = "JB_";
            }
            else
            {
                _preJB = string.Empty;
            }
        }
    }

    /// <summary>
    /// Text put in front of every event name sent or ended by this class; empty means no prefix,
    /// and only the IsJailBroken setter writes it.
    /// </summary>
    private string _preJB = string.Empty;

    /// <summary>
    /// Holds the suffix already joined with its leading underscore, or empty; each send method
    /// checks its Length to decide whether to send the second, suffixed copy.
    /// </summary>
    private string _suffixAB = string.Empty;
    public string SuffixAB
    {
        get
        {
            return _suffixAB;
        }
        set
        {
            // Null and empty values are treated alike and turn the extra copies off.
            if (!string.IsNullOrEmpty(value))
            {
                // A value of "B" is stored as "_B", so "Combat_Started" is also sent as
                // "Combat_Started_B" (or "JB_Combat_Started_B" with the prefix on).
                _suffixAB = "_" + value;
                System.Console.WriteLine("Flurry Suffix = " + _suffixAB);
            }
            else
            {
                _suffixAB = string.Empty;
                System.Console.WriteLine("Flurry Suffix = None");
            }
        }
    }

    /// <summary>
    /// Builds one "key: value" line per pair and writes the result to the Unity console in a single
    /// Debug.Log call; an empty dictionary logs an empty string.
    /// </summary>
    private void PrintDictionary(Dictionary<string, string> parameters)
    {
        string logStr = string.Empty;
        foreach (KeyValuePair<string, string> kvp in parameters)
        {
            // Inserting at the current length is the same as appending, so the lines keep the
            // dictionary's enumeration order.
            logStr = logStr.Insert(logStr.Length, kvp.Key + ": " + kvp.Value + "\n");
        }
        Debug.Log(logStr);
    }

    /// <summary>
    /// Always sends the prefixed base name first, then the prefixed and suffixed name when a suffix
    /// is set. For example, with the prefix on and suffix "B", event "X" produces "JB_X" followed
    /// by "JB_X_B", each timed or not as isTimed says.
    /// </summary>
    public void LogEvent(string eventName, bool isTimed)
    {
        if (isTimed)
        {
            AStats.Flurry.LogEventTimed(_preJB + eventName);
        }
        else
        {
            AStats.Flurry.LogEvent(_preJB + eventName);
        }

        if (_suffixAB.Length > 0)
        {
            if (isTimed)
            {
                AStats.Flurry.LogEventTimed(_preJB + eventName + _suffixAB);
            }
            else
            {
                AStats.Flurry.LogEvent(_preJB + eventName + _suffixAB);
            }
        }
    }

    /// <summary>
    /// Core path for nearly every wrapper below. It copies the dictionary into a flat list like
    /// ["level","3","mode","arena"] and sends it once under the base name, and once more under the
    /// suffixed name when a suffix is set. A null dictionary throws at parameters.Count before
    /// anything is sent.
    /// </summary>
    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        // Capacity is twice the pair count because each pair adds exactly two entries, a key then
        // its value.
        List<string> stats = new List<string>(parameters.Count * 2);
        foreach (KeyValuePair<string, string> kvp in parameters)
        {
            stats.Add(kvp.Key);
            stats.Add(kvp.Value);
        }
        if (isTimed)
        {
            // ToArray is called separately for each send, so the base and suffixed calls each get
            // their own array built from the same list.
            AStats.Flurry.LogEventTimed(_preJB + eventName, stats.ToArray());
        }
        else
        {
            AStats.Flurry.LogEvent(_preJB + eventName, stats.ToArray());
        }

        if (_suffixAB.Length > 0)
        {
            if (isTimed)
            {
                AStats.Flurry.LogEventTimed(_preJB + eventName + _suffixAB, stats.ToArray());
            }
            else
            {
                AStats.Flurry.LogEvent(_preJB + eventName + _suffixAB, stats.ToArray());
            }
        }
    }

    /// <summary>
    /// Ends the same one or two names that LogEvent or LogEventWithParameters opened, provided
    /// IsJailBroken and SuffixAB have not changed since the timed start.
    /// </summary>
    public void LogEventEnd(string eventName)
    {
        AStats.Flurry.EndTimedEvent(_preJB + eventName);

        if (_suffixAB.Length > 0)
        {
            AStats.Flurry.EndTimedEvent(_preJB + eventName + _suffixAB);
        }
    }

    /// <summary>
    /// Closes the same names as the one-argument overload; LogGameState and LogMapDwell call this
    /// form when stopping and pass their dictionary along.
    /// </summary>
    public void LogEventEnd(string eventName, Dictionary<string, string> parameters)
    {
        AStats.Flurry.EndTimedEvent(_preJB + eventName);
        if (_suffixAB.Length > 0)
        {
            AStats.Flurry.EndTimedEvent(_preJB + eventName + _suffixAB);
        }
    }

    /// <summary>
    /// From here on, each wrapper only fixes an event name. All of them send untimed events, except
    /// the start branches of LogGameState and LogMapDwell.
    /// </summary>
    public void LogAppInstalled(Dictionary<string, string> appInstallDict)
    {
        LogEventWithParameters("App_Install", appInstallDict, false);
    }

    public void LogAppRated(Dictionary<string, string> appRatedDict)
    {
        LogEventWithParameters("Game_Rated", appRatedDict, false);
    }

    public void LogAppBundleUpdate(Dictionary<string, string> bundleUpdateDict)
    {
        LogEventWithParameters("Bundle_Update", bundleUpdateDict, false);
    }

    public void LogAppForceUpdate(Dictionary<string, string> bundleUpdateDict)
    {
        LogEventWithParameters("Force_Update", bundleUpdateDict, false);
    }

    public void LogCheckingVersion(Dictionary<string, string> appDict)
    {
        LogEventWithParameters("Checking_Version_Screen", appDict, false);
    }

    public void LogPreparingInterrupted(Dictionary<string, string> appDict)
    {
        LogEventWithParameters("Preparing_Interrupted", appDict, false);
    }

    public void LogPreparingCompleted(Dictionary<string, string> appDict)
    {
        LogEventWithParameters("Preparing_Completed", appDict, false);
    }

    public void LogBundleFailed(Dictionary<string, string> appDict)
    {
        LogEventWithParameters("Bundle_Failed", appDict, false);
    }

    public void LogBundleCompleted(Dictionary<string, string> appDict)
    {
        LogEventWithParameters("Bundle_Completed", appDict, false);
    }

    public void LogAppStart(Dictionary<string, string> appStartDict)
    {
        LogEventWithParameters("AppStart", appStartDict, false);
    }

    /// <summary>
    /// The name passed here is fixed, independent of IsJailBroken; the prefix is still added on top
    /// when the flag is set.
    /// </summary>
    public void LogJBAppStart(Dictionary<string, string> appStartDict)
    {
        LogEventWithParameters("JB_AppStart", appStartDict, false);
    }

    public void LogAppCrashed(Dictionary<string, string> appCrashDict)
    {
        // The event name differs from the method name, so search the dashboard for
        // "General_Evt_Type_Crash" rather than for anything with "Crashed" in it.
        LogEventWithParameters("General_Evt_Type_Crash", appCrashDict, false);
    }

    public void LogSessionStart(Dictionary<string, string> appSessionDict)
    {
        LogEventWithParameters("SessionStart", appSessionDict, false);
    }

    public void LogSessionStop(Dictionary<string, string> appSessionDict)
    {
        LogEventWithParameters("SessionStop", appSessionDict, false);
    }

    public void LogAppSessionPayingUser(Dictionary<string, string> appSessionPayingUserDict)
    {
        LogEventWithParameters("App_Session_Paying_User", appSessionPayingUserDict, false);
    }

    public void LogTutorialComplete(Dictionary<string, string> tutorialCompleteDict)
    {
        // Sends "Tutorial_Complete", which is a different name from the "Tutorial_Completed" used
        // by the three tutorial methods further down.
        LogEventWithParameters("Tutorial_Complete", tutorialCompleteDict, false);
    }

    /// <summary>
    /// The gate reads FlurryManager.Instance on every call. While the store tutorial runs, the
    /// event is dropped outright, not queued, so purchases made during it never reach Flurry; all
    /// eight soft- and hard-currency store transaction wrappers share this check.
    /// </summary>
    public void LogStoreSCItemAcquired(Dictionary<string, string> storeItemAcquiredDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("SC_Transaction", storeItemAcquiredDict, false);
        }
    }

    public void LogStoreHCItemAcquired(Dictionary<string, string> storeItemAcquiredDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("HC_Transaction", storeItemAcquiredDict, false);
        }
    }

    public void LogStoreSCConsumablePurchased(Dictionary<string, string> storeItemConsumableDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("Store_SC_Consumable_Purchased", storeItemConsumableDict, false);
        }
    }

    public void LogStoreHCConsumablePurchased(Dictionary<string, string> storeItemConsumableDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("Store_HC_Consumable_Purchased", storeItemConsumableDict, false);
        }
    }

    public void LogStoreSCDurablePurchased(Dictionary<string, string> storeItemDurableDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("Store_SC_Durable_Purchased", storeItemDurableDict, false);
        }
    }

    public void LogStoreHCDurablePurchased(Dictionary<string, string> storeItemDurableDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("Store_HC_Durable_Purchased", storeItemDurableDict, false);
        }
    }

    public void LogStoreItemSCFailed(Dictionary<string, string> storeItemFailedDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("SC_TransactionFailed", storeItemFailedDict, false);
        }
    }

    public void LogStoreItemHCFailed(Dictionary<string, string> storeItemFailedDict)
    {
        if (!FlurryManager.Instance.StoreTutorialRunning)
        {
            LogEventWithParameters("HC_TransactionFailed", storeItemFailedDict, false);
        }
    }

    /// <summary>
    /// Unlike the store transaction wrappers above, the category, session, battle prep and pause
    /// purchase events below are sent even while the store tutorial is running.
    /// </summary>
    public void LogGiftStoreCategory(Dictionary<string, string> storeCategoryDict)
    {
        LogEventWithParameters("Gift_StoreCategory", storeCategoryDict, false);
    }

    public void LogStoreCategory(Dictionary<string, string> storeCategoryDict)
    {
        LogEventWithParameters("Store_Category", storeCategoryDict, false);
    }

    public void LogStoreSession(Dictionary<string, string> storeSessionDict)
    {
        LogEventWithParameters("Store_Stats", storeSessionDict, false);
    }

    public void LogBattlePrepUpgradeHCPurchased(Dictionary<string, string> battlePrepItemDict)
    {
        LogEventWithParameters("Battle_Prep_Upgrade_HC_Purchased", battlePrepItemDict, false);
    }

    public void LogBattlePrepUpgradeSCPurchased(Dictionary<string, string> battlePrepItemDict)
    {
        LogEventWithParameters("Battle_Prep_Upgrade_SC_Purchased", battlePrepItemDict, false);
    }

    public void LogCombatPause(Dictionary<string, string> combatPauseItemDict)
    {
        LogEventWithParameters("Pause", combatPauseItemDict, false);
    }

    public void LogCombatPauseHCDurablePurchased(Dictionary<string, string> combatPauseItemDict)
    {
        LogEventWithParameters("Pause_HC_Durable_Purchased", combatPauseItemDict, false);
    }

    public void LogCombatPauseSCDurablePurchased(Dictionary<string, string> combatPauseItemDict)
    {
        LogEventWithParameters("Pause_SC_Durable_Purchased", combatPauseItemDict, false);
    }

    public void LogCombatPauseHCConsumablePurchased(Dictionary<string, string> combatPauseItemDict)
    {
        LogEventWithParameters("Pause_HC_Consumable_Purchased", combatPauseItemDict, false);
    }

    public void LogCombatPauseSCConsumablePurchased(Dictionary<string, string> combatPauseItemDict)
    {
        LogEventWithParameters("Pause_SC_Consumable_Purchased", combatPauseItemDict, false);
    }

    public void LogIAPCompleted(Dictionary<string, string> iapCompletedDict)
    {
        LogEventWithParameters("IAP_Completed", iapCompletedDict, false);
    }

    public void LogIAPFailed(Dictionary<string, string> iapFailedDict)
    {
        LogEventWithParameters("IAP_Failed", iapFailedDict, false);
    }

    /// <summary>
    /// Like LogJBAppStart, this name already begins with "JB_", so it is prefixed again when
    /// IsJailBroken is true.
    /// </summary>
    public void LogJB_IAPCompleted(Dictionary<string, string> iapCompletedDict)
    {
        LogEventWithParameters("JB_IAP_Completed", iapCompletedDict, false);
    }    

    public void LogHCReceived(Dictionary<string, string> hcReceivedDict)
    {
        LogEventWithParameters("HC_Received", hcReceivedDict, false);
    }

    public void LogTapJoyOfferCompleted(Dictionary<string, string> offerCompletedDict)
    {
        LogEventWithParameters("TapJoyOfferCompleted", offerCompletedDict, false);
    }

    public void LogCaravan(Dictionary<string, string> caravanDict)
    {
        LogEventWithParameters("Caravan", caravanDict, false);
    }

    public void LogComicsPlayback(Dictionary<string, string> comicsDict)
    {
        LogEventWithParameters("Story_Spots", comicsDict, false);
    }

    /// <summary>
    /// Opens a timed "Game_State" when start is true and ends it when false. A stop with no
    /// matching start ends a timer that was never opened, and a second start opens another one
    /// under the same name.
    /// </summary>
    public void LogGameState(Dictionary<string, string> gameStateDict, bool start)
    {
        if (start)
        {
            LogEventWithParameters("Game_State", gameStateDict, true);
        }
        else
        {
            LogEventEnd("Game_State", gameStateDict);
        }
    }

    public void LogCombatUsePotionHealth(Dictionary<string, string> gameUsePotionDict)
    {
        LogEventWithParameters("Consumable_Used_Health", gameUsePotionDict, false);
    }

    public void LogCombatUsePotionAttack(Dictionary<string, string> gameUsePotionDict)
    {
        LogEventWithParameters("Consumable_Used_Attack", gameUsePotionDict, false);
    }

    public void LogCombatUsePotionBlock(Dictionary<string, string> gameUsePotionDict)
    {
        // The block potion is reported as "Consumable_Used_Shield"; match on this name, not the
        // method name, when reading the data.
        LogEventWithParameters("Consumable_Used_Shield", gameUsePotionDict, false);
    }

    public void LogBattlePrepPerks(Dictionary<string, string> battlePrepDict)
    {
        LogEventWithParameters("Battle_Prep_Perks", battlePrepDict, false);
    }

    public void LogBattlePrepPotions(Dictionary<string, string> battlePrepDict)
    {
        LogEventWithParameters("Battle_Prep_Potions", battlePrepDict, false);
    }

    public void LogBattlePrepUpgradeBtnDown(Dictionary<string, string> battlePrepDict)
    {
        LogEventWithParameters("Battle_Prep_Upgrade", battlePrepDict, false);
    }

    public void LogPerks(Dictionary<string, string> perksDict)
    {
        LogEventWithParameters("Perks", perksDict, false);
    }    

    public void LogCombatStarted(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Started", gameCombatDict, false);
    }

    public void LogCombatGear(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Gear", gameCombatDict, false);
    }

    public void LogCombatSkillPoints(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Skill_Points", gameCombatDict, false);
    }

    public void LogCombatCompleted(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Completed", gameCombatDict, false);
    }

    public void LogCombatContinue(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Continue", gameCombatDict, false);
    }

    public void LogCombatReward(Dictionary<string, string> gameCombatDict)
    {
        LogEventWithParameters("Combat_Reward", gameCombatDict, false);
    }

    public void LogCombatDodge(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Dodge", combatActions, false);
    }

    /// <summary>
    /// The event name is plural ("Combat_Blocks") while the sibling combat action events are
    /// singular.
    /// </summary>
    public void LogCombatBlock(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Blocks", combatActions, false);
    }

    public void LogCombatParry(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Parry", combatActions, false);
    }

    public void LogCombatGraze(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Graze", combatActions, false);
    }

    /// <summary>
    /// Last-attack actions are recorded under "Combat_Combos", so this method and that event name
    /// must be changed together.
    /// </summary>
    public void LogCombatLastAttack(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Combos", combatActions, false);
    }

    /// <summary>
    /// Perfect breaks are recorded under "Combat_Glorious_Strike" rather than a name built from the
    /// method.
    /// </summary>
    public void LogCombatPerfectBreak(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Glorious_Strike", combatActions, false);
    }

    public void LogCombatSpecialAttack(Dictionary<string, string> combatActions)
    {
        LogEventWithParameters("Combat_Special_Attack", combatActions, false);
    }

    /// <summary>
    /// Reports under "Movie_Skip" whatever the dictionary describes; the method adds nothing beyond
    /// the name.
    /// </summary>
    public void LogGameIntroMovie(Dictionary<string, string> gameIntroMovieDict)
    {
        LogEventWithParameters("Movie_Skip", gameIntroMovieDict, false);
    }

    public void LogGamePlayerLevelAchieved(Dictionary<string, string> playerLevelUpDict)
    {
        LogEventWithParameters("Level_Achieved", playerLevelUpDict, false);
    }

    public void LogSocialFriends(Dictionary<string, string> socialFriendsDict)
    {
        LogEventWithParameters("Social_Friends", socialFriendsDict, false);
    }

    public void LogPlayHavenPopup(Dictionary<string, string> phPopup)
    {
        LogEventWithParameters("PlayHaven_Popup", phPopup, false);
    }

    public void LogPlayHavenMoreGames(Dictionary<string, string> phMoreGames)
    {
        LogEventWithParameters("PlayHaven_MoreGames", phMoreGames, false);
    }

    public void LogPlayHavenAdClicked(Dictionary<string, string> adClicked)
    {
        LogEventWithParameters("Ad_Clicked", adClicked, false);
    }

    public void LogStoreFilterTagClick(Dictionary<string, string> storeBannerClick)
    {
        LogEventWithParameters("Filter_Tag", storeBannerClick, false);
    }

    public void LogStoreOfferBannerClick(Dictionary<string, string> storeBannerClick)
    {
        LogEventWithParameters("Store_OfferBanner", storeBannerClick, false);
    }

    public void LogGiftAvailable(Dictionary<string, string> giftAvailable) {
        // The gift-available event name differs in form from "Gift_Redeemed" below, so the two do
        // not share a common name stem.
        LogEventWithParameters("Glu_Gift_Available", giftAvailable, false);
    }

    public void LogGiftRedeemed(Dictionary<string, string> giftReceived) {
        LogEventWithParameters("Gift_Redeemed", giftReceived, false);
    }

    public void LogLocalNotificationToggled(Dictionary<string, string> local) {
        LogEventWithParameters("LocalNotification_Toggled", local, false);
    }

    public void LogLocalNotification(Dictionary<string, string> local) {
        LogEventWithParameters("Local_Notification", local, false);
    }

    public void LogPushNotification(Dictionary<string, string> push) {
        LogEventWithParameters("Push_Notification", push, false);
    }

    public void LogSoundsToggled(Dictionary<string, string> soundsOn)
    {
        LogEventWithParameters("Sound_Toggled", soundsOn, false);
    }

    public void LogSoundCrowdToggled(Dictionary<string, string> soundsOn)
    {
        LogEventWithParameters("Sound_Crowd_Toggled", soundsOn, false);
    }
    public void LogMusicToggled(Dictionary<string, string> musicOn)
    {
        LogEventWithParameters("Music_Toggled", musicOn, false);
    }

    /// <summary>
    /// Sends the scroll activity first and then ends the timed dwell, so the activity event always
    /// comes before the dwell timer closes. The dwell dictionary is used only to end the timer.
    /// </summary>
    public void LogMapActivity(Dictionary<string, string> map, Dictionary<string, string> dwell)
    {
        LogEventWithParameters("Map_Scroll_Activity", map, false);
        LogMapDwell(dwell, false);
    }

    /// <summary>
    /// Pairs with LogMapActivity: call with start true when dwelling begins, and stop either here
    /// with false or through LogMapActivity, using the same IsJailBroken and SuffixAB settings so
    /// the ended name matches the opened one.
    /// </summary>
    public void LogMapDwell(Dictionary<string, string> map, bool start)
    {
        if (start)
        {
            LogEventWithParameters("Map_Scroll_Dwell", map, true);
        }
        else
        {
            LogEventEnd("Map_Scroll_Dwell", map);   
        }
    }

    /// <summary>
    /// The battle, store and world map tutorial methods all send "Tutorial_Completed", so their
    /// events can only be told apart by the parameters the caller puts in the dictionary.
    /// </summary>
    public void LogTutorialBattleCompleted(Dictionary<string, string> tutorial)
    {
        LogEventWithParameters("Tutorial_Completed", tutorial, false);
    }

    public void LogTutorialStoreCompleted(Dictionary<string, string> tutorial)
    {
        LogEventWithParameters("Tutorial_Completed", tutorial, false);
    }

    public void LogTutorialWorldMapCompleted(Dictionary<string, string> tutorial)
    {
        LogEventWithParameters("Tutorial_Completed", tutorial, false);
    }

    public void LogHelp(Dictionary<string, string> help)
    {
        LogEventWithParameters("Help", help, false);
    }

    public void LogDailyBonus(Dictionary<string, string> dailyBonus) {
        LogEventWithParameters("Daily_Bonus", dailyBonus, false);
    }

    /// <summary>
    /// Uses "Daily_Bonus_Boost", a separate name from "Daily_Bonus", so boosted and plain bonuses
    /// are counted as different events.
    /// </summary>
    public void LogBoostedDailyBonus(Dictionary<string, string> dailyBonusDict) {
        LogEventWithParameters("Daily_Bonus_Boost", dailyBonusDict, false);
    }

    public void LogQuestProgression(Dictionary<string, string> progression) {
        LogEventWithParameters("Quest_Progression", progression, false);
    }

    public void LogQuestChallenge(Dictionary<string, string> challenge) {
        LogEventWithParameters("Quest_Challenge", challenge, false);
    }

    /// <summary>
    /// Sent under "ABTest" like any other event, so while SuffixAB is set it is also duplicated
    /// under "ABTest" plus the suffix.
    /// </summary>
    public void LogABTest(Dictionary<string, string> test) {
        LogEventWithParameters("ABTest", test, false);
    }
}
