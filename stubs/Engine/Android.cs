// Stands in for Unity's Android bridge (AndroidJavaObject/Class): answers the Java calls the game makes from the host settings.
using System;
using System.Globalization;
using System.Linq;
using EngineHost;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        /// <summary>
        /// The arguments are dropped and no Java object is created, unlike Unity, which builds a
        /// Java instance through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { Answer(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return As<ReturnType>(Answer(methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return As<ReturnType>(Answer(methodName, args)); }
        public FieldType GetStatic<FieldType>(string fieldName) { return As<FieldType>(Answer(fieldName, new object[0])); }
        /// <summary>
        /// Empty here; Unity releases the Java reference.
        /// </summary>
        public void Dispose() { }
        public override string ToString() { return className; }
        static T As<T>(object v) { return v is T t ? t : default(T); }

        object Answer(string method, object[] args)
        {
            var shown = string.Join(" ", args.Where(a => !(a is AndroidJavaObject)).Select(a => a is byte[] ? "<image>" : Convert.ToString(a, CultureInfo.InvariantCulture)));
            switch (method)
            {
                case "currentActivity": return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
                case "getInstance": return new AndroidJavaObject(className);
                case "getContentResolver": return new AndroidJavaObject("android.content.ContentResolver");
                case "geturl": return Host.LaunchUrl ?? "";
                case "removeurl": Host.LaunchUrl = ""; return "";
                case "shareOnWatsApp": Host.Log.Add("share: " + shown); return "";
                case "isPermissionGranted": return true;
                case "askForPermission": Host.Log.Add("permission asked: " + shown); return null;
                case "showActionBarNotification": Host.Log.Add("notification: " + shown); return null;
                case "getDeviceId": return Host.DeviceId;
                case "getAppVersionName": return Application.version;
                case "getString" when className == "android.provider.Settings$Secure": return Host.DeviceId;
                case "formatNumber": case "formatNumberWithoutCurrency": return Convert.ToInt64(args[0]).ToString("#,0", CultureInfo.InvariantCulture);
                case "formatNumberWithoutCurrencyInFloat": return Convert.ToDouble(args[0]).ToString("#,0.##", CultureInfo.InvariantCulture);
                case "setLocale": return null;
            }
            // Any name not listed above is only logged and gives null, where Unity would call the
            // Java method.
            Host.Log.Add((className.EndsWith("LocalNotificationNotifier") ? "notification: " : "android: " + className + ".") + method + (shown.Length > 0 ? " " + shown : ""));
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}
