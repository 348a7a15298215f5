// Stand-in for the AndroidPlugin native plugin (not here): EventHandler, through which the plugin calls the game
// back. The game subclasses it (CollectionEventManager), PluginScript gives an instance to Core.Initialize, and
// the stand-in's Adskit, GameServices, Inapp and Mmusia call these methods on it as the plugin would.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public abstract class EventHandler
	{
		public virtual void Adskit_onInterstitialAdLoaded(int index) { }
		public virtual void Adskit_onInterstitialAdClosed(int index) { }
		public virtual void Adskit_onVideoLoaded(int index) { }
		public virtual void Adskit_onVideoClosed(int index) { }
		public virtual void Adskit_onVideoReward(int index) { }
		public virtual void Adskit_onVideoAdFailedToLoad(int index) { }
		public virtual void Adskit_onVideoAdLeftApplication(int index) { }
		public virtual void Adskit_onVideoAdOpened(int index) { }
		public virtual void Adskit_onVideoStarted(int index) { }

		public virtual void Mmusia_AppOfTheDayReady(string key) { }

		public virtual void GameServices_onSignInFailed() { }
		public virtual void GameServices_onSignInSucceeded() { }
		public virtual void GameServices_onSignInCanceled() { }
		public virtual void GameServices_onStateConflict(int stateKey, string resolvedVersion, byte[] localData, byte[] serverData) { }
		public virtual void GameServices_onStateLoaded(int statusCode, int stateKey, byte[] data) { }
		public virtual void GameServices_onLeaderboardsScoresLoaded(int statusCode, List<GameServices.Leaderboards.Score> scores) { }
		public virtual void GameServices_onAchievementsLoaded(int statusCode, List<GameServices.Achievements.Achievement> data) { }
		public virtual void GameServices_onQuestCompleted(GameServices.Quests.Quest quest) { }
		public virtual void GameServices_onQuestEventResult(int statusCode, List<GameServices.Events.Event> data) { }
		public virtual void GameServices_onQuestsLoaded(int statusCode, List<GameServices.Quests.Quest> data) { }
		public virtual void GameServices_onQuestsClicked(GameServices.Quests.Quest quest) { }

		public virtual void Inapp_onProductDetails(List<Inapp.ProductDetails> data) { }
		public virtual void Inapp_onPurchaseDetails(List<Inapp.PurchaseDetails> data) { }
		public virtual void Inapp_onPurchase(Inapp.PurchaseDetails data) { }
	}
}
