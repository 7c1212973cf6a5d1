/*
 * Defines the records the fax worker stores in SQLite and exchanges through files, plus a
 * string-encryption helper. FaxJob rows own their FaxDocument and FaxRecipients rows through the
 * JobID integer, with no foreign-key attribute declared here. The FileFax* classes describe a job
 * read from a file (FileFaxJob with its To and Attachment lists) and the result written back
 * (FileFaxResult with a FileFaxRecipientsSentLog per recipient). FAX852Encryption turns strings
 * into Base64 Triple DES ciphertext and back, using a caller-supplied key string.
 */
using System.Text;
using System.Security.Cryptography;
using SQLite;
using PhoneNumbers;

namespace FaxWorkerService
{
    /// <summary>
    /// Stateless static helpers; every call builds and clears its own provider, so no cipher state
    /// is shared between calls.
    /// </summary>
    internal class FAX852Encryption
    {
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, padding with a zero (byte 10 gives
                // "0a"), so a 16-byte MD5 digest always becomes a 32-character string.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // Verify a hash against a string.
        private static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // Ordinal ignore-case comparison lets a stored hash written in uppercase hex still
            // match the lowercase output of GetMd5Hash.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The key's UTF-8 bytes become the Triple DES key, so the key string must encode to a
        /// length the provider accepts (16 or 24 bytes), otherwise setting Key throws
        /// CryptographicException. In ECB mode no IV is set, so Decrypt only needs the same key
        /// string to reverse the result.
        /// </summary>
        public static string Encrypt(string input, string key)
        {
            //Encrypt with 3DES and Base 64 encoding
            byte[] toEncryptedArray = Encoding.UTF8.GetBytes(input);
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // PKCS7 padding always adds 1 to 8 bytes, so an 8-byte input yields 16 bytes of
            // ciphertext before Base64.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptedArray, 0, toEncryptedArray.Length);
            // Clear releases the provider and its key material once the single block transform is
            // finished.
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// Reverses Encrypt: Base64 decode, Triple DES ECB with the same key bytes, then UTF-8
        /// decode. Bad Base64 throws FormatException, and a mismatched key normally fails the PKCS7
        /// padding check with CryptographicException.
        /// </summary>
        public static string Decrypt(string input, string key)
        {
            //Decrypt with Tripple DES
            byte[] toEncryptedArray = Convert.FromBase64String(input);
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptedArray, 0, toEncryptedArray.Length);
            tdes.Clear();
            return Encoding.UTF8.GetString(resultArray);
        }
    }


    /// <summary>
    /// UserUID is the SQLite primary key; the constructor sets both strings to empty rather than
    /// null.
    /// </summary>
    public class User
    {
        [PrimaryKey]
        public string UserUID { get; set; }

        public string Username { get; set; }

        public User()
        {
            UserUID = "";
            Username = "";
        }

    }

    public class UserSetting
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string PageSize { get; set; }

        public UserSetting()
        {
            FullName = "";
            Email = "";
            PageSize = "";
        }
    }

    /// <summary>
    /// ID is a primary key without AutoIncrement, so the caller must assign it before insert.
    /// </summary>
    public class FaxMessage
    {
        [PrimaryKey]
        public long ID { get; set; }
        public string Title { get; set; }
        public string Msg { get; set; }
        public long CreatedOn { get; set; }


        public FaxMessage()
        {
            ID = 0;
            Title = "";
            Msg = "";
            CreatedOn = 0;
        }
    }

    /// <summary>
    /// ID is auto-incremented by SQLite on insert, so it stays 0 until the row is stored. Documents
    /// and recipients point back to it through their JobID.
    /// </summary>
    public class FaxJob
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string JobUID { get; set; }

        public string JobRefNo { get; set; }

        public int TotalPages { get; set; }

        public long CreationTime { get; set; }

        public long CompletionTime { get; set; }

        public bool Completed { get; set; }

        public bool NotExist { get; set; }

        public bool Success { get; set; }

        public bool UploadtoServer { get; set; }

