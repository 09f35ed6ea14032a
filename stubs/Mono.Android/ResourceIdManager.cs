// Stand-in for Mono.Android's Android.Runtime (the Android workload is not served here): resource ids need no update off a device.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
