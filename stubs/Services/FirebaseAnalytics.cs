// Stand-in for the Firebase Analytics SDK: each event is written with its parameters to the log.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() { return Name + "=" + Value; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Only writes the event to the Unity log; the Firebase SDK instead records it for upload.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Analytics: " + name + (parameters.Length == 0 ? "" : " " + string.Join(" ", parameters.Select(p => p.ToString()))));
        }

        public static void LogEvent(string name, string parameterName, string parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }

        public static void LogEvent(string name, string parameterName, long parameterValue) { LogEvent(name, new Parameter(parameterName, parameterValue)); }
    }
}
