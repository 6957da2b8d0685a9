/*
 * Wraps the Prime31 FlurryAnalytics calls for one app key. The TrackEvents and TrackErrors flags,
 * fixed at construction, decide whether LogEvent and LogError reach the library. Library logging
 * is turned off in the constructor.
 */
using System.Collections.Generic;
using Prime31;

namespace Life.Unity.Model
{
    public sealed class UnityTrackingFlurry
    {
        public readonly bool TrackEvents;
        public readonly bool TrackErrors;
        private readonly string currentAppKey;

        private bool started;
        
        #region Init

        public UnityTrackingFlurry(string appKey, bool trackEvents = true, bool trackErrors = true)
        {
            currentAppKey = appKey;
            TrackEvents = trackEvents;
            TrackErrors = trackErrors;
            FlurryAnalytics.setLogEnabled(false);
        }

        #endregion
        
        #region Start session

        public void StartSession(long expirationTime = 0)
        {
            // Only a positive expirationTime changes the session continuation time; 0 or a
            // negative value leaves the library setting as it is.
            if (0 < expirationTime)
            {
                FlurryAnalytics.setContinueSessionMillis(expirationTime);
            }
            
            FlurryAnalytics.startSession(currentAppKey, false);
            started = true;
        }

        public void EndSession()
        {
            FlurryAnalytics.onEndSession();
        }
        
        #endregion

        #region Record log

        public void LogEvent(string eventName, Dictionary<string, string> nameValuePairsNullable = null)
        {
            if (!TrackEvents) return;
            
            // A null dictionary selects the parameterless overload, so events without parameters
            // never pass a null map.
            if (nameValuePairsNullable == null) FlurryAnalytics.logEvent(eventName);
            else FlurryAnalytics.logEvent(eventName, nameValuePairsNullable);
        }
        
        public void LogError(string errorId, string message, string errorClass)
        {
            if (!TrackErrors) return;
            FlurryAnalytics.onError(errorId, message, errorClass);
        }
        
        #endregion
    }
}
