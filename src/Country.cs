using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// A country the player can choose, with its ISO 3166 codes; the server keeps the three-letter code.
/// </summary>
public class Country
{
    public string Alpha2 { get; set; }
    public string Alpha3 { get; set; }
    public string Name { get; set; }

    public override string ToString()
    {
        return Name;
    }
}

public static class Countries
{
    /// <summary>
    /// The countries that the system's region data knows, one each, sorted by name if asked.
    /// </summary>
    public static List<Country> GetCountries(bool sortByName)
    {
        var countries = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(culture => new RegionInfo(culture.Name))
            .Where(region => region.TwoLetterISORegionName.Length == 2 && region.ThreeLetterISORegionName.Length == 3)
            .GroupBy(region => region.TwoLetterISORegionName)
            .Select(group => new Country { Alpha2 = group.Key, Alpha3 = group.First().ThreeLetterISORegionName, Name = group.First().EnglishName })
            .ToList();
        return sortByName ? countries.OrderBy(country => country.Name).ToList() : countries;
    }
}
