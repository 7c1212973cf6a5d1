/*
 * Keeps the service's settings as string key/value pairs in the Config section of an INI file in
 * the application's base directory, holds them in memory and writes them back through save. The
 * static constructor runs init, which reads the file or, when it is missing, creates it with a
 * default for every known key and saves once. Readers and writers rerun init while no data is
 * loaded, and every failure is only logged, so getters fall back to an empty string or zero.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Configuration;

namespace FaxWorkerServiceDatabase
{
    class FaxSetting
    {
        /// <summary>
        /// Key names inside the Config section; every value is stored as text, numbers included.
        /// </summary>
        public static string L_USER_ID = "UserID";
        public static string L_COVERPAGE_VERSION = "coverPageVersion";
        public static string L_LAST_MESSAGE_ID = "LastMessageID";
        public static string L_COVERPAGE_LOCALE = "coverPageLocale";
        public static string L_COVERPAGE = "coverPage";
        public static string L_PRICE_TABLE = "priceTable";
        public static string L_PURGEDATA_PERIOD = "purgeDataPeriod";

        public static string L_COVERPAGE_ENABLED = "coverPageEnabled";
        public static string L_COVERPAGE_FROM = "coverPageFrom";

        public static string L_LAST_COUNTRY_CODE = "lastCountryCode";

        // Base address of the fax web service, e.g. http://127.0.0.1:5080; empty until set.
        public static string L_WEB_SERVICE_URL = "webServiceUrl";

        
        static Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        /// <summary>
        /// Shared instance; all the settings members are static, so it carries no state of its own.
        /// </summary>
        public static FaxSetting me = new FaxSetting();

        static FileIniDataParser parser;



        /// <summary>
        /// In-memory copy of the INI file; it stays null until init reads the file, and each
        /// accessor calls init again while it is null.
        /// </summary>
        static IniData data;

        static string iniPath;

        public const string iniFileName = "FAX852.ini";


        

        static FaxSetting()
        {

            // The parser must exist before init runs, because init reads the file through it.
            parser = new FileIniDataParser();
            data = null;
            iniPath = "";

            

            init();

        }


        public static void init()
        {


            try
            {

                iniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniFileName);
                FaxWorkerService.FaxService.Log.Info("FaxSetting Path:" + iniPath);
               
                if (System.IO.File.Exists(iniPath))
                {
                    data = parser.ReadFile(iniPath);
                }
                else
                {

                    // A file holding only the section header lets the parser read it, after which
                    // the defaults are added to that in-memory data.
                    System.IO.File.WriteAllLines(iniPath, new[] { "[Config]" });
                    data = parser.ReadFile(iniPath);

                    FaxWorkerService.FaxService.Log.Fatal("Working Directory Reset To:" + AppDomain.CurrentDomain.BaseDirectory);

                    data.Sections.AddSection("Config");
                    // Defaults go in with saveNow false so the file is written once by the save
                    // call below; for example LastMessageID starts as "0" and purgeDataPeriod as
                    // "90".
                    updateSettingString(L_USER_ID, "",     false);
                    updateSettingString(L_PRICE_TABLE, "", false);
                    updateSettingString(L_COVERPAGE_VERSION, "", false);
                    updateSettingString(L_LAST_MESSAGE_ID, "0", false);
                    updateSettingString(L_COVERPAGE_LOCALE, "", false);
                    updateSettingString(L_COVERPAGE, "", false);

                    // 2019-04-05 add
                    updateSettingLong(L_PURGEDATA_PERIOD, 90, false);

                    updateSettingString(L_COVERPAGE_ENABLED, "0", false);
                    updateSettingString(L_COVERPAGE_FROM, "", false);

                    // 2020-02-21 add
                    updateSettingString(L_LAST_COUNTRY_CODE, "", false);

                    updateSettingString(L_WEB_SERVICE_URL, "", false);

                    save();

                    

                }

            }
            catch (Exception ex)
            {
                // If reading failed, data stays null and the next get or update retries init.
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting Init Error:" + ex.Message);
            }


        }

        public static void updateSettingString(string key, string value, Boolean saveNow = true)
        {

            try
            {
                FaxWorkerService.FaxService.Log.Info("updateSettingString ini:" + key + "," + value);
                if (data == null)
                {
                    init();
                }


                // An existing key is overwritten and a new one appended, so an update never adds a
                // second entry for a key already present.
                if (data["Config"].ContainsKey(key))
                {
                    data["Config"][key] = value;

                }
                else
                {
                    data["Config"].AddKey(key, value);
                }
                // Pass saveNow false to batch several updates and call save once afterwards.
                if (saveNow)
                {
                    save();
                }

            }
            catch (Exception ex)
            {
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting updateSettingString Error:" + ex.Message);
            }


        }

        public static void updateSettingLong(string key, long value, Boolean saveNow = true)
        {

            try
            {
                // Stores the number as its decimal text, so 90 becomes "90", and honours the same
                // saveNow flag.
                updateSettingString(key, value.ToString(),saveNow);
            }
            catch (Exception ex)
            {
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting updateSettingLong Error:" + ex.Message);
            }


        }

        /// <summary>
        /// Returns an empty string both for a missing key and on error, so callers cannot tell
        /// those apart from a stored empty value.
        /// </summary>
        public static string getSettingString(string key)
        {

            string value = "";

            try
            {
                if (data == null)
                {
                    init();
                }

                if (data["Config"].ContainsKey(key))
                {
                    value = data["Config"][key];
                }

            }
            catch (Exception ex)
            {
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting getSettingString Error:" + ex.Message);
            }

            return value;
        }

        public static long getSettingLong(string key)
        {

            long value = 0;

            try
            {
                if (data == null)
                {
                    init();
                }

                string text = getSettingString(key);

                if (text.Length > 0)
                {
                    // Parsing through double and then casting truncates toward zero: "90" gives 90
                    // and "12.7" gives 12. Text that is not a number throws, is logged and yields
                    // 0, and empty text yields 0 as well.
                    value = (long)Convert.ToDouble(text);
                }


            }
            catch (Exception ex)
            {
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting getSettingLong Error:" + ex.Message);
            }

            return value;
        }



        public static void save()
        {
            try
            {

                FaxWorkerService.FaxService.Log.Info("Save ini");
                // Writes the whole in-memory data over the file at iniPath; errors are logged and
                // not rethrown.
                parser.WriteFile(iniPath , data);


            }
            catch (Exception ex)
            {
                FaxWorkerService.FaxService.Log.Fatal("FaxSetting Save Error:" + ex.Message);
            }

        }

    }
}
