// Stand-in for UnityEngine's Android bridge (not Unity, no Android app): the current activity
// prints each UnityToPlayer call and keeps it for the host and tests to read; it never answers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<(string data, string json)> calls = new List<(string, string)>();

        public void Call(string methodName, params object[] args)
        {
            if (methodName != "UnityToPlayer") throw new InvalidOperationException("No Java method " + methodName);
            string data = (string)args[0], json = (string)args[1];
            calls.Add((data, json));
            Console.WriteLine("UnityToPlayer " + data + " " + (json.Length > 160 ? json.Substring(0, 160) + "... (" + json.Length + " chars)" : json));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly AndroidJavaObject activity = new AndroidJavaObject();
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            if (className != "com.unity3d.player.UnityPlayer" || fieldName != "currentActivity") throw new InvalidOperationException("No Java field " + fieldName);
            return (T)activity;
        }
    }
}
