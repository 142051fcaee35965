// Stand-in for the NReco.PdfGenerator package (not served here): it hands the HTML to Debian's
// wkhtmltopdf program, the same engine the package wraps, and returns the PDF it writes.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        /// <summary>Returns the bytes of a PDF made from the HTML document; a failure throws.</summary>
        public byte[] GeneratePdf(string htmlContent)
        {
            string folder = Path.Combine(Path.GetTempPath(), "wkhtmltopdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string html = Path.Combine(folder, "page.html");
                string pdf = Path.Combine(folder, "page.pdf");
                File.WriteAllText(html, htmlContent);
                var start = new ProcessStartInfo("wkhtmltopdf", "--quiet --encoding utf-8 \"" + html + "\" \"" + pdf + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(start))
                {
                    string errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(pdf))
                        throw new Exception("wkhtmltopdf failed (exit code " + process.ExitCode + "): " + errors);
                }
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
