// Stand-in for the fax web service (see FaxWebServiceApp.cs): the in-memory state, derived only
// from the requests it gets, and the fixed price table and cover pages. Credits are billing: a new
// user has none, and only the test-only grant route adds any.
namespace FaxWebService
{
    internal class StandInUser
    {
        public string UserUID;
        public string Username;
        public string FullName = "";
        public string Email = "";
        public string Phone = "";
        public string PageSize = "a4";
        public decimal Credits = 0m;
        public StandInLogin Login;
        public long SignInOn;
    }

    internal class StandInLogin
    {
        public string AccountType;
        public string DisplayName;
        public string Email;
        public string LoginID;
    }

    internal class StandInJob
    {
        public string JobUID;
        public string JobRefNo;
        public string UserUID;
        public int Pages;
        public long SubmittedOn;
        public List<RecipientRequest> Recipients;
    }

    internal class StandInPrice
    {
        public string Code;
        public string CountryCode;
        public string Name;
        public string TName;
        public string Prefix;
        public decimal Credits;
        public string Regex;
        public string ExcludeRegex;
    }

    internal class FaxWebServiceStore
    {
        public const string PriceVersion = "1";
        public const string CoverPageVersion = "1";

        /// <summary>
        /// Seconds from submission until a job is reported completed.
        /// </summary>
        public int CompleteAfterSeconds;

        public readonly object Lock = new object();
        public readonly Dictionary<string, StandInUser> Users = new Dictionary<string, StandInUser>();
        public readonly Dictionary<string, StandInJob> Jobs = new Dictionary<string, StandInJob>();
        // Sign-in stand-in: authorization codes (with PKCE challenge) and issued access tokens.
        public readonly Dictionary<string, (string Challenge, string RedirectUri)> Codes = new Dictionary<string, (string, string)>();
        /// <summary>
        /// Tokens are added and never removed, so a token stays valid for the life of the process
        /// despite the expires_in it was issued with, unlike an OAuth 2.0 server, which rejects a
        /// token once its lifetime has passed.
        /// </summary>
        public readonly HashSet<string> AccessTokens = new HashSet<string>();
        private int userCount = 0;
        private int jobCount = 0;

        public static readonly List<StandInPrice> Prices = new List<StandInPrice>()
        {
            new StandInPrice() { Code = "HK", CountryCode = "hk", Name = "Hong Kong", TName = "", Prefix = "+852", Credits = 1.0m, Regex = "^[2-9][0-9]{7}$", ExcludeRegex = "^999" },
            new StandInPrice() { Code = "GB", CountryCode = "gb", Name = "United Kingdom", TName = "", Prefix = "+44", Credits = 1.5m, Regex = "^[1-9][0-9]{9}$", ExcludeRegex = "" },
            new StandInPrice() { Code = "GB-M", CountryCode = "gb", Name = "United Kingdom Mobile", TName = "Mobile", Prefix = "+447", Credits = 3.0m, Regex = "^[0-9]{9}$", ExcludeRegex = "" },
            new StandInPrice() { Code = "US", CountryCode = "us", Name = "United States", TName = "", Prefix = "+1", Credits = 1.0m, Regex = "^[2-9][0-9]{9}$", ExcludeRegex = "" },
        };

        public static readonly List<object> Countries = new List<object>()
        {
            new { CountryCode = "hk", Name = "Hong Kong", Prefix = "+852", TrunkPrefix = "", Credit = 1.0m, SampleInput = "21234567", ExpectedInput = "8 digits" },
            new { CountryCode = "gb", Name = "United Kingdom", Prefix = "+44", TrunkPrefix = "0", Credit = 1.5m, SampleInput = "02071234567", ExpectedInput = "10 digits after 0" },
            new { CountryCode = "us", Name = "United States", Prefix = "+1", TrunkPrefix = "1", Credit = 1.0m, SampleInput = "2125551234", ExpectedInput = "10 digits" },
        };

        public static readonly string[][] CoverPages = new string[][]
        {
            new string[] { "standard", "en" },
            new string[] { "standard-zh", "zh-HK" },
        };

        public StandInUser CreateUser()
        {
            lock (Lock)
            {
                userCount++;
                StandInUser user = new StandInUser() { UserUID = Guid.NewGuid().ToString(), Username = "U" + (10000000 + userCount).ToString() };
                Users[user.UserUID] = user;
                return user;
            }
        }

        public StandInUser FindUser(string userUIDOrName)
        {
            lock (Lock)
            {
                if (userUIDOrName == null)
                {
                    return null;
                }
                if (Users.TryGetValue(userUIDOrName, out StandInUser user))
                {
                    return user;
                }
                return Users.Values.FirstOrDefault(u => u.Username == userUIDOrName);
            }
        }

        public string NextJobRefNo()
        {
            jobCount++;
            return "FX" + (jobCount).ToString("D6");
        }

        /// <summary>
        /// The price whose prefix is the longest one the number starts with, or null.
        /// </summary>
        public static StandInPrice PriceFor(string faxNumber)
        {
            return Prices.Where(p => faxNumber != null && faxNumber.StartsWith(p.Prefix)).OrderByDescending(p => p.Prefix.Length).FirstOrDefault();
        }
    }
}
