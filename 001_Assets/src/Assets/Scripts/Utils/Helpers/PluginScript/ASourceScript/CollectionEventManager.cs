using UnityEngine;
using System.Collections.Generic;
using System;
using Ionic.Zip;
using AndroidPlugin;
using static AndroidPlugin.GameServices.Achievements;
using static AndroidPlugin.GameServices.Leaderboards;
using static AndroidPlugin.GameServices.Quests;
using static AndroidPlugin.GameServices.Events;
using UnityEngine.Advertisements;
using static AndroidPlugin.GameServices;
using static AndroidPlugin.Inapp;
using Event = AndroidPlugin.GameServices.Events.Event;

/// <summary>
/// Receives callbacks from the Android plugin and passes them on to PluginScript, Cloud,
/// AppOfTheDayU5 or the static events below.
/// </summary>
public class CollectionEventManager : AndroidPlugin.EventHandler
{
  
    /// <summary>
    /// Starts as a no-op, so raising it with no subscriber never hits null. Each terminal video
    /// callback raises it once and then resets it, so a subscriber hears about one video only.
    /// </summary>
    public static event System.Action<ShowResult> onvideoend = r => { };
    public override void Adskit_onInterstitialAdLoaded(int index) { PluginScript.Instance.NotifyInterstitielLoaded(); }
    public override void Adskit_onInterstitialAdClosed(int index) { PluginScript.Instance.NotifyInterstitielClosed(); }
    public override void Adskit_onVideoLoaded(int index)
    {
        PluginScript.Instance.Adskit_onVideoLoaded(index);
        Debug.Log("Adskit_onVideoLoaded (" + index + ")");
    }
    public override void Adskit_onVideoClosed(int index)
    {
        Debug.Log("Adskit_onVideoClosed (" + index + ")");
        // A close with no reward before it reports Skipped. If the reward callback already ran,
        // the handlers were cleared there, so this call reaches nothing.
        onvideoend(ShowResult.Skipped);
        // Cleared before the reload, so handlers added for the next video are not fired by this
        // one.
        onvideoend = r => { };
		PluginScript.Instance.Adskit_reload(index);
    }

    public override void Adskit_onVideoReward(int index)
    {
        Debug.Log("Adskit_onVideoReward (" + index + ")");
        onvideoend(ShowResult.Finished);
        onvideoend = r => { };
		PluginScript.Instance.Adskit_reload(index);
    }

    /// <summary>
    /// A load failure reports Failed and clears the handlers, but unlike close and reward it does
    /// not call Adskit_reload.
    /// </summary>
    public override void Adskit_onVideoAdFailedToLoad(int index) { Debug.Log("Adskit_onVideoAdFailedToLoad (" + index + ")"); onvideoend(ShowResult.Failed); onvideoend = r => { }; }
    public override void Adskit_onVideoAdLeftApplication(int index) { Debug.Log("Adskit_onVideoAdLeftApplication (" + index + ")"); }
    public override void Adskit_onVideoAdOpened(int index) { Debug.Log("Adskit_onVideoAdOpened (" + index + ")"); }
    public override void Adskit_onVideoStarted(int index) { }



    #region AppOfTheDayU5
    public override void Mmusia_AppOfTheDayReady(string key) {
        // The callback is dropped when no AppOfTheDayU5 instance exists.
        if(AppOfTheDayU5.Instance != null) {
            AppOfTheDayU5.Instance.AppOfTheDayReady(key);
        }
    }
    #endregion
    #region GameServices
     
    /// <summary>
    /// Every event has a no-op default, so the forwarders below can raise it without a null check.
    /// </summary>
    public static event System.Action eventGameServices_onSignInFailed = () => { };
     
    public static event System.Action eventGameServices_onSignInSucceeded = () => { };

    public static event System.Action eventGameServices_onSignInCanceled = () => { };
     
    public static event System.Action onAchievmentsSync = () => { };
    #region Quests
     
    public static event Action<AndroidPlugin.GameServices.Quests.Quest> eventGameServices_onQuestCompleted = e => { };
     
    public static event Action<int, List<Event>> eventGameServices_onQuestEventResult = (i, e) => { };
     
    public static event Action<List<AndroidPlugin.GameServices.Quests.Quest>> eventGameServices_onQuestsLoaded = li => { };
     
    public static event Action<AndroidPlugin.GameServices.Quests.Quest> eventGameServices_onQuestsClicked = e => { };

    #endregion

    public override void GameServices_onSignInFailed()
    {
        eventGameServices_onSignInFailed();
    }

    public override void GameServices_onSignInSucceeded()
    {
        eventGameServices_onSignInSucceeded();
    }

