// Stand-in for the AndroidPlugin native plugin (not here): GameServices, the Google Play Games sign-in. No
// service is reached: signIn reports to the EventHandler the answer a test chose (signInResult, Succeeded by
// default) and the stand-in records whether the player is signed in. Achievements, Leaderboards, Quests, Events
// and AppState (GameServices.*.cs) are nested classes: the game calls them as
// AndroidPlugin.GameServices.Achievements.unlock(…) and names their data types through `using static`.
namespace AndroidPlugin
{
	public static partial class GameServices
	{
		/// <summary>What signIn answers (the stand-in's test switch).</summary>
		public enum SignInResult { Succeeded, Failed, Canceled }

		/// <summary>What the next signIn answers. Succeeded by default.</summary>
		public static SignInResult signInResult = SignInResult.Succeeded;

		static bool signedIn;

		public static bool isSignedIn()
		{
			return signedIn;
		}

		public static void signIn()
		{
			Core.print("GameServices.signIn(): " + signInResult);
			switch (signInResult)
			{
				case SignInResult.Succeeded:
					signedIn = true;
					Core.send(h => h.GameServices_onSignInSucceeded());
					break;
				case SignInResult.Failed:
					signedIn = false;
					Core.send(h => h.GameServices_onSignInFailed());
					break;
				default:
					signedIn = false;
					Core.send(h => h.GameServices_onSignInCanceled());
					break;
			}
		}

		public static void signOut()
		{
			signedIn = false;
			Core.print("GameServices.signOut()");
		}

		/// <summary>True when signed in; otherwise prints that the call is dropped, as the service refuses it.</summary>
		static bool connected(string call)
		{
			if (signedIn)
				return true;
			Core.print("GameServices." + call + ": not signed in, dropped");
			return false;
		}

		internal static void reset()
		{
			signInResult = SignInResult.Succeeded;
			signedIn = false;
			Achievements.reset();
			Leaderboards.reset();
			Quests.reset();
			Events.reset();
			AppState.reset();
		}
	}
}
