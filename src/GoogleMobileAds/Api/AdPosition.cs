namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enumeration of positions.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Where an ad is anchored on screen; corner values combine a vertical and a horizontal
        /// edge.
        /// </summary>
        Top,

        Bottom,

        TopLeft,

        TopRight,

        BottomLeft,

        BottomRight,

        Center
    }
}
