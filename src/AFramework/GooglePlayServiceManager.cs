/*
 * Thin wrapper over the PlayGamesPlatform singleton: Init activates it, SignIn hands the caller's
 * callback straight to Authenticate, and the three report methods forward their arguments after
 * checking the sign-in state. A report made while signed out is dropped, not queued, and each
 * report passes a null callback, so its outcome is never seen here.
 */
using System;
using GooglePlayGames;

namespace AFramework
{
    /// <summary>
    /// Google Play Games sign-in, achievements and the leaderboard. Reports are sent only once
    /// signed in.
    /// </summary>
    public class GooglePlayServiceManager : Singleton<GooglePlayServiceManager>
    {
        public void Init()
        {
            PlayGamesPlatform.Activate();
        }

        public void SignIn(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback);
        }

        public void IncrAchievement(string achievementId, int steps)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
                PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, null);
        }

        public void SetAchievement(string achievementId, int value)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
                PlayGamesPlatform.Instance.ReportProgress(achievementId, value, null);
        }

        /// <summary>
        /// The argument order swaps here: score first, then the id.
        /// </summary>
        public void ReportScore(string leaderboardId, long score)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
                PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, null);
        }
    }
}
