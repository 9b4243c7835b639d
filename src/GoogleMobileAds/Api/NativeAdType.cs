namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Describes all supported native ad types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// The only value, and so also this enum's default.
        /// </summary>
        CustomTemplate // Represent a custom native ad template.
    }
}
