// Stand-in for Firebase Analytics (a plain stand-in, not the Firebase SDK): each logged event is
// printed on one line instead of being sent.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("[Firebase] event " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Debug.Log("[Firebase] event " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
