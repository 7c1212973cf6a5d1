using System;
using System.IO;
using System.Threading.Tasks;
using FaxWorkerService;
using Newtonsoft.Json;

namespace GeneralUI.Util
{
    /// <summary>
    /// Keeps the signed-in account (UserLoginReqData) as JSON in a file under the user's local
    /// application data, so the sign-in survives a restart until the user signs out.
    /// </summary>
    public static class SigninFileUtils
    {
        static string LoginFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GeneralUI", "signin.json");
            }
        }

        /// <summary>
        /// Returns the saved sign-in, or null when there is none or the file can't be read.
        /// </summary>
        public static async Task<UserLoginReqData> loadAysnc()
        {
            try
            {
                if (!File.Exists(LoginFilePath))
                {
                    return null;
                }
                string json = await File.ReadAllTextAsync(LoginFilePath);
                return JsonConvert.DeserializeObject<UserLoginReqData>(json);
            }
            catch (Exception e)
            {
                FaxService.Log.Info("SigninFileUtils load failed: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes the sign-in over any earlier one; false if it could not be written.
        /// </summary>
        public static async Task<bool> saveAysnc(UserLoginReqData userLoginReqData)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LoginFilePath));
                await File.WriteAllTextAsync(LoginFilePath, JsonConvert.SerializeObject(userLoginReqData));
                return true;
            }
            catch (Exception e)
            {
                FaxService.Log.Info("SigninFileUtils save failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the saved sign-in; true once no file is left.
        /// </summary>
        public static Task<bool> removeLoginFileAsync()
        {
            try
            {
                File.Delete(LoginFilePath);
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                FaxService.Log.Info("SigninFileUtils remove failed: " + e.Message);
                return Task.FromResult(false);
            }
        }
    }
}
