/*
 * Holds the items of a new fax group as record classes: headers, control rows, documents,
 * recipients, cover-page style and text fields, and switches, plus a name and locale pair. Most of
 * them only store their constructor arguments. The document record counts PDF pages with PdfSharp
 * when it is built. The recipient record composes a display string. The cover-page style record
 * fetches its preview image asynchronously from FaxWorkerServiceClientUtils and decodes it into a
 * BitmapImage.
 */
using FaxWorkerService;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GeneralUI.ViewModels
{
    public class newFaxGroupItemHeaderRecord
    {
        public string Title { get; set; }
        public string Value { get; set; }
        public bool Flag { get; set; }
        /// <summary>
        /// The constructor sets cType to this class's own name as a string.
        /// </summary>
        public string cType { get; set; }

        public newFaxGroupItemHeaderRecord(string title, string value, bool flag)
        {
            Title = title;
            Value = value;
            Flag = flag;
            cType = "newFaxGroupItemHeaderRecord";
        }
    }

    public class newFaxGroupItemControlRecord
    {
        public string ControlName1 { get; set; }
        public string ControlName2 { get; set; }
        public bool hasControlName2 { get; set; }
        public string ControlName3 { get; set; }
        public bool hasControlName3 { get; set; }
        public string cType { get; set; }

        /// <summary>
        /// Each overload sets the hasControlName flags to match how many names it receives, and
        /// names not passed stay null.
        /// </summary>
        public newFaxGroupItemControlRecord(string name1)
        {
            ControlName1 = name1;
            hasControlName2 = false;
            hasControlName3 = false;
            cType = "newFaxGroupItemControlRecord";
        }

        public newFaxGroupItemControlRecord(string name1, string name2)
        {
            ControlName1 = name1;
            ControlName2 = name2;
            hasControlName2 = true;
            hasControlName3 = false;
            cType = "newFaxGroupItemControlRecord";
        }

        public newFaxGroupItemControlRecord(string name1, string name2, string name3)
        {
            ControlName1 = name1;
            ControlName2 = name2;
            ControlName3 = name3;
            hasControlName2 = true;
            hasControlName3 = true;
            cType = "newFaxGroupItemControlRecord";
        }
    }

    public class newFaxGroupItemDocumentRecord
    {
        public string fullPath { get; set; }
        public string cType { get; set; }

        // Data

        public int pages { get; set; }
        public string Name { get; set; }
        public string fileName
        {
            get => getFileName();
        }

        // Constructor
        public newFaxGroupItemDocumentRecord(string name, string path)
        {
            Name = name;
            fullPath = path;
            cType = "newFaxGroupItemDocumentRecord";

            // The page count is read only once here, so changing fullPath later leaves pages
            // unchanged.
            pages = getNumberOfPdfPages(fullPath);
        }

        /// <summary>
        /// A non-empty Name wins; an empty Name falls back to the file name of fullPath, so "" with
        /// C:\docs\a.pdf gives a.pdf. Name must not be null, since its Length is read.
        /// </summary>
        public string getFileName()
        {
            if (Name.Length > 0)
            {
                return (Name);
            }
            return System.IO.Path.GetFileName(fullPath);
        }

        private int getNumberOfPdfPages(string pathDocument)
        {
            int pagecount = 0;
            // Opens the file in PdfSharp import mode only to read PageCount. Any exception, such
            // as a missing or non-PDF file, is swallowed and the count stays 0.
            try
            {
                PdfSharp.Pdf.PdfDocument input = PdfSharp.Pdf.IO.PdfReader.Open(pathDocument, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
                pagecount = input.PageCount;
                input.Close();
            }
            catch (Exception)
            {
            }
            return pagecount;
        }
    }

    public class newFaxGroupItemRecipientRecord
    {
        public string faxNo { get; set; }
        public string faxName { get; set; }
        public string faxCombinName { get; set; }

        public newFaxGroupItemRecipientRecord(string no, string name)
        {
            faxNo = no;
            faxName = name;
            // The display text is the number alone for an empty name, otherwise the name followed
            // by the number in angle brackets, so Ann and 555 give Ann<555>. A null name throws
            // when Length is read.
            if (faxName.Length == 0)
            {
                faxCombinName = faxNo;
            }
            else
            {
                faxCombinName = faxName + "<" + faxNo + ">";
            }
        }
    }

    public class newFaxGroupItemCoverPageStyleRecord
    {
        public string coverPageStyle { get; set; }

        public ImageSource coverPageStyleImageSource { get; set; }

        public newFaxGroupItemCoverPageStyleRecord(string style)
        {
            coverPageStyle = style;
            // recalcCoverPage is async void and is not awaited, so the constructor returns before
            // the image exists. coverPageStyleImageSource stays null until the fetch finishes, and
            // the class raises no change notification when it is set.
            recalcCoverPage();
        }

        private async void recalcCoverPage()
        {
            try
            {
                byte[] imageByte = await FaxWorkerService.FaxWorkerServiceClientUtils.GetCoverPageImage(coverPageStyle);
                if (imageByte != null)
                {
                    FaxWorkerService.FaxService.Log.Info("newFaxGroupItemCoverPageStyleRecord imageSource: " + imageByte.Length);

                    // These steps match
                    // ByteArrayToBitmapImageConverter.ConvertByteArrayToBitMapImage one for one.
                    var imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.StreamSource = new MemoryStream(imageByte);
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.EndInit();

                    coverPageStyleImageSource = imageSource;
                }
                else
                {
                    // A null result is only logged, and coverPageStyleImageSource stays null.
                    FaxWorkerService.FaxService.Log.Fatal("newFaxGroupItemCoverPageStyleRecord recalcCoverPage imageByteSource Error: Null Image");
                }
                }
                catch (Exception exp)
            {
                // Exceptions are logged rather than rethrown, because an exception escaping an
                // async void method would not reach the constructor's caller.
                FaxWorkerService.FaxService.Log.Fatal("newFaxGroupItemCoverPageStyleRecord recalcCoverPage Error: " + exp.Message);
            }
        }
    }

    public class newFaxGroupItemCoverPageFromRecord
    {
        public string coverPageFrom { get; set; }
        public newFaxGroupItemCoverPageFromRecord(string from)
        {
            coverPageFrom = from;
        }
    }

    public class newFaxGroupItemCoverPageSubjectRecord
    {
        public string coverPageSubject { get; set; }

        public newFaxGroupItemCoverPageSubjectRecord(string subject)
        {
            coverPageSubject = subject;
        }
    }

    public class newFaxGroupItemCoverPageMessageRecord
    {
        public string coverPageMessage { get; set; }

        public newFaxGroupItemCoverPageMessageRecord(string message)
        {
            coverPageMessage = message;
        }
    }

    public class newFaxGroupItemSwitchControlRecord
    {
        public string controlName { get; set; }
        public bool controlEnable { get; set; }
        public newFaxGroupItemSwitchControlRecord(string name, bool enable)
        {
            controlName = name;
            controlEnable = enable;
        }
    }

    public class CoverPageLocaleRecord
    {
        public string Name { get; set; }
        public string Locale { get; set; }
    }
}
