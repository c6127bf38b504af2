// Stand-in for the game engine (UnityEngine): the bridge to Java on Android. There is no Java VM
// here: an object or class is a handle to its class name, and every call returns the default value
// (a blank handle where a Java object is asked for). Each method call is printed to the log
// ("[Java] class.method(args)"), so what the game hands to Java can be read there.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; }

        // A Java object asked for comes back as a blank handle, so that calls on it go on returning defaults.
        static T Default<T>(string name)
            => typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);

        void Print(string methodName, object[] args)
            => Debug.Log($"[Java] {className}.{methodName}({string.Join(", ", args ?? new object[0])})");

        public void Call(string methodName, params object[] args) => Print(methodName, args);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { Print(methodName, args); return Default<ReturnType>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Print(methodName, args);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Print(methodName, args); return Default<ReturnType>(methodName); }
        public FieldType Get<FieldType>(string fieldName) => Default<FieldType>(fieldName);
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) => Default<FieldType>(fieldName);
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => 0;
        public static int DetachCurrentThread() => 0;
    }
}
