/*
 * Drives Google sign-in and registers the result with the fax service. The sign-in button starts
 * an OAuth 2.0 authorization-code flow with PKCE: it opens the browser, waits on a loopback
 * HttpListener for the redirect, checks state and hands the code to performCodeExchangeAsync. That
 * method fetches tokens and user info, calls FaxWorkerServiceClientUtils.SigninAsync and saves the
 * login through SigninFileUtils. Sign-out reads the saved login, calls SignoutAsync and removes
 * the file. Every assignment to UserLoginReqData calls updateUI, so the login loaded at
 * construction and each later change redraw the view.
 */
using FaxGrpc;
using FaxWorkerService;
using GalaSoft.MvvmLight.Messaging;
using GeneralUI.Models.Account;
using GeneralUI.Properties.strings;
using GeneralUI.Util;
using GeneralUI.ViewModels;
using GeneralUI.Views;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace GeneralUI.Views
{
  /// <summary>
  /// Interaction logic for LoginDialog.xaml
  /// </summary>
  public partial class LoginDialog : Window
  {
    // For more information on OAuth 2.0 for installed apps, see https://aka.ms/identity-dotnet-sideloading-apps
    private string clientID;
    /// <summary>
    /// Set for each sign-in attempt and reused by the token exchange, where it must match the
    /// redirect_uri sent in the authorization request.
    /// </summary>
    private string redirectURI;
    private string authorizationEndpoint;
    private string tokenEndpoint;
    private string userInfoEndpoint;
    private string clientSecret;
    private GoogleSigninUserInfo signinUserInfo;
    private GoogleSigninToken googleSigninToken;
    static string state;
    private UserLoginReqData _userLoginReqData;

    public GoogleSigninUserInfo SigninUserInfo
    {
      get
      {
        return signinUserInfo;
      }
    }

    public GoogleSigninToken GoogleSigninToken
    {
      get
      {
        return googleSigninToken;
      }
    }

    public LoginDialog()
    {
      InitializeComponent();

      // Endpoints and client credentials are copied once from the shared configuration at
      // construction.
      clientID = GoogleSigninConfigation.Instance.ClientID;
      authorizationEndpoint = GoogleSigninConfigation.Instance.AuthorizationEndpoint;
      tokenEndpoint = GoogleSigninConfigation.Instance.TokenEndpoint;
      userInfoEndpoint = GoogleSigninConfigation.Instance.UserInfoEndpoint;
      clientSecret = GoogleSigninConfigation.Instance.ClientSecret;

      // Loads the saved login off the UI thread, then assigns it through
      // FromCurrentSynchronizationContext. That runs the assignment on the UI thread, which
      // matters because the setter's updateUI touches controls.
      Task.Run(async () =>
      {
        return await SigninFileUtils.loadAysnc();
      }).ContinueWith((e) =>
      {
        UserLoginReqData = e.Result;
      }, TaskScheduler.FromCurrentSynchronizationContext());
    }
    /// <summary>
    /// Reloads the saved login rather than using the field; with none saved, it only resets the
    /// view. On a successful response it records the returned user details, then closes with
    /// DialogResult true only if the login file was removed. If removal fails, the view is reset
    /// but the dialog stays open. A response with Success false ends the method with no message.
    /// </summary>
    private async void googleSignoutButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var userLoginReqData = await SigninFileUtils.loadAysnc();
        if (userLoginReqData == null)
        {
          UserLoginReqData = null;
          return;
        }


        GrpcUserLogoutReqData req = new GrpcUserLogoutReqData();
        req.UserUID = "";
        req.LoginID = userLoginReqData.LoginID;
        req.AccountType = userLoginReqData.AccountType;

        GrpcEFaxWebResponse response = await FaxWorkerServiceClientUtils.SignoutAsync(userLoginReqData.AccountType, userLoginReqData.LoginID);

        if(response.Success)
        {
          UserLogoutResult = Newtonsoft.Json.JsonConvert.DeserializeObject<UserLogoutResult>(response.Data);
          UserResult = UserLogoutResult.UserDetails;
          bool ret = await SigninFileUtils.removeLoginFileAsync();
          if (ret == true)
          {
            UserLoginReqData = null;
            MessageBox.Show(GlobalStrings.successfully_logged_out, GlobalStrings.sign_in);
            DialogResult = true;
            return;
          }
          UserLoginReqData = null;
        }
      }
      catch (Exception exp)
      {
        output(exp.Message);
        MessageBox.Show(exp.Message);
      }
    }

    /// <summary>
    /// Reserves the listener URL for the current domain user with netsh http add urlacl, so
    /// HttpListener can bind to it without administrator rights. The runas verb with
    /// UseShellExecute asks Windows for elevation, and the call blocks until netsh exits. A
    /// declined prompt throws from Process.Start.
    /// </summary>
    static void AddAddress(string address, string domain, string user)
    {
      //netsh
      string args = string.Format(@"http add urlacl url={0}", address) + " user=\"" + stripQuotes(domain) + "\\" + stripQuotes(user) + "\"";
      var psi = new ProcessStartInfo("netsh", args)
      {
        Verb = "runas",
        CreateNoWindow = true,
        WindowStyle = ProcessWindowStyle.Hidden,
        UseShellExecute = true
      };

      Process.Start(psi).WaitForExit();

    }

    /// <summary>
    /// Removes double quotes so a quote in the domain or user name cannot end the quoted user
    /// argument early. null passes through as null.
    /// </summary>
    static string stripQuotes(string value)
    {
      return value?.Replace("\"", string.Empty);
    }


    // Creates a redirect URI using an available port on the loopback address.
    private async void googleSigninButton_ClickAsync(object sender, RoutedEventArgs e)
    {
      try
      {

        // state lets the redirect be matched to this attempt. code_verifier stays local until the
        // token exchange, and only its SHA-256 challenge, base64url-encoded without padding as
        // S256 requires, goes to the browser.
        string state = GoogleSigninUtils.randomDataBase64url(32);
        string code_verifier = GoogleSigninUtils.randomDataBase64url(32);
        string code_challenge = GoogleSigninUtils.base64urlencodeNoPadding(GoogleSigninUtils.sha256(code_verifier));
        const string code_challenge_method = "S256";

        // Saved to application settings so processURI, which receives a redirect separately, can
        // recover both values.
        var settings = Properties.Settings.Default;
        settings["state"] = state;
        settings["code_verifier"] = code_verifier;
        settings.Save();

        // The trailing slash is required because HttpListener prefixes must end in '/'.
        redirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, GoogleSigninUtils.GetRandomUnusedPort());

        output("redirect URI: " + redirectURI);

        HttpListener http;

        // First attempt to bind. If Start fails, for example because the URL is not reserved, the
        // catch reserves it with netsh and retries once; a second failure reaches the outer catch.
        try
        {
          http = new HttpListener();
          http.Prefixes.Add(redirectURI);
          http.Start();
          output("Listening..");
        }
        catch (Exception exp)
        {
          output(exp.StackTrace);
          string domain = System.Environment.UserDomainName;
          string user = System.Environment.UserName;
          AddAddress(redirectURI, domain, user);
          http = new HttpListener();
          http.Prefixes.Add(redirectURI);
          http.Start();
          output("Listening..");
        }

        // Creates the OAuth 2.0 authorization request.

        string authorizationRequest = string.Format("{0}?response_type=code&scope=openid%20profile%20email&redirect_uri={1}&client_id={2}&state={3}&code_challenge={4}&code_challenge_method={5}",
            authorizationEndpoint,
            System.Uri.EscapeDataString(redirectURI),
            clientID,
            state,
            code_challenge,
            code_challenge_method);

        // Opens the Authorization  URI in the browser.
        output("Opening authorization request URI: " + authorizationRequest);
        // Opens the request in the default browser through the shell.
        Process.Start(new ProcessStartInfo(authorizationRequest) { UseShellExecute = true });

        // Waits for the OAuth authorization response.
        var context = await http.GetContextAsync();

        // Brings this window to focus.
        Activate();

        // Sends an HTTP response to the browser.
        var response = context.Response;
        string responseString = string.Format("<html><head><meta http-equiv='refresh' content='10;url=https://google.com'></head><body>Please return to the app.</body></html>");
        var buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
        response.ContentLength64 = buffer.Length;
        var responseOutput = response.OutputStream;
        // The write is not awaited. Its continuation closes the stream and stops the listener
        // while the checks below carry on.
        responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
        {
          responseOutput.Close();
          http.Stop();
          Console.WriteLine("HTTP server stopped.");
        });

        // Checks for errors.
        if (context.Request.QueryString.Get("error") != null)
        {
          output(String.Format("OAuth authorization error: {0}.", context.Request.QueryString.Get("error")));
          return;
        }
        if (context.Request.QueryString.Get("code") == null
            || context.Request.QueryString.Get("state") == null)
        {
          output("Malformed authorization response. " + context.Request.QueryString);
          return;
        }

        // extracts the code
        var code = context.Request.QueryString.Get("code");
        var incoming_state = context.Request.QueryString.Get("state");

        // Compares the receieved state to the expected value, to ensure that
        // this app made the request which resulted in authorization.
        if (incoming_state != state)
        {
          output(String.Format("Received request with invalid state ({0})", incoming_state));
          return;
        }
        output("Authorization code: " + code);

        // Starts the code exchange at the Token Endpoint.
        performCodeExchangeAsync(code, code_verifier);
      }
      catch (Exception exp)
      {
        output(exp.Message);
        if (exp.InnerException != null)
        {
          output(exp.InnerException.Message);
        }
        MessageBox.Show(exp.Message);
      }
    }

    /// <summary>
    /// Handles a complete redirect URI passed in by a caller, parsing the query itself and taking
    /// state and verifier from application settings. Example: "?code=abc&amp;state=xyz" gives code
    /// abc and state xyz. An empty query makes Substring throw, a pair without '=' makes the [1]
    /// index throw, and a repeated key makes ToDictionary throw. A value such as "a=b=c" yields
    /// only "b".
    /// </summary>
    public void processURI(Uri authorizationResponse)
    {
      string query = authorizationResponse.Query;
      // Parses URI params into a dictionary
      // ref: http://stackoverflow.com/a/11957114/72176

      output("MainPage received authorizationResponse: " + authorizationResponse?.ToString());
      Dictionary<string, string> queryStringParams =
          query.Substring(1)
              .Split('&')
              .ToDictionary(c => c.Split('=')[0],
                            c => Uri.UnescapeDataString(c.Split('=')[1]));

      if (queryStringParams.ContainsKey("error"))
      {
        output(String.Format("OAuth authorization error: {0}.", queryStringParams["error"]));
        return;
      }

      if (!queryStringParams.ContainsKey("code")
          || !queryStringParams.ContainsKey("state"))
      {
        output("Malformed authorization response. " + query);
        return;
      }

      // extracts the code
      var code = queryStringParams["code"];
      var incoming_state = queryStringParams["state"];

      // Compares the receieved state to the expected value, to ensure that
      // this app made the request which resulted in authorization.
      var settings = Properties.Settings.Default;
      string state = (string)settings["state"];

      if (incoming_state != state)
      {
        output(String.Format("Received request with invalid state ({0})", incoming_state));
        return;
      }
      // Cleared once matched, so the same saved state cannot be matched a second time through
      // these settings.
      settings["state"] = null;
      output("" + Environment.NewLine + "Authorization code: " + code);

      // Recreates the PKCE Session 

      string code_verifier = (string)settings["code_verifier"];

      // Starts the code exchange at the Token Endpoint.
      performCodeExchangeAsync(code, code_verifier);
    }

    /// <summary>
    /// Exchanges the code and verifier for tokens, then reads the user info with the access token
    /// as a Bearer header. It then signs in to the fax service using the Google subject as LoginID
    /// together with the ID token. Being async void, it cannot be awaited, and exceptions never
    /// reach the caller's catch, so its own catch shows them. A non-success status from either
    /// endpoint ends the method with no message box.
    /// </summary>
    async void performCodeExchangeAsync(string code, string code_verifier)
    {
      // Builds the Token Request
      try
      {
        var codeContent = new StringContent(string.Format("code={0}" +
                            "&redirect_uri={1}" +
                            "&client_id={2}" +
                            "&code_verifier={3}" +
                            "&client_secret={4}" +
                            "&scope=" +
                            "&grant_type=authorization_code",
                            code,
                            System.Uri.EscapeDataString(redirectURI),
                            clientID,
                            code_verifier,
                            clientSecret
                            ), Encoding.UTF8, "application/x-www-form-urlencoded");

        var clientHandler = new HttpClientHandler { AllowAutoRedirect = true };
        using HttpClient client = new HttpClient(clientHandler);
        output("" + Environment.NewLine + "Exchanging code for tokens...");
        var tokenResponse = await client.PostAsync(tokenEndpoint, codeContent);

        string responseString = await tokenResponse.Content.ReadAsStringAsync();
        output(responseString);

        if (!tokenResponse.IsSuccessStatusCode)
        {
          output("Authorization code exchange failed.");
          return;
        }


        googleSigninToken = JsonConvert.DeserializeObject<GoogleSigninToken>(responseString);
        // Set on the same HttpClient, so the header applies to the user-info request below.
        client.DefaultRequestHeaders.Authorization
            = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", googleSigninToken.access_token);

        // makes request to user Info EndPoint

        output("Making API Call to Userinfo...");
        HttpResponseMessage responseMessage = await client.GetAsync(userInfoEndpoint);
        string userinfoResponseContent = await responseMessage.Content.ReadAsStringAsync();
        output(userinfoResponseContent);

        if (!responseMessage.IsSuccessStatusCode)
        {
          output("Userinfo request failed.");
          return;
        }

        signinUserInfo = JsonConvert.DeserializeObject<GoogleSigninUserInfo>(userinfoResponseContent);
        // Assigning through the property redraws the dialog with the new profile before the fax
        // service has accepted the login. A null PhotoUrl makes updateUI throw while building the
        // Uri, which lands in the catch below.
        UserLoginReqData = new UserLoginReqData 
        {
          UserUID = "",
            AccountType = "google",
            DisplayName = signinUserInfo.Name,
            Email = signinUserInfo.Email,
            IDToken = googleSigninToken.id_token,
            LoginID = signinUserInfo.Sub,
            PhotoUrl = signinUserInfo.Picture,

        };

        GrpcEFaxWebResponse loginResult = await FaxWorkerServiceClientUtils.SigninAsync(UserLoginReqData.AccountType,
              UserLoginReqData.LoginID,
              UserLoginReqData.Email,
              UserLoginReqData.IDToken,
              UserLoginReqData.DisplayName,
              UserLoginReqData.UserUID,
              UserLoginReqData.PhotoUrl);

        // On success, the login data is saved and the dialog closes with DialogResult true whether
        // or not the save returned true.
        if(loginResult.Success)
        {
          UserLoginResult = Newtonsoft.Json.JsonConvert.DeserializeObject<UserLoginResult>(loginResult.Data);
          UserResult = UserLoginResult.UserDetails;
          bool ret = await SigninFileUtils.saveAysnc(UserLoginReqData);
          if (ret == true)
          {
            var req = await SigninFileUtils.loadAysnc();
            if (req != null)
            {
              var checkok = req.IDToken == UserLoginReqData.IDToken;
            }
          }
          MessageBox.Show(string.Format(GlobalStrings.you_are_logged_in_as_format, UserLoginReqData.DisplayName), GlobalStrings.sign_in);
          DialogResult = true;
          return;
        }
        // A failed sign-in shows the first error's message when the response carries any,
        // otherwise a generic text, and leaves the dialog open.
        string message = "Login Failed!";
        if(loginResult.Errors!=null&&loginResult.Errors.Count>0)
        {
          message = loginResult.Errors.First().Message;
        }

        MessageBox.Show(message);
      }
      catch (Exception e)
      {
        output(e.Message);
        if (e.InnerException != null)
        {
          output(e.InnerException.Message);
        }
        MessageBox.Show(e.Message);
      }
    }

      /// <summary>
      /// Holds the user details from whichever of sign-in or sign-out last succeeded in this
      /// dialog.
      /// </summary>
      public GetUserResult UserResult { get; set; }
    public UserLogoutResult UserLogoutResult { get; set; }
    public UserLoginResult UserLoginResult { get; set; }
    public UserLoginReqData UserLoginReqData { get { return _userLoginReqData; } set
      {
        _userLoginReqData = value;
        updateUI();
      } }

    /// <summary>
    /// Reapplies the localized texts on every call, then shows either the sign-in prompt and button
    /// or the profile and sign-out button. Hidden, not Collapsed, keeps the hidden controls' layout
    /// space.
    /// </summary>
    void updateUI()
    {
      signOutLabelTextBlock.Text = GlobalStrings.sign_out;
      labelTextBlock.Text = GlobalStrings.sign_in_to_get_one_credit;
      Title = GlobalStrings.sign_in;
      if (_userLoginReqData == null )
      {
        labelTextBlock.Visibility = Visibility.Visible;
        button.Visibility = Visibility.Visible;
        profileImage.Visibility = Visibility.Hidden;
        profileEmail.Visibility = Visibility.Hidden;
        profileName.Visibility = Visibility.Hidden;
        signoutButton.Visibility = Visibility.Hidden;
      }
      else
      {
        profileName.Text = _userLoginReqData.DisplayName;
        profileEmail.Text = _userLoginReqData.Email;
        profileImage.Source =
        new BitmapImage(new Uri(_userLoginReqData.PhotoUrl));
        labelTextBlock.Visibility = Visibility.Hidden;
        button.Visibility = Visibility.Hidden;
        profileImage.Visibility = Visibility.Visible;
        profileEmail.Visibility = Visibility.Visible;
        profileName.Visibility = Visibility.Visible;
        signoutButton.Visibility = Visibility.Visible;
      }
    }

    public void output(string output)
    {
    }
  }
}
