namespace GeneralUI.Util
{
    /// <summary>
    /// The OAuth client and endpoints of the sign-in, read from the application settings
    /// (SigninClientID, SigninClientSecret, SigninAuthorizationEndpoint, SigninTokenEndpoint,
    /// SigninUserInfoEndpoint in the app's .config file). They are empty until configured there.
    /// </summary>
    public class GoogleSigninConfigation
    {
        static GoogleSigninConfigation _instance;

        public static GoogleSigninConfigation Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GoogleSigninConfigation();
                }
                return _instance;
            }
        }

        public string ClientID { get { return Properties.Settings.Default.SigninClientID; } }
        public string ClientSecret { get { return Properties.Settings.Default.SigninClientSecret; } }
        public string AuthorizationEndpoint { get { return Properties.Settings.Default.SigninAuthorizationEndpoint; } }
        public string TokenEndpoint { get { return Properties.Settings.Default.SigninTokenEndpoint; } }
        public string UserInfoEndpoint { get { return Properties.Settings.Default.SigninUserInfoEndpoint; } }
    }
}
