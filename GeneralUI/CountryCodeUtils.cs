/*
 * Turns a price query result into country entries for display. myloadCountryCode copies each
 * country, swaps in a localized display name from resources when one exists, builds a flag image
 * URI from the code, and sorts the user's own region first, then by prefix and name.
 * myloadCountryCodeWithPrice instead emits one entry per price record whose country code is known,
 * taking credits from the price record and input hints from the first country with that code, and
 * orders the result by name then prefix.
 */
using FaxWorkerService;
using GalaSoft.MvvmLight.Command;
using GeneralUI.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace GeneralUI
{
    class CountryCodeUtils
    {

        /// <summary>
        /// Builds new objects, so the Countries list of the result is only read.
        /// </summary>
        public static List<CountryCodeData> myloadCountryCode(PriceQueryResult priceQueryResult)
        {
            List<CountryCodeData> countrys = priceQueryResult.Countries;

            List<CountryCodeData> countryCodes = new List<CountryCodeData>();
            Dictionary<String, String> countryNameMaps = new Dictionary<string, string>();

            // The region code is lowercased, so "US" becomes "us", and only entries whose
            // CountryCode equals this exactly are moved to the front.
            var currentCountryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower();
            var numberOfTranslation = 0;
            var currentLanguage = System.Globalization.CultureInfo.CurrentCulture;
            foreach (CountryCodeData country in countrys)
            {
                CountryCodeData countryCodeRecord = new CountryCodeData();
                // The raw name stays as the display name when the resource lookup returns null or
                // throws.
                countryCodeRecord.DisplayName = country.Name;

                try
                {
                    // The key is "country_name_" plus the code as given, so its case must match
                    // the resource key.
                    var countryNameFromFax852 = GeneralUI.Properties.strings.ResourceCountry.ResourceManager.GetString("country_name_" + country.CountryCode);
                    if (countryNameFromFax852 != null)
                    {
                        countryCodeRecord.DisplayName = countryNameFromFax852;
                        numberOfTranslation++;
                    }
                }
                catch (Exception)
                {
                }


                countryCodeRecord.Prefix = country.Prefix;
                countryCodeRecord.Name = country.Name;
                countryCodeRecord.CountryCode = country.CountryCode;
                countryCodeRecord.Credit = country.Credit;
                countryCodeRecord.TrunkPrefix = country.TrunkPrefix;
                countryCodeRecord.SampleInput = country.SampleInput;
                countryCodeRecord.ExpectedInput = country.ExpectedInput;
                // Pack URI to a flag image among the application's resources, named with the
                // lowercased code.
                countryCodeRecord.Icon = $"pack://application:,,,/Images/Flags/country_code_icon_" + countryCodeRecord.CountryCode.ToLower() + ".png";


                countryCodes.Add(countryCodeRecord);
            }
            Console.WriteLine(numberOfTranslation);

            countryCodes.Sort(delegate (CountryCodeData a, CountryCodeData b)
            {

                // Equal codes skip the region check, so two entries with the same code fall
                // through to the prefix and name comparison instead of both claiming first place.
                if (a.CountryCode != b.CountryCode) //bypass sorting if 2 countries are same
                {
                    if (a.CountryCode == currentCountryCode)
                    {
                        return -1;
                    }

                    if (b.CountryCode == currentCountryCode)
                    {
                        return 1;
                    }
                }

                // Prefixes compare as strings, so "1" sorts before "20" and "20" before "3".
                int prefixCompare = a.Prefix.CompareTo(b.Prefix);
                if (prefixCompare != 0)
                {
                    return prefixCompare;
                }

                return a.Name.CompareTo(b.Name);
            });

            return countryCodes;
        }

        public static List<CountryCodeData> myloadCountryCodeWithPrice(PriceQueryResult priceQueryResult)
        {
            List<CountryCodeData> countrys = priceQueryResult.Countries;

            List<CountryCodeData> countryCodes = new List<CountryCodeData>();
            Dictionary<String, String> countryNameMaps = new Dictionary<string, string>();


            foreach (CountryCodeData c in countrys)
            {
                // Keeps the first name seen for each code; later duplicates are ignored.
                if (!countryNameMaps.ContainsKey(c.CountryCode))
                {
                    countryNameMaps.Add(c.CountryCode, c.Name);
                }
            }

            foreach (KeyValuePair<string, PriceRecord> price in priceQueryResult.Prices)
            {
                // Price records whose code matches no country are skipped.
                if (countryNameMaps.ContainsKey(price.Value.CountryCode))
                {
                    String name = countryNameMaps[price.Value.CountryCode];

                 

                    // A country whose name equals its code counts as unnamed and takes the price
                    // record's name instead.
                    if (name.Equals(price.Value.CountryCode))
                    {
                        name = price.Value.Name;
                    }


                    String prefix = price.Value.Prefix;
                    // A non-empty TName names a sub-rate and is appended in brackets.
                    if (price.Value.TName != ""){
                        name = name + " (" + price.Value.TName + ")";
                    }


                    // A match is always found here, because the code was checked against the map
                    // built from this same list.
                    CountryCodeData countryCodeData = countrys.First(v => v.CountryCode == price.Value.CountryCode);

                    CountryCodeData countryCodeRecord = new CountryCodeData();
                    countryCodeRecord.Prefix = prefix;
                    countryCodeRecord.Name = name;
                    countryCodeRecord.CountryCode = price.Value.CountryCode;
                    countryCodeRecord.Credit = price.Value.Credits;
                    countryCodeRecord.TrunkPrefix = countryCodeData.TrunkPrefix;
                    countryCodeRecord.SampleInput = countryCodeData.SampleInput;
                    countryCodeRecord.ExpectedInput = countryCodeData.ExpectedInput;

                    countryCodeRecord.Icon = $"pack://application:,,,/Images/Flags/country_code_icon_" + countryCodeRecord.CountryCode.ToLower() + ".png";
                    countryCodes.Add(countryCodeRecord);
                }
            }


            // Entries that share a name, such as several price records for one country without a
            // TName, end up ordered by prefix.
            return countryCodes.OrderBy(v => v.Name).ThenBy(v => v.Prefix).ToList();
        }
    }
}
