// Stands in for UnityEngine.Scripting.GarbageCollector: the mode is kept; .NET collects as usual.
namespace UnityEngine.Scripting
{
    public static class GarbageCollector
    {
        public enum Mode { Disabled, Enabled }
        public static Mode GCMode { get; set; } = Mode.Enabled;
    }
}
