/*
 * Gets the current time from the game server, then keeps it running on the engine's real-time
 * clock. Until the first reply arrives, it uses the device's UTC clock instead. Init starts one
 * asking coroutine, which asks again every five seconds until OnTimeAnswer accepts a reply.
 * OnTimeAvailale is raised only for the first accepted reply, and coming back into focus asks the
 * server again.
 */
using System;
using System.Collections;
using AFramework;
using Stickman.Config;
using UnityEngine;

namespace Stickman.Manager
{
    /// <summary>
    /// Current time from the game server, so timers can't be sped up by changing the device clock.
    /// After an answer, CurrentDateTime is the server time plus the real time run since.
    /// </summary>
    public class TimeServer : SingletonMono<TimeServer>
    {
        private const float RETRY_SECONDS = 5f;

        public static event Action OnTimeAvailale;

        [Serializable]
        private class TimeAnswer
        {
            public long time;
        }

        private DateTime mServerTime;
        private float mAnswerRealTime;
        private bool mIsServerTime;
        /// <summary>
        /// Stays set while CRAskTime runs, so a second Init call, such as one from a refocus, does
        /// not start a second asking loop.
        /// </summary>
        private bool mAsking;

        public bool IsServerTime
        {
            get { return mIsServerTime; }
        }

        public DateTime CurrentDateTime
        {
            // Example: a reply read at a realtimeSinceStartup of 20 s and a property read at 50 s
            // give the server's time plus 30 s, whatever the device clock says.
            get { return mIsServerTime ? mServerTime.AddSeconds(Time.realtimeSinceStartup - mAnswerRealTime) : DateTime.UtcNow; }
        }

        public void Init()
        {
            if (!mAsking)
            {
                StartCoroutine(CRAskTime());
            }
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            // Back in the game: the device may have slept, so the server is asked again.
            if (focusStatus && mIsServerTime)
            {
                Init();
            }
        }

        private IEnumerator CRAskTime()
        {
            mAsking = true;
            bool answered = false;
            while (!answered)
            {
                WebRequest webRequest = new WebRequest();
                webRequest.SetUrl(GameDefaultConfig.SERVER_HOST + "time");
                // answered turns true only when OnTimeAnswer accepts the reply, so a failed, empty
                // or bad reply leads to another try after RETRY_SECONDS.
                webRequest.SetCallback((string result) => { answered = OnTimeAnswer(result); });
                yield return StartCoroutine(webRequest.StartRequest());
                if (!answered)
                {
                    yield return new WaitForSecondsRealtime(RETRY_SECONDS);
                }
            }
            mAsking = false;
        }

        private bool OnTimeAnswer(string result)
        {
            TimeAnswer answer = null;
            // Malformed JSON is swallowed and handled like a missing reply.
            try
            {
                answer = JsonUtility.FromJson<TimeAnswer>(result);
            }
            catch (Exception)
            {
            }
            // JsonUtility leaves a missing time field at 0, so a reply without it is rejected
            // here, as is a negative time.
            if (answer == null || answer.time <= 0)
            {
                Debug.LogWarning("TimeServer: no server time, asking again in " + RETRY_SECONDS + "s");
                return false;
            }

            mServerTime = DateTimeOffset.FromUnixTimeSeconds(answer.time).UtcDateTime;
            mAnswerRealTime = Time.realtimeSinceStartup;
            // Read before the flag is set, so the event fires only for the first accepted reply
            // and not for the replies to later refocus requests.
            bool first = !mIsServerTime;
            mIsServerTime = true;
            Debug.Log("TimeServer: server time " + mServerTime.ToString("u"));
            if (first && OnTimeAvailale != null)
            {
                OnTimeAvailale();
            }
            return true;
        }
    }
}
