// Stand-in for Firebase Analytics (Firebase.Analytics). Not Firebase: no event leaves this machine;
// LogEvent prints "event NAME".
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Output.Line("event " + name);
        }
    }
}
