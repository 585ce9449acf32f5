/*
 * Names the screen edges a banner ad can be placed on.
 */
namespace GoogleMobileAds.Api
{
    // Represents the positions where a banner ad can be placed on the screen.
    //
    // Banner ads can be positioned along the top or bottom edges of the screen.
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
