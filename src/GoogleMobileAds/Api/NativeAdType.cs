namespace GoogleMobileAds.Api
{
    /// <summary>
    /// This implement native advanced ad format.
    /// </summary>
    public enum NativeAdType
    {
        // Template Id for Custom native advanced ad format.
        CustomTemplate,
    }
}
