using System.Collections.Generic;
using System.Linq;

namespace FaxWorkerService
{
    /// <summary>
    /// Price data of the web service. Rules are keyed by dialling prefix ("+852"), Prices by
    /// price code (RuleRecord.PriceCode). The prefix list is built from Prices on request, so only
    /// the data members travel through JSON.
    /// </summary>
    public class PriceQueryResult
    {
        public bool NoChange { get; set; }
        public string Version { get; set; }
        public Dictionary<string, RuleRecord> Rules { get; set; }
        public Dictionary<string, PriceRecord> Prices { get; set; }
        public List<QueryPriceDataProduct> Products { get; set; }
        public List<CountryCodeData> Countries { get; set; }

        /// <summary>
        /// One entry per price, longest prefix first, so the first StartsWith hit is the most
        /// specific rate.
        /// </summary>
        public List<PrefixCreditEntry> getPrefixCreditEntryListOrderByPrefixDescending()
        {
            return Prices.Values
                .Select(v => new PrefixCreditEntry(v.Prefix, new CreditEntry(v.CountryCode, v.Credits)))
                .OrderByDescending(v => v.prefix.Length)
                .ThenByDescending(v => v.prefix, System.StringComparer.Ordinal)
                .ToList();
        }
    }

    /// <summary>
    /// Regex is matched against the number after the rule's prefix; ExcludeRegex removes matches.
    /// </summary>
    public class RuleRecord
    {
        public string Regex { get; set; }
        public string ExcludeRegex { get; set; }
        public string PriceCode { get; set; }
    }

    /// <summary>
    /// Credits per page for numbers starting with Prefix. TName names a sub-rate and is empty for
    /// the country's own rate.
    /// </summary>
    public class PriceRecord
    {
        public string CountryCode { get; set; }
        public string Name { get; set; }
        public string TName { get; set; }
        public string Prefix { get; set; }
        public decimal Credits { get; set; }
    }

    public class QueryPriceDataProduct
    {
    }

    /// <summary>
    /// Prefix is the country calling code with "+"; TrunkPrefix is the national prefix dropped
    /// in international form. DisplayName, Icon and Selected are set by the UI.
    /// </summary>
    public class CountryCodeData
    {
        public string CountryCode { get; set; }
        public string Name { get; set; }
        public string Prefix { get; set; }
        public string TrunkPrefix { get; set; }
        public decimal Credit { get; set; }
        public string SampleInput { get; set; }
        public string ExpectedInput { get; set; }
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public bool Selected { get; set; }
    }

    public class PrefixCreditEntry
    {
        public string prefix;
        public CreditEntry creditEntry;

        public PrefixCreditEntry(string prefix, CreditEntry creditEntry)
        {
            this.prefix = prefix;
            this.creditEntry = creditEntry;
        }
    }

    public class CreditEntry
    {
        private string countryCode;
        private decimal credits;

        public CreditEntry(string countryCode, decimal credits)
        {
            this.countryCode = countryCode;
            this.credits = credits;
        }

        public string getCountryCode()
        {
            return countryCode;
        }

        public decimal getCredits()
        {
            return credits;
        }
    }

    /// <summary>
    /// Outcome of splitting a number: faxNumber is the national number without country and trunk
    /// prefix when a country was found.
    /// </summary>
    public class ParseCountryAndFaxNumberResult
    {
        private bool faxNumberValid;
        private CreditEntry creditEntry;
        private CountryCodeData countryCode;
        private string faxNumber;
        private string trunkPrefix;

        public ParseCountryAndFaxNumberResult(bool faxNumberValid, CreditEntry creditEntry, CountryCodeData countryCode, string faxNumber, string trunkPrefix = "")
        {
            this.faxNumberValid = faxNumberValid;
            this.creditEntry = creditEntry;
            this.countryCode = countryCode;
            this.faxNumber = faxNumber;
            this.trunkPrefix = trunkPrefix;
        }

        public bool isFaxNumberValid()
        {
            return faxNumberValid;
        }

        public bool isContainsCountryCode()
        {
            return countryCode != null;
        }

        public CountryCodeData getCountryCode()
        {
            return countryCode;
        }

        public string getFaxNumber()
        {
            return faxNumber;
        }

        /// <summary>
        /// The country prefix followed by the national number, e.g. "+44" + "2071234567"; without a
        /// country the number is returned as it is.
        /// </summary>
        public string getInternationalFaxNumber()
        {
            if (countryCode == null)
            {
                return faxNumber;
            }
            return countryCode.Prefix + faxNumber;
        }
    }
}
