namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ad gender.
    /// </summary>
    public enum Gender
    {
        // Gender not set
        Unknown = 0,

        // Gender is male
        Male,

        // Gender is female
        Female
    }
}
