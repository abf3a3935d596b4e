using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// Interface that loads localized assets.
    /// </summary>
    internal interface ILocalizedAssetLoader
    {
        /// <summary>
        /// Loads localized asset.
        /// </summary>
        /// <param name="assetKey">Key of the localized asset to load.</param>
        /// <param name="languageCode">Language of the asset.</param>
        /// <returns>The loaded asset.</returns>
        T LoadAsset<T>(string assetKey, string languageCode) where T : Object;
    }
}
