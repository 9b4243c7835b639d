namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enumeration of gender options.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown comes first, so it is this enum's default value.
        /// </summary>
        Unknown,

        Male,

        Female
    }
}
