namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client interface for MobileAds.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initialize the SDK with this method.
        /// </summary>
        /// <param name="appId">Application identifier.</param>
        void Initialize(string appId);
    }
}