    public override void GameServices_onSignInCanceled()
    {
        eventGameServices_onSignInCanceled();
    }

    public override void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData)
    {
        Cloud.I.GameServices_onStateConflict(stateKey, resolvedVersion, localData, serverData);
    }

    public override void GameServices_onStateLoaded (int statusCode, int stateKey, byte[] data)
    {
        Cloud.I.GameServices_onStateLoaded(statusCode, stateKey, data);
    }
        
    /// <summary>
    /// Keyed by iOS achievement id, although the plugin reports Android ids; listAchievements maps
    /// one to the other.
    /// </summary>
    public static Dictionary<string, int> achievments_step = new Dictionary<string, int>();
    public override void GameServices_onLeaderboardsScoresLoaded(int statusCode, List<AndroidPlugin.GameServices.Leaderboards.Score> scores)
    {
        Debug.Log("GameServices_onLeaderboardsScoresLoaded (" + statusCode + ", ...)");
        foreach (AndroidPlugin.GameServices.Leaderboards.Score score in scores)
        {
            Debug.Log("classement : " + score.displayRank + " " + score.displayScore + " " + score.mine + " " + score.scoreHolderDisplayName);

        }
    }

    public override void GameServices_onAchievementsLoaded(int statusCode, List<Achievement> data)
    {
        Debug.Log("GameServices_onAchievementsLoaded (" + statusCode + ", ...)");
        foreach (Achievement a in data)
        {
            // Every loaded id must have an entry in listAchievements. Find returns null otherwise,
            // and reading idIOS then throws.
            PluginProps.Achievement props = PluginScript.Instance.listAchievements.Find(x => x.idAndroid.Equals(a.id));
            string idios = props.idIOS;
            // Repeated loads overwrite the stored step count instead of adding a duplicate key.
            if (achievments_step.ContainsKey(idios))
                achievments_step[idios] = a.currentSteps;
            else
                achievments_step.Add(idios, a.currentSteps);
        }
        // Raised once, after the whole list has been stored.
        onAchievmentsSync();
    }

    public override void Inapp_onProductDetails(List<ProductDetails> data)
    {
        Debug.Log("Inapp_onProductDetails");
        foreach (ProductDetails d in data)
        {

            PluginScript.Instance.retrievePrice(d.productId, d.price, d.title);
        }
    }



    public override void Inapp_onPurchaseDetails(List<PurchaseDetails> data)
    {

        // Each purchase in a batch goes through the same path as a single purchase callback.
        data.ForEach(Inapp_onPurchase);

    }
    public override void Inapp_onPurchase(PurchaseDetails data)
    { 
        Debug.Log("Inapp_onPurchase " + data.verified + " " + PluginScript.Instance.testInapp + " " + data.purchaseState + " " + data.productId);

        // Unverified purchases are ignored completely: no transaction is reported and nothing is
        // consumed.
        if (!data.verified) return;

        // purchaseState "0" maps to a refund and "2" to a cancel. Any other value, including null,
        // counts as bought.
        PluginProps.InAppType type = data.purchaseState == "0" ? PluginProps.InAppType.InAppRefound
                : data.purchaseState == "2" ? PluginProps.InAppType.InAppCanceled
                : PluginProps.InAppType.InAppBuyed;

        bool ok = type == PluginProps.InAppType.InAppBuyed;

        // The transaction is reported before any consume call, and cancels are reported too, with
        // ok set to false.
        PluginScript.Instance.transaction(ok, type, data.productId);

        foreach (PluginProps.InApp s in PluginScript.Instance.listInApp)
        {
            // Only refunded or bought consumable items are consumed. Product ids match
            // case-insensitively, and the token is consumed once for every matching entry in
            // listInApp.
            if (type == PluginProps.InAppType.InAppRefound || type == PluginProps.InAppType.InAppBuyed)
                if (s.identifier.ToLower() == data.productId.ToLower() && s.consumable)
                    Inapp.consumePurchase(data.purchaseToken);
        }
    }

    public override void GameServices_onQuestCompleted(AndroidPlugin.GameServices.Quests.Quest quest)
    {
        eventGameServices_onQuestCompleted(quest);
    }

    public override void GameServices_onQuestEventResult(int statusCode, List<Event> data)
    {
        eventGameServices_onQuestEventResult(statusCode, data);
    }

    public override void GameServices_onQuestsLoaded(int statusCode, List<AndroidPlugin.GameServices.Quests.Quest> data)
    {
        eventGameServices_onQuestsLoaded(data);
    }

    public override void GameServices_onQuestsClicked(AndroidPlugin.GameServices.Quests.Quest quest)
    {
        eventGameServices_onQuestsClicked(quest);
    }

    #endregion
}
