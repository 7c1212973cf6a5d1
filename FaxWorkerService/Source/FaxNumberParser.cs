/*
 * Splits a fax number into its country, the matching credit entry, the remaining digits and any
 * trunk prefix, using a cached list of prefix credit entries taken from a PriceQueryResult. The
 * constructor and the PriceQueryResult setter both rebuild that list, so lookups use the entries
 * of the current result. SeparateCountryAndFaxNumber handles a number given with a known country,
 * SeparateFullFaxNumberCountryAndFaxNumber handles a number starting with "+", and
 * IsFaxNumberValid returns the validity flag of the former.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FaxWorkerService.Source
{
    public class FaxNumberParser
    {

        private PriceQueryResult? priceQueryResult;
        private List<PrefixCreditEntry>? prefixCreditEntryListOrderByPrefixDescending;
        public List<PrefixCreditEntry>? PrefixCreditEntryListOrderByPrefixDescending { get { return prefixCreditEntryListOrderByPrefixDescending; } }
        public PriceQueryResult? PriceQueryResult
        {
            get
            {
                return priceQueryResult;
            }
            set
            {
                // The list is rebuilt before the result is stored; assigning null clears it, and
                // the separate methods then throw when they dereference it.
                prefixCreditEntryListOrderByPrefixDescending = value?.getPrefixCreditEntryListOrderByPrefixDescending();
                priceQueryResult = value;
            }
        }


        public FaxNumberParser(PriceQueryResult? priceQueryResult)
        {
            // The argument is dereferenced directly, so passing null throws a
            // NullReferenceException despite the nullable parameter.
            this.prefixCreditEntryListOrderByPrefixDescending = priceQueryResult!.getPrefixCreditEntryListOrderByPrefixDescending();
            this.priceQueryResult = priceQueryResult;
        }





        public bool IsFaxNumberValid(CountryCodeData? countryCode, string? pureFaxNumber)
        {
            return this.SeparateCountryAndFaxNumber(countryCode, pureFaxNumber).isFaxNumberValid();
        }


        /// <summary>
        /// Separate the country and fax number from the pure fax number
        /// Pure fax number is the fax number without prefix and trunk prefix
        /// For france for example with pureFaxNumber 0139124344 returns :
        /// new ParseCountryAndFaxNumberResult(true, ?CreditEntry(Pays réseau France/Numéris), france, 139124344, "")
        /// </summary>
        public ParseCountryAndFaxNumberResult SeparateCountryAndFaxNumber(CountryCodeData? countryCode, string? pureFaxNumber)
        {
            if (countryCode == null || countryCode.CountryCode == null) // international country code is null
            {
                // Without a country code the result is invalid and the number comes back unchanged
                // with an empty trunk prefix.
                return new ParseCountryAndFaxNumberResult(false, null, null, pureFaxNumber!, "");
            }
            // Only entries for this country are kept, and they stay in the cached list's order, so
            // the first match below decides the credit entry.
            List<PrefixCreditEntry>? InterestingPrefixCreditEntryList = this.prefixCreditEntryListOrderByPrefixDescending!.Where(v => v.creditEntry.getCountryCode() == countryCode.CountryCode).ToList();
            string trunkPrefix = "";
            string pureFaxNumberWithoutTrunkPrefix = pureFaxNumber!;
            // The trunk prefix is removed only when it is non-empty and actually starts the
            // number, e.g. trunk "0" turns "0139124344" into "139124344".
            if (countryCode.TrunkPrefix != null && countryCode.TrunkPrefix != "" && pureFaxNumberWithoutTrunkPrefix.StartsWith(countryCode.TrunkPrefix))
            {
                trunkPrefix = countryCode.TrunkPrefix;
                pureFaxNumberWithoutTrunkPrefix = pureFaxNumberWithoutTrunkPrefix.Substring(countryCode.TrunkPrefix.Length);
            }
            // The country prefix is put back in front so the digits can be compared with entry
            // prefixes, e.g. "+33" gives "+33139124344".
            string prefixPlusPureFaxNumberWithoutTrunk = countryCode.Prefix! + pureFaxNumberWithoutTrunkPrefix;
            foreach (PrefixCreditEntry item in InterestingPrefixCreditEntryList)
            {
                if (prefixPlusPureFaxNumberWithoutTrunk.StartsWith(item.prefix))
                {
                    return new ParseCountryAndFaxNumberResult(true, item.creditEntry, countryCode, pureFaxNumberWithoutTrunkPrefix, trunkPrefix);
                }
            }
            // No entry matched: the result is still valid but has no credit entry, and the
            // original number, trunk prefix included, is returned.
            return new ParseCountryAndFaxNumberResult(true, null, countryCode, pureFaxNumber!, trunkPrefix);
        }
        /// <summary>
        /// Return Internation Country
        /// </summary>
        public ParseCountryAndFaxNumberResult SeparateFullFaxNumberCountryAndFaxNumber(string fullFaxNumber)
        {
            if (!fullFaxNumber.StartsWith("+"))
            {
                return new ParseCountryAndFaxNumberResult(false, null, null, fullFaxNumber);
            }
            PrefixCreditEntry? prefixCreditEntryFound = null;
            // The first entry in list order whose prefix starts the number wins, so list order
            // decides between overlapping prefixes.
            foreach (PrefixCreditEntry item in this.prefixCreditEntryListOrderByPrefixDescending!)
            {
                if (fullFaxNumber.StartsWith(item.prefix))
                {
                    prefixCreditEntryFound = item;
                    break;
                }
            }
            if (prefixCreditEntryFound == null)
            {
                return new ParseCountryAndFaxNumberResult(false, null, null, fullFaxNumber);
            }

            PrefixCreditEntry prefixCreditEntry = prefixCreditEntryFound!;
            // The country is found through the matched entry's country code; if no country carries
            // that code the result below is invalid but keeps the credit entry.
            CountryCodeData? internationalCountryData = this.priceQueryResult!.Countries!.FirstOrDefault(v => v.CountryCode == prefixCreditEntry.creditEntry.getCountryCode());

            if (internationalCountryData == null)
            {
                return new ParseCountryAndFaxNumberResult(false, prefixCreditEntry.creditEntry, null, fullFaxNumber, "");
            }
            // The country's own Prefix length is cut, not the matched entry prefix, so an entry
            // "+331" on "+33139124344" still leaves "139124344".
            var faxNumberWithoutPrefix = fullFaxNumber.Substring(internationalCountryData!.Prefix!.Length);

            var trunkPrefix = "";
            if (!string.IsNullOrEmpty(internationalCountryData.TrunkPrefix) && faxNumberWithoutPrefix.StartsWith(internationalCountryData!.TrunkPrefix!))
            {
                trunkPrefix = internationalCountryData!.TrunkPrefix!;
                faxNumberWithoutPrefix = faxNumberWithoutPrefix.Substring(internationalCountryData!.TrunkPrefix!.Length);
            }
            return new ParseCountryAndFaxNumberResult(true, prefixCreditEntry.creditEntry, internationalCountryData, faxNumberWithoutPrefix, trunkPrefix);

        }
    }
}
