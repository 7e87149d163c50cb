// Stand-in for the console SDK's network module (nn.nifm): an offline machine whose network requests fail at once.
namespace nn.nifm
{
    public static class Nifm
    {
        public static bool IsNetworkAvailable() => false;
        public static void SubmitNetworkRequest() { }
        public static bool IsNetworkRequestOnHold() => false;
        public static void CancelNetworkRequest() { }
    }
}
