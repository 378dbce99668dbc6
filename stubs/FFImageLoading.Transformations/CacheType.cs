// Stand-in for FFImageLoading's CacheType (not served here): the cache a load may use.
namespace FFImageLoading.Cache
{
    /// <summary>
    /// Which cache a load uses.
    /// </summary>
    public enum CacheType
    {
        Disk
    }
}
