// Stands in for the Flurry Unity plug-in (namespace Analytics): its MonoSingleton<T> and Flurry, which logs
// each session start, event and error to EngineHost.Host.Log. The plug-in's LogEvent returns
// Analytics.EventRecordStatus, an enum that lives in src/ and so can't be named here; no caller reads it.
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using UnityEngine;

namespace Analytics
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        static long destroyedFrame = -1;

        // The scene's existing one, else a new object named after T kept across scenes. Null once destroyed, for
        // the rest of that frame (a teardown, such as a scene change or Host.Reset); a later frame gets a new one.
        public static T Instance
        {
            get
            {
                if (Time.frameId == destroyedFrame) return null;
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        instance = go.AddComponent<T>();
                        DontDestroyOnLoad(go);
                    }
                }
                return instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) destroyedFrame = Time.frameId;
        }
    }

    public class Flurry : MonoSingleton<Flurry>
    {
        public void StartSession(string iOSApiKey, string androidApiKey) { Host.Log.Add("Flurry session " + androidApiKey); }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Host.Log.Add("Flurry event " + eventName + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
        }

        public void LogError(string errorID, string message, object target) { Host.Log.Add("Flurry error " + errorID + ": " + message); }
    }
}
