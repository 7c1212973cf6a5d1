// Stand-in for the fax web service (see FaxWebServiceApp.cs): the files it hands out, made in
// code: blank placeholder PNG images (cover page previews, the sign-in picture) and the
// transmission report, a PDF made from the posted HTML's text with PDFsharp.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace FaxWebService
{
    internal static class StandInFiles
    {
        /// <summary>
        /// A white 8-bit greyscale PNG of the given size.
        /// </summary>
        public static byte[] BlankPng(int width, int height)
        {
            byte[] raw = new byte[(width + 1) * height];
            for (int y = 0; y < height; y++)
            {
                // Filter byte 0, then white pixels.
                Array.Fill(raw, (byte)255, y * (width + 1) + 1, width);
            }
            MemoryStream idat = new MemoryStream();
            using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 0; // greyscale
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            png.Write(length);
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)~crc);
            png.Write(crcBytes);
        }

        static readonly object fontLock = new object();
        static bool fontReady;

        /// <summary>
        /// A PDF of the HTML's text, one line per paragraph, row or break, wrapped to the page.
        /// Without any TrueType font on the machine the pages carry no text.
        /// </summary>
        public static byte[] PdfFromHtml(string html)
        {
            string text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</(p|div|tr|li|h[1-6]|table)>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "</t[dh]>", "  ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n').Select(l => Regex.Replace(l, "[ \\t\\r]+", " ").Trim()).Where(l => l.Length > 0))
            {
                for (int i = 0; i < line.Length; i += 90)
                {
                    lines.Add(line.Substring(i, Math.Min(90, line.Length - i)));
                }
            }
            bool haveFont = SetUpFont();
            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = "Transmission Report";
                int index = 0;
                do
                {
                    PdfPage page = document.AddPage();
                    if (haveFont)
                    {
                        using (XGraphics gfx = XGraphics.FromPdfPage(page))
                        {
                            XFont font = new XFont(StandInFontResolver.Family, 10);
                            for (double y = 50; index < lines.Count && y < page.Height.Point - 50; y += 14, index++)
                            {
                                gfx.DrawString(lines[index], font, XBrushes.Black, new XPoint(40, y));
                            }
                        }
                    }
                    else
                    {
                        index = lines.Count;
                    }
                }
                while (index < lines.Count);
                MemoryStream stream = new MemoryStream();
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        static bool SetUpFont()
        {
            lock (fontLock)
            {
                if (!fontReady && StandInFontResolver.FontBytes != null)
                {
                    if (GlobalFontSettings.FontResolver == null)
                    {
                        GlobalFontSettings.FontResolver = new StandInFontResolver();
                    }
                    fontReady = GlobalFontSettings.FontResolver is StandInFontResolver;
                }
                return fontReady;
            }
        }
    }

    /// <summary>
    /// Resolves every face to the first TrueType font found on the machine.
    /// </summary>
    internal class StandInFontResolver : IFontResolver
    {
        public const string Family = "StandInReport";

        public static readonly byte[] FontBytes = Find();

        static byte[] Find()
        {
            string[] known = new string[]
            {
                "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
                "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
            };
            string path = known.FirstOrDefault(File.Exists);
            foreach (string dir in new string[] { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
            {
                if (path == null && dir.Length > 0 && Directory.Exists(dir))
                {
                    path = Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories).FirstOrDefault();
                }
            }
            return path == null ? null : File.ReadAllBytes(path);
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(Family);
        }

        public byte[] GetFont(string faceName)
        {
            return FontBytes;
        }
    }
}
