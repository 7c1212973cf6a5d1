/*
 * Builds a complete HTML page that explains the expected CSV file format for phone numbers, using
 * localized strings. The page is a single styled table whose rows each hold a heading and a
 * message. The last row draws a mock file window named phone.csv and shows the sample CSV content
 * below it. Resource text in the headings and messages is HTML-encoded before insertion.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GeneralUI.Models;
namespace GeneralUI
{
    class HtmlUtils
    {

        /// <summary>
        /// Returns the markup as one string with nothing external; the styles, the drawing and the
        /// icon are all inline.
        /// </summary>
        public static String createCSVFormatHtml() {
            StringBuilder sb = new StringBuilder();


            sb.Append("<!DOCTYPE html><html><head> <meta charset=\"UTF-8\">");
            // Body text is 2.2% of the viewport width, so it scales with the hosting window.
            sb.Append("<style>body {font-size: 2.2vw;}#customers {");
            sb.Append("/* font-family: \"Trebuchet MS\", Arial, Helvetica, sans-serif;*/ ");
            sb.Append("border-collapse: collapse; width: 100%;}");
            // The #customers rules give the table cell borders, striped even rows, a hover
            // highlight and a coloured header style.
            sb.Append("#customers td, #customers th { border: 1px solid #ddd; padding: 8px;}");
            sb.Append("#customers tr:nth-child(even){background-color: #f2f2f2;}");
            sb.Append("#customers tr:hover {background-color: #ddd;}");
            sb.Append("#customers th { padding-top: 12px; padding-bottom: 12px; text-align: left; background-color: #4CAF50; color: white;}</style>");
            // These tags ask Internet Explorer based renderers for their newest document mode,
            // which the inline SVG below needs.
            sb.Append("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\">");
            sb.Append("<meta http-equiv=\"x-ua-compatible\" content=\"IE=11\" >");
            sb.Append("<meta http-equiv=\"x-ua-compatible\" content=\"IE=10\" >");
            sb.Append("</head><body>");


            //Title
            String csvFileFormat = GeneralUI.Properties.strings.GlobalStrings.csv_file_format;
            sb.Append($"<h1>{System.Web.HttpUtility.HtmlEncode(csvFileFormat)}</h1>");

            //Content Table
            sb.Append("<table id=\"customers\">");


            String sampleLocalNumber = GeneralUI.Properties.strings.GlobalStrings.sample_local_number;
            String sampleInternationalNumber = GeneralUI.Properties.strings.GlobalStrings.sample_international_number;
            // The format string takes the international sample as {0} and the local sample as {1}.
            String csvFileFormatContentMessage1 = string.Format(GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_message1_format, sampleInternationalNumber, sampleLocalNumber);
            // Encoding happens after formatting, so characters such as < or & in either sample
            // number show as text.
            sb.Append($"<tr><td><h2>{System.Web.HttpUtility.HtmlEncode(GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_title1)}</h2>{System.Web.HttpUtility.HtmlEncode(csvFileFormatContentMessage1)}</td></tr>");



            String csvFileFormatContentMessage2 = GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_message2;
            String csvFileFormatContentTitle2 = GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_title2;
            sb.Append($"<tr><td><h2>{System.Web.HttpUtility.HtmlEncode(csvFileFormatContentTitle2)}</h2>{System.Web.HttpUtility.HtmlEncode(csvFileFormatContentMessage2)}</td></tr>");

            String csvFileFormatContentMessage3 = GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_message3;
            String csvFileFormatContentTitle3 = GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_title3;
            sb.Append($"<tr><td><h2>{System.Web.HttpUtility.HtmlEncode(csvFileFormatContentTitle3)}</h2>{System.Web.HttpUtility.HtmlEncode(csvFileFormatContentMessage3)}</td></tr>");


            sb.Append($"<tr><td><h2>{System.Web.HttpUtility.HtmlEncode(GeneralUI.Properties.strings.GlobalStrings.csv_file_format_content_title4)}</h2>");
            // The bordered white box frames the mock window and the sample content together; it
            // closes after the content below.
            sb.Append("<div style=\"background-color: white; border: 1px;border-color: black;border-style:solid;width: 100%\">");
            // A 40 pixel grey bar forms the title strip of the window.
            sb.Append("<svg height=\"40\" width=\"100%\" xmlns=\"http://www.w3.org/2000/svg\"><g> <rect width=\"100%\" height=\"40\"");
            sb.Append(" style=\"fill:rgb(220,220,220);stroke-width:1;stroke:rgb(0,0,0)\" /></g>");
            // Three small circles at x 20, 40 and 60 imitate window buttons.
            sb.Append(" <g> <circle cx=\"20\" cy=\"20\" r=\"7\" stroke=\"black\" stroke-width=\"0\" fill=\"red\" />");
            sb.Append(" <circle cx=\"40\" cy=\"20\" r=\"7\" stroke=\"black\" stroke-width=\"0\" fill=\"yellow\" />");
            sb.Append(" <circle cx=\"60\" cy=\"20\" r=\"7\" stroke=\"black\" stroke-width=\"0\" fill=\"green\" />");
            sb.Append(" <text x=\"160\" y=\"25\" fill=\"black\">phone.csv</text>");
            // A nested 20 by 20 SVG at x 140 draws a document icon beside the file name; its path
            // is laid out in a 1000 unit box and flipped vertically by the transform.
            sb.Append(" <g> <svg version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"140px\" y=\"10px\" width=\"20\" height=\"20\" viewBox=\"0 0 1000 1000\" enable-background=\"new 0 0 1000 1000\" xml:space=\"preserve\" ><g><g transform=\"matrix(1 0 0 -1 0 480)\"><path d=\"M545.9,470H209.1c-16.6,0-30.9-6.1-43.1-18.2s-18.2-26.5-18.2-43.1v-857.5c0-16.6,6.1-30.9,18.2-43.1c12.1-12.1,26.5-18.2,43.1-18.2h581.9c16.6,0,30.9,6.1,43.1,18.2c12.1,12.1,18.2,26.5,18.2,43.1v612.5L545.9,470z M790.9,138.9v-5.7H515.3v275.6h5.7L790.9,138.9z M209.1-448.8v857.5h245V71.9h336.9v-520.6H209.1z\"/></g></g></svg></g>");
            sb.Append("</g></svg>");


            // The \r\n branch is tried first, so a Windows line ending counts as one break:
            // "a\r\nb\nc" becomes "a</br>b</br>c".
            String content = Regex.Replace(GeneralUI.Properties.strings.GlobalStrings.sample_csv_content, @"\r\n|\n|\r", "</br>");
            // This content is not HTML-encoded, unlike the rows above, so the break tags take
            // effect.
            sb.Append($"<div>{content}</div>");
            sb.Append("</div>");
            sb.Append("</td></tr>");

            sb.Append("</table>");
            sb.Append("</body></html>");

            return sb.ToString();
        }

        
    }
}
