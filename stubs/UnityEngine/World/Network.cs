// Stands in for Unity's WWW, WWWForm and NetworkReachability, answering as a machine with no network: no request leaves it.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public class WWWForm
    {
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { }
    }

    public class WWW
    {
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) { }
        public bool isDone { get { return true; } }
        public string error { get { return "Cannot resolve destination host"; } }
        public string text { get { return ""; } }
    }
}