        public int FailedRecipients { get; set; }
        public string CoverPageId { get; set; }
        public string CoverPageFrom { get; set; }
        public string CoverPageSubject { get; set; }
        public string CoverPageBody { get; set; }

        public string RecipientList { get; set; }
        public int RecipientCount { get; set; }
        public bool isCancel { get; set; }
        public long scheduleOn { get; set; }
        public decimal credits { get; set; }
        public string JobSubmissionError { get; set; }
        public string WatchedFolderPath { get; set; }
        public string WatchedFolderName { get; set; }

        public string FileName { get; set; }

        public bool isAttachFile { get; set; }

        public bool isBulk { get; set; }

        public bool Result { get; set; }

        public string AllFaxNo { get; set; }
        public string AllDisplayFaxNo { get; set; }
        public string AllFaxName { get; set; }
        public string AllFaxFile { get; set; }

        public FaxJob()
        {
            Completed = false;
            NotExist = false;
            Success = false;
            UploadtoServer = false;
            FailedRecipients = 0;
            CoverPageId = "";
            CoverPageFrom = "";
            CoverPageSubject = "";
            CoverPageBody = "";
            CreationTime = 0;
            CompletionTime = 0;
            scheduleOn = 0;
            isCancel = false;
            credits = 0;
            JobSubmissionError = "";
            WatchedFolderPath = "";
            WatchedFolderName = "";
            FileName = "";
            isAttachFile = false;
            isBulk = false;
            // Result starts true, matching FileFaxJob.Result, so a job counts as successful until
            // code sets it false.
            Result = true;
            AllFaxName = "";
            AllFaxFile = "";
            AllFaxNo = "";
            AllDisplayFaxNo = "";
        }
    }

    /// <summary>
    /// UID is the primary key but the constructor leaves it null; generateUID must be called before
    /// the row is inserted. Delete defaults to true, as in FileFaxDocument.
    /// </summary>
    public class FaxDocument
    {
        public int JobID { get; set; }

        [PrimaryKey]
        public string UID { get; set; }

        public string Name { get; set; }

        public int Page { get; set; }

        public byte[] Image { get; set; }

        public string Path { get; set; }

        public bool Delete { get; set; }

        public FaxDocument()
        {
            Page = 1;
            Path = "";
            Delete = true;
        }

        public void generateUID()
        {
            UID = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// One row per destination of a job, linked by JobID, with per-attempt progress fields such as
    /// PagesSent, RetryCount and CSID.
    /// </summary>
    public class FaxRecipients
    {
        public int JobID { get; set; }

        [PrimaryKey]
        public string UID { get; set; }

        public string Name { get; set; }

        public string FaxNumber { get; set; }

        public decimal Rate { get; set; }

        public string Status { get; set; }

        public string Error { get; set; }

        public int Version { get; set; }

        public bool Completed { get; set; }

        public string DevicePort { get; set; }

        public int PagesSent { get; set; }

        public long StartOn { get; set; }

        public long EndOn { get; set; }

        public double TransTime { get; set; }
        public int RetryCount { get; set; }
        public string RetryDetails { get; set; }
        public string CSID { get; set; }

        /// <summary>
        /// Shared libphonenumber singleton used by the number-parsing helpers below.
        /// </summary>
        private PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

        public FaxRecipients()
        {
            Reset();
        }

        /// <summary>
        /// Clears the per-attempt text and counters but leaves UID, JobID, StartOn, EndOn,
        /// TransTime and RetryCount unchanged, so calling it after a failed attempt keeps the
        /// recipient's identity and timing.
        /// </summary>
        public void Reset()
        {
            Name = "";
            FaxNumber = "";
            Rate = 0.0m;
            Status = "";
            Error = "";
            Version = 0;
            Completed = false;
            DevicePort = "";
            PagesSent = 0;
            RetryDetails = "";
            CSID = "";
        }

        public void generateUID()
        {
            UID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Maps state to a code: 0 while not Completed, 1 when Completed and Status is exactly
        /// "SENT" (case-sensitive), 2 for any other completed status.
        /// </summary>
        private int getCompleteStatus()
        {
            if (Completed)
            {
                if (Status.Equals("SENT"))
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            return 0;
        }

        private string getDisplayName()
        {
            return "";
        }

        private string getFaxNumberFormatted()
        {

            try
            {
                // The empty default region means only numbers written in international form with a
                // leading "+" parse; for example "+6561234567" formats as "+65 6123 4567".
                PhoneNumber faxNumber = phoneUtil.Parse(FaxNumber, "");
                return phoneUtil.Format(faxNumber, PhoneNumberFormat.INTERNATIONAL);
            }
            catch (NumberParseException e)
            {

                // On a parse failure the error is logged and the raw FaxNumber is returned
                // unchanged.
                FaxService.Log.Fatal("getFaxNumberFormatted Error:" + e.Message);
            }
            return FaxNumber;
        }

        /// <summary>
        /// Returns the country calling code, e.g. 65 for "+6561234567". Unlike
        /// getFaxNumberFormatted it does not catch NumberParseException, so an unparseable number
        /// throws to the caller.
        /// </summary>
        public int getFaxNumberCountryCode()
        {

            return phoneUtil.Parse(FaxNumber, "").CountryCode;
        }

    }

    /// <summary>
    /// Job description read from a file; To and Attachment may be null when the source gives none.
    /// </summary>
    public class FileFaxJob
    {

        public ICollection<FileFaxRecipients>? To { get; set; }

        public ICollection<FileFaxDocument>? Attachment { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string Coversheet { get; set; }
        public bool Result { get; set; }

        public FileFaxJob()
        {
            From = "";
            Subject = "";
            Body = "";
            Coversheet = "";
            Result = true;
        }
    }

    public class FileFaxRecipients
    {

        public string Name { get; set; }

        public string FaxNumber { get; set; }

        public FileFaxRecipients()
        {
            Name = "";
            FaxNumber = "";
        }

    }

    public class FileFaxDocument
    {

        public string Name { get; set; }

        public string Path { get; set; }

        public bool Delete { get; set; }

        public FileFaxDocument()
        {
            Name = "";
            Path = "";
            Delete = true;
        }
    }

    /// <summary>
    /// Outcome reported back for a file job; Recipients may be null, and Start and End default to
    /// DateTime.MinValue until set.
    /// </summary>
    public class FileFaxResult
    {

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string RefNo { get; set; }
        public string JobSubmissionError { get; set; }
        public ICollection<FileFaxRecipientsSentLog>? Recipients { get; set; }
        public FileFaxResult()
        {
            RefNo = "";
            JobSubmissionError = "";

        }

    }

    /// <summary>
    /// Has no constructor, so its string properties are null until assigned.
    /// </summary>
    public class FileFaxRecipientsSentLog
    {
        public string To { get; set; }
        public string FaxNumber { get; set; }
        public string Status { get; set; }
        public DateTime CompletedTime { get; set; }
        public string CSID { get; set; }

        public double Duration { get; set; }
        public int PagesSent { get; set; }
        public string Error { get; set; }
    }

    public class FileFaxDocumentResult
    {

        public string Path { get; set; }

        public int Pages { get; set; }
    }

    /// <summary>
    /// Plain counters with public fields, all starting at zero and false.
    /// </summary>
    public class ProcessingFax
    {
        public int jobs;
        public int recipients;
        public bool hasBulk;

        public ProcessingFax()
        {
            jobs = 0;
            recipients = 0;
            hasBulk = false;
        }
    }
    
    /// <summary>
    /// Keyed by CoverPageID; with no constructor, every string property is null until assigned.
    /// </summary>
    public class CoverPage
    {
        [PrimaryKey]
        public string CoverPageID { get; set; }
        public string Locale { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }
        public string PreviewURL { get; set; }
        public string HtmlURL { get; set; }
        public string PreviewURLData { get; set; }
        public string HtmlURLData { get; set; }
    }

}
