// Stand-in for the DinkToPdf library (not served here): only the members the outstanding report
// calls. The converter writes the HTML to a temporary file and runs Debian's wkhtmltopdf.
using System.Diagnostics;
using DinkToPdf.Contracts;

namespace DinkToPdf.Contracts
{
    public interface IConverter
    {
        byte[] Convert(HtmlToPdfDocument document);
    }
}

namespace DinkToPdf
{
    public enum PaperKind { A4, A3, A5, Letter, Legal }

    public enum Orientation { Portrait, Landscape }

    public class GlobalSettings
    {
        public PaperKind PaperSize { get; set; } = PaperKind.A4;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class ObjectSettings
    {
        public string? HtmlContent { get; set; }
    }

    public class HtmlToPdfDocument
    {
        public GlobalSettings GlobalSettings { get; set; } = new();
        public List<ObjectSettings> Objects { get; } = new();
    }

    /// <summary>Runs the wkhtmltopdf program once per document and returns the PDF bytes.</summary>
    public class WkHtmlToPdfConverter : IConverter
    {
        /// <summary>
        /// Unlike DinkToPdf's converters, which call the native wkhtmltox library in-process, this
        /// starts a wkhtmltopdf process per document, passes only page size, orientation and the
        /// HTML pages, and throws if no output file appears.
        /// </summary>
        public byte[] Convert(HtmlToPdfDocument document)
        {
            var dir = Directory.CreateTempSubdirectory("pdf");
            try
            {
                var args = new List<string>
                {
                    "--quiet", "--page-size", document.GlobalSettings.PaperSize.ToString(),
                    "--orientation", document.GlobalSettings.Orientation.ToString()
                };
                for (var i = 0; i < document.Objects.Count; i++)
                {
                    var page = Path.Combine(dir.FullName, $"page{i}.html");
                    File.WriteAllText(page, document.Objects[i].HtmlContent ?? string.Empty);
                    args.Add(page);
                }
                var output = Path.Combine(dir.FullName, "out.pdf");
                args.Add(output);

                var start = new ProcessStartInfo("wkhtmltopdf") { RedirectStandardError = true };
                foreach (var arg in args) start.ArgumentList.Add(arg);
                using var process = Process.Start(start)!;
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (!File.Exists(output))
                    throw new InvalidOperationException("wkhtmltopdf failed: " + error);
                return File.ReadAllBytes(output);
            }
            finally
            {
                dir.Delete(true);
            }
        }
    }
}
