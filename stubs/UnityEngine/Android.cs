// Stand-in for Unity's Android Java bridge: answers the package-info calls (versionName/versionCode from UNITY_APP_VERSION/UNITY_APP_VERSION_CODE); everything else returns defaults.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        static T As<T>(object value) { return value is T t ? t : default(T); }

        /// <summary>
        /// Answers go by member name alone, whatever the class, object or arguments, and an unknown
        /// name gives the default of T. Unity's bridge calls into Java and throws for a missing
        /// method or field.
        /// </summary>
        object Answer(string member)
        {
            switch (member)
            {
                case "currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
                case "getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo");
                case "getPackageName": return Application.identifier;
                case "GET_ACTIVITIES": return 1;
                case "versionName": return Application.version;
                case "versionCode":
                    var v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION_CODE");
                    return int.TryParse(v, out var code) ? code : 1;
                default: return null;
            }
        }

        public T Call<T>(string methodName, params object[] args) { return As<T>(Answer(methodName)); }
        public void CallStatic(string methodName, params object[] args) { }
        public T Get<T>(string fieldName) { return As<T>(Answer(fieldName)); }
        public T GetStatic<T>(string fieldName) { return As<T>(Answer(fieldName)); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
