// Stands in for UnityEngine.ScriptableObject.
using System;
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t) { var s = (ScriptableObject)Cloner.New(t); Cloner.FillSerialized(s); return s; }
    }
}
