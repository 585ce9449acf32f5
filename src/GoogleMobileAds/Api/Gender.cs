/*
 * Lists the gender values an ad targeting request can carry.
 */
namespace GoogleMobileAds.Api
{
    // Gender types to apply with targeting request.  The enum integer values must be kept
    //  in sync with GADGender in native code.
    public enum Gender
    {
        Unknown,
        Male,
        Female
    };
}
