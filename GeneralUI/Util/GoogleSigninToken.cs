namespace GeneralUI.Util
{
    /// <summary>
    /// The token endpoint's reply to the code exchange.
    /// </summary>
    public class GoogleSigninToken
    {
        public string access_token { get; set; }
        public string id_token { get; set; }
    }
}
