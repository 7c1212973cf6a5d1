/*
 * Runs the number parser and the dialing-rule check against one fixed price reply. Each test calls
 * LoadPrices first, because it both builds a fresh parser and sets the static
 * FaxService.DialingRules that the static rule calls in RulesAccept are made after; a parsed
 * number's international form is then handed to that rule check.
 */
using FaxWorkerService;
using FaxWorkerService.Source;
using Newtonsoft.Json;
using Xunit;

namespace FaxTests
{
    /// <summary>
    /// The fax-number job: a price table as the web service sends it, read into the envelope,
    /// serialized as FaxService.getPrice stores it and read back as
    /// FaxWorkerServiceClientUtils.getPriceData does, then used by FaxNumberParser and
    /// FaxService.checkFaxNumber.
    /// </summary>
    public class FaxNumberTests
    {
        /// <summary>
        /// The "+44" and "+447" rules overlap, so a UK mobile number fits both. Only GB has a
        /// TrunkPrefix ("0") and only +852 has an ExcludeRegex (^999). No +81 entry exists
        /// anywhere, which the unpriced-number test relies on.
        /// </summary>
        private const string QueryPriceReply = @"{
  ""Success"": true,
  ""Errors"": [],
  ""Data"": {
    ""NoChange"": false,
    ""Version"": ""1"",
    ""Rules"": {
      ""+852"": { ""Regex"": ""^[2-9][0-9]{7}$"", ""ExcludeRegex"": ""^999"", ""PriceCode"": ""HK"" },
      ""+44"":  { ""Regex"": ""^[1-9][0-9]{9}$"", ""ExcludeRegex"": """", ""PriceCode"": ""GB"" },
      ""+447"": { ""Regex"": ""^[0-9]{9}$"", ""ExcludeRegex"": """", ""PriceCode"": ""GB-M"" }
    },
    ""Prices"": {
      ""HK"":   { ""CountryCode"": ""HK"", ""Name"": ""Hong Kong"", ""TName"": """", ""Prefix"": ""+852"", ""Credits"": 1.0 },
      ""GB"":   { ""CountryCode"": ""GB"", ""Name"": ""United Kingdom"", ""TName"": """", ""Prefix"": ""+44"", ""Credits"": 1.5 },
      ""GB-M"": { ""CountryCode"": ""GB"", ""Name"": ""United Kingdom Mobile"", ""TName"": ""Mobile"", ""Prefix"": ""+447"", ""Credits"": 3.0 }
    },
    ""Products"": [],
    ""Countries"": [
      { ""CountryCode"": ""HK"", ""Name"": ""Hong Kong"", ""Prefix"": ""+852"", ""TrunkPrefix"": null, ""Credit"": 1.0, ""SampleInput"": ""21234567"", ""ExpectedInput"": ""8 digits"" },
      { ""CountryCode"": ""GB"", ""Name"": ""United Kingdom"", ""Prefix"": ""+44"", ""TrunkPrefix"": ""0"", ""Credit"": 1.5, ""SampleInput"": ""02071234567"", ""ExpectedInput"": ""10 digits after 0"" }
    ]
  }
}";

        /// <summary>
        /// Re-serializes only the envelope's Data and reads it back as PriceQueryResult, so the
        /// parser gets the JSON shape of the store-and-reload path. The rules go into a new
        /// SortedDictionary on the static DialingRules, replacing what an earlier test left.
        /// </summary>
        private static FaxNumberParser LoadPrices()
        {
            EFWebResponseQueryPrice response = JsonConvert.DeserializeObject<EFWebResponseQueryPrice>(QueryPriceReply);
            string priceDataString = JsonConvert.SerializeObject(response.Data);
            PriceQueryResult priceQueryResult = JsonConvert.DeserializeObject<PriceQueryResult>(priceDataString);
            FaxService.DialingRules = new SortedDictionary<string, RuleRecord>(priceQueryResult.Rules);
            return new FaxNumberParser(priceQueryResult);
        }

        private static bool RulesAccept(string internationalNumber)
        {
            return FaxService.checkFaxNumber(internationalNumber, FaxService.getMatchRule(internationalNumber));
        }

        [Fact]
        public void LocalNumberDropsTrunkPrefixAndPassesRules()
        {
            FaxNumberParser parser = LoadPrices();
            CountryCodeData gb = parser.PriceQueryResult.Countries.First(v => v.CountryCode == "GB");

            // Trace: the GB trunk prefix "0" is dropped, so 02071234567 becomes 2071234567, which
            // is 10 digits with first digit 2 and so fits ^[1-9][0-9]{9}$.
            ParseCountryAndFaxNumberResult result = parser.SeparateCountryAndFaxNumber(gb, "02071234567");

            Assert.True(result.isFaxNumberValid());
            Assert.Equal("2071234567", result.getFaxNumber());
            Assert.Equal("+442071234567", result.getInternationalFaxNumber());
            Assert.True(RulesAccept(result.getInternationalFaxNumber()));
        }

        [Fact]
        public void InternationalNumberFindsCountryAndPassesRules()
        {
            FaxNumberParser parser = LoadPrices();

            ParseCountryAndFaxNumberResult result = parser.SeparateFullFaxNumberCountryAndFaxNumber("+85221234567");

            Assert.True(result.isFaxNumberValid());
            Assert.True(result.isContainsCountryCode());
            Assert.Equal("HK", result.getCountryCode().CountryCode);
            Assert.Equal("21234567", result.getFaxNumber());
            Assert.Equal("+85221234567", result.getInternationalFaxNumber());
            Assert.True(RulesAccept(result.getInternationalFaxNumber()));
        }

        [Fact]
        public void NumberMatchingExcludeRegexIsRejectedByRules()
        {
            LoadPrices();

            // After +852 the local part 99912345 fits the HK Regex (8 digits, first 2-9) but
            // starts with 999, so the ExcludeRegex alone must make the check fail.
            Assert.False(RulesAccept("+85299912345"));
        }

        [Fact]
        public void NumberWithUnpricedCountryCodeIsInvalid()
        {
            FaxNumberParser parser = LoadPrices();

            // +81 is in neither Rules, Prices nor Countries, so no country can be matched.
            ParseCountryAndFaxNumberResult result = parser.SeparateFullFaxNumberCountryAndFaxNumber("+81312345678");

            Assert.False(result.isFaxNumberValid());
            Assert.False(result.isContainsCountryCode());
        }

        [Fact]
        public void EmptyNumberIsInvalid()
        {
            FaxNumberParser parser = LoadPrices();

            ParseCountryAndFaxNumberResult result = parser.SeparateFullFaxNumberCountryAndFaxNumber("");

            Assert.False(result.isFaxNumberValid());
            Assert.False(result.isContainsCountryCode());
        }
    }
}
