/// <summary>
/// The build's SKU: the ad-supported store build.
/// </summary>
public static class SKUHelper
{
    public static bool HasAds()
    {
        return true;
    }

    public static bool IsUnderground()
    {
        return false;
    }
}
