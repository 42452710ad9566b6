namespace GoogleMobileAds.Api
{
    /// <summary>
    /// ad position.
    /// </summary>
    public enum AdPosition
    {
        // Top of the screen.
        Top = 0,

        // Bottom of the screen.
        Bottom,

        // Top left corner of the screen.
        TopLeft,

        // Top right corner of the screen.
        TopRight,

        // Bottom left corner of the screen.
        BottomLeft,

        // Bottom right corner of the screen.
        BottomRight,

        // Center of the screen.
        Center
    }
}
