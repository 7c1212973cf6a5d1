/*
 * Holds the signed-in account's session and profile state for data binding. The constructor marks
 * the session logged in, derives a keep-alive deadline from the token expiry string, and copies a
 * GetUserResult into per-field properties through Apply. Each profile setter calls
 * NotifyPropertyChanged, login changes raise LoginChanged, and user replacement or settings edits
 * raise UserChanged. The custom settings object is rebuilt from the user's CustomSetting JSON
 * whenever User is assigned, patched by addCustomSetting and serialized back by
 * getCurrentAccountSetting. Clear and logout reset session fields by writing backing fields
 * directly, so they raise no notifications.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using FaxWorkerService;
using Newtonsoft.Json;

namespace GeneralUI.Models.Account
{
    public class AccountModel : Observable, ICloneable
    {
        public AccountModel()
        {
        }

  /// <summary>
  /// user and its UserDetails must be non-null, since Apply dereferences both. No handler can be
  /// attached while the constructor runs, so setting login to true here raises no LoginChanged
  /// callback.
  /// </summary>
  public AccountModel(string uid, string jwt, string expire, GetUserResult user, DateTime loginTimeStamp, bool isFreeUser)
        {
            UID = uid;
            loginTime = loginTimeStamp;
            login = true;
            JWT = jwt;
            setExpire(expire);
      isFree = isFreeUser;
            Apply(user);
        }

        /// <summary>
        /// Assigns User first so the custom settings are reparsed before the detail fields are
        /// copied. The User setter accepts null, but the next line dereferences user.UserDetails,
        /// so a null user throws here. permissionLevel, UID, JWT and the session times are left
        /// untouched.
        /// </summary>
        public void Apply(GetUserResult user)
        {
            this.User = user;
            name = user.UserDetails.Name;
            password = user.UserDetails.Password;
            confirmPassword = user.UserDetails.Confirmation;
            phone = user.UserDetails.PhoneNumber;
            company = user.UserDetails.Company;
            email = user.UserDetails.Email;
            country = user.UserDetails.Country;
            faxBalance = user.FaxCreditBalance;
            isAgentAccessAllowed = user.AllowUserAccessAgent;
            isAdmin = user.IsAdmin;
            isVipAccount = user.IsVipAccount;
        }

        #region login
        public string UID { get; set; }

        private string jwt = string.Empty;
        public string JWT
        {
            get
            {
                return jwt;
            }
            set
            {
                jwt = value;
                NotifyPropertyChanged("JWT");
            }
        }

        private bool isFree = false;
        public bool IsFree
        {
            get
            {
                return isFree;
            }
            set
            {
                isFree = value;
                NotifyPropertyChanged("IsFree");
            }
        }

        /// <summary>
        /// In minutes. A model built without an expiry string gets a keep-alive deadline 59 minutes
        /// after construction.
        /// </summary>
        const int JWT_EXPIRED_MINUTES = 60;
        DateTime _keepAliveTime = DateTime.Now.AddMinutes(JWT_EXPIRED_MINUTES - 1);
        DateTime keepAliveTime
        {
            get { return _keepAliveTime; }
            // Pulls lastAPIRequestTime back whenever the new deadline is earlier than it, so at
            // the moment of assignment the last request time never lies after the keep-alive
            // deadline.
            set
            {
                _keepAliveTime = value;
                if (value < lastAPIRequestTime)
                {
                    lastAPIRequestTime = value;
                }
            }
        }
        /// <summary>
        /// Converts the expiry with TypeUtils.toDateTime and sets the deadline one whole minute
        /// short of it. Example: an expiry 30.7 minutes away truncates to 30, giving a deadline 29
        /// minutes from now. An expiry already past, say -5.3 minutes, truncates to -5 and is
        /// raised to 1, giving a deadline of now, so isExpire turns true at once.
        /// </summary>
        private void setExpire(string expire)
        {
            var tp = TypeUtils.toDateTime(expire);
            int minutes = (int)(tp - DateTime.Now).TotalMinutes;
            if (minutes <= 0)
                minutes = 1;
            var keepAliveMinutes = minutes - 1;
            keepAliveTime = DateTime.Now.AddMinutes(keepAliveMinutes);
        }

        const int API_EXPIRATION_EDGE = 20;
        /// <summary>
        /// True only while fewer than 40 minutes (60 minus the 20-minute edge) have passed since
        /// lastAPIRequestTime. At DateTime.MinValue, as after Clear, the span is enormous and the
        /// result is false.
        /// </summary>
        public bool isLogonForAPI
        {
            get
            {
                TimeSpan t = DateTime.Now - lastAPIRequestTime;
                return t.TotalMinutes < (JWT_EXPIRED_MINUTES - API_EXPIRATION_EDGE);
            }
        }

        /// <summary>
        /// Compares against the keep-alive deadline rather than the expiry itself. For a model
        /// built from an expiry string, it turns true about a minute before that expiry.
        /// </summary>
        public bool isExpire
        {
            get
            {
                return DateTime.Now > keepAliveTime;
            }
        }

        private DateTime _loginTimeStamp = DateTime.MinValue;
        public DateTime loginTime
        {
            get
            {
                return _loginTimeStamp;
            }
            private set
            {
                _loginTimeStamp = value;
            }
        }

        public event PropertyChangedEventHandler LoginChanged;

        private bool _login = false;
        /// <summary>
        /// Raises LoginChanged only when the value actually flips, so assigning the same value
        /// twice notifies once.
        /// </summary>
        public bool login
        {
            get
            {
                return _login;
            }
            private set
            {
                bool old = _login;
                _login = value;
                if (old != value)
                {
                    LoginChanged?.Invoke(this, new PropertyChangedEventArgs("login"));
                }
            }
        }
        #endregion

        #region user
        private string __name = string.Empty;
        public string name
        {
            get
            {
                return __name;
            }
            set
            {
                __name = value;
                NotifyPropertyChanged("name");
            }
        }

        private string __password = string.Empty;
        public string password
        {
            get
            {
                return __password;
            }
            set
            {
                __password = value;
                NotifyPropertyChanged("password");
            }
        }

        private string __confirmPassword = string.Empty;
        public string confirmPassword
        {
            get
            {
                return __confirmPassword;
            }
            set
            {
                __confirmPassword = value;
                NotifyPropertyChanged("confirmPassword");
            }
        }

        private string __phone = string.Empty;
        public string phone
        {
            get
            {
                return __phone;
            }
            set
            {
                __phone = value;
                NotifyPropertyChanged("phone");
            }
        }

        private string __company = string.Empty;
        public string company
        {
            get
            {
                return __company;
            }
            set
            {
                __company = value;
                NotifyPropertyChanged("company");
            }
        }

        private string __email = string.Empty;
        public string email
        {
            get
            {
                return __email;
            }
            set
            {
                __email = value;
                NotifyPropertyChanged("email");
            }
        }

        private string __country = string.Empty;
        public string country
        {
            get
            {
                return __country;
            }
            set
            {
                __country = value;
                NotifyPropertyChanged("country");
            }
        }

        private int __faxBalance = 0;
        public int faxBalance
        {
            get
            {
                return __faxBalance;
            }
            set
            {
                __faxBalance = value;
                NotifyPropertyChanged("faxBalance");
            }
        }

        private bool __isAgentAccessAllowed = false;
        public bool isAgentAccessAllowed
        {
            get
            {
                return __isAgentAccessAllowed;
            }
            set
            {
                __isAgentAccessAllowed = value;
                NotifyPropertyChanged("isAgentAccessAllowed");
            }
        }

        private bool __isAdmin = false;
        public bool isAdmin
        {
            get
            {
                return __isAdmin;
            }
            set
            {
                __isAdmin = value;
                NotifyPropertyChanged("isAdmin");
            }
        }
        private bool __isVipAccount = false;
        public bool isVipAccount
        {
            get
            {
                return __isVipAccount;
            }
            set
            {
                __isVipAccount = value;
                NotifyPropertyChanged("isVipAccount");
            }
        }
        #endregion

        /// <summary>
        /// Starts with defaults, and Clear does not reset it. The previous user's settings remain
        /// until User is assigned again with a non-null CustomSetting.
        /// </summary>
        UserCustomSetting custom = new UserCustomSetting();

        #region get user reponse

        /// <summary>
        /// Raised with the name "User" both on User assignment and on addCustomSetting, so handlers
        /// cannot tell the two apart from the event args.
        /// </summary>
        public event PropertyChangedEventHandler UserChanged;

        GetUserResult user = new GetUserResult();
        /// <summary>
        /// Setting User also reloads the custom settings from its CustomSetting JSON, and falls
        /// back to defaults if that JSON can't be parsed or is empty or a JSON null. A null User returns before any
        /// notification, and a null CustomSetting keeps the previous settings.
        /// </summary>
        public GetUserResult User
        {
            get
            {
                return this.user;
            }
            set
            {
                // Stored before the null check, so after assigning null, User reads null while
                // custom keeps its earlier contents.
                this.user = value;
                if (user == null)
                    return;
                if (user.CustomSetting != null)
                {
                    try
                    {
                        custom = JsonConvert.DeserializeObject<UserCustomSetting>(user.CustomSetting) ?? new UserCustomSetting();
                    }
                    catch (Exception)
                    {
                        custom = new UserCustomSetting();
                    }
                }
                NotifyPropertyChanged("User");
                UserChanged?.Invoke(this, new PropertyChangedEventArgs("User"));
            }
        }

        private int __permissionLevel = 0;
        public int permissionLevel
        {
            get
            {
                return __permissionLevel;
            }
            set
            {
                // Equal values return early, so setting the same level again raises no
                // notification. Nothing else in this class sets the level.
                if (__permissionLevel == value)
                    return;
                __permissionLevel = value;
                NotifyPropertyChanged("permissionLevel")    ;
            }
        }
        #endregion

        #region API status

        private DateTime _lastAPIRequestTime = DateTime.MinValue;
        public DateTime lastAPIRequestTime
        {
            get
            {
                return _lastAPIRequestTime;
            }
            private set
            {
                _lastAPIRequestTime = value;
            }
        }
        #endregion

        /// <summary>
        /// keepAliveTime is moved 20 minutes ahead before lastAPIRequestTime is reset, so its
        /// setter compares against the old request time. user is replaced without going through the
        /// User setter. The custom settings and copied detail fields such as name and email keep
        /// their values, and UID and IsFree are not reset either.
        /// </summary>
        public void Clear()
        {
            _login = false;
            jwt = null;
            keepAliveTime = DateTime.Now.AddMinutes(20);
            lastAPIRequestTime = DateTime.MinValue;
            user = new GetUserResult();
        }

        /// <summary>
        /// Copies fields into the existing custom object instead of replacing it, so any clone
        /// still sharing that object sees the change. setting must be non-null. Only UserChanged is
        /// raised, not NotifyPropertyChanged.
        /// </summary>
        public void addCustomSetting(UserCustomSetting setting)
        {
            custom.SS_AutoDeleteValue = setting.SS_AutoDeleteValue;
            custom.SS_AutoDeleteUnit = setting.SS_AutoDeleteUnit;
            custom.SS_EnableAutoDial = setting.SS_EnableAutoDial;
            custom.SS_EnableAutoDeleteFwd = setting.SS_EnableAutoDeleteFwd;
            custom.SS_EnableAutoDeleteOutbox = setting.SS_EnableAutoDeleteOutbox;
            custom.SS_FaxLicenceKey = setting.SS_FaxLicenceKey;
            custom.SS_Theme = setting.SS_Theme;
            custom.SS_AppLanguage = setting.SS_AppLanguage;
            custom.SS_AutoDeleteValue = setting.SS_AutoDeleteValue;
            custom.SS_AutoDeleteUnit = setting.SS_AutoDeleteUnit;
            custom.SS_EnableAutoDialHome = setting.SS_EnableAutoDialHome;
            custom.SS_EnableAutoDialOffice = setting.SS_EnableAutoDialOffice;
            custom.SS_HomeAreaCode = setting.SS_HomeAreaCode;
            custom.SS_OfficeAreaCode = setting.SS_OfficeAreaCode;
            custom.SS_Country = setting.SS_Country;
            custom.PrintAdvancedSetting = setting.PrintAdvancedSetting;
            custom.NaturalResolutionJobWidthInInch = setting.NaturalResolutionJobWidthInInch;
            custom.NaturalResolutionJobHeightInInch = setting.NaturalResolutionJobHeightInInch;
            custom.SS_Tel = setting.SS_Tel;
            custom.SS_Fax = setting.SS_Fax;
            custom.SS_CompanyName = setting.SS_CompanyName;
            custom.SS_ContactNumber = setting.SS_ContactNumber;
            UserChanged?.Invoke(this, new PropertyChangedEventArgs("User"));
        }

        /// <summary>
        /// If serialization throws, the exception is swallowed and the string keeps its initial
        /// empty value.
        /// </summary>
        public string getCurrentAccountSetting()
        {
            string csSetting = "";
            try
            {
                csSetting = JsonConvert.SerializeObject(custom);
            }
            catch (Exception) { }
            return csSetting;
        }

        public void logout()
        {
            Clear();
        }

        public object Clone () {
            // MemberwiseClone shares reference fields such as custom and event handlers; only User
            // is cloned separately. The clone drops the UserChanged handlers so the original's
            // subscribers are not told of the clone's changes.
            AccountModel model = (AccountModel)this.MemberwiseClone();
            // Must come before the User assignment below, because that setter raises UserChanged.
            model.UserChanged = null;
            // The User setter reparses CustomSetting. When it is non-null, the clone gets its own
            // custom object; otherwise custom stays shared with the original. User must be
            // non-null, or this line throws.
            model.User = (GetUserResult)User.Clone();
            return model;
        }
    }
}
