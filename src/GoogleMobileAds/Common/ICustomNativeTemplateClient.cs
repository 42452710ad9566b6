using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client interface for CustomNativeTemplateAd.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Get the custom native template identifier.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Get image's byte array.
        /// </summary>
        /// <param name="key"> Key of image.</param>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Get all available assets.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Get string value of key.
        /// </summary>
        /// <param name="key"> Key.</param>
        string GetText(string key);

        /// <summary>
        /// Performs a click of the specified asset.
        /// </summary>
        /// <param name="assetName">The name of the asset to click.</param>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression of the ad.
        /// </summary>
        void RecordImpression();
    }
}
