// Stand-in for the country lookup service: the country of the machine's culture (LANG), or
// "error" when the culture names no country.
using System.Globalization;

public class GeoCountry
{
    private static GeoCountry _instance;
    public static GeoCountry Instance { get { return _instance ?? (_instance = new GeoCountry()); } }

    public string CountryCode = "error";

    public void StartRequest()
    {
        try { CountryCode = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
        catch (System.ArgumentException) { CountryCode = "error"; }
    }
}
