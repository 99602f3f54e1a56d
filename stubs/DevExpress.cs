// Stand-in for the DevExpress Office File API: LibreOffice renders the PDFs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using Packaging = DocumentFormat.OpenXml.Packaging;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Xml = DocumentFormat.OpenXml;

namespace DevExpress.XtraPrinting
{
    public enum PdfJpegImageQuality { Highest = 100 }

    public class PdfExportOptions
    {
        public bool Compressed { get; set; } = true;
        public PdfJpegImageQuality ImageQuality { get; set; }
    }

    internal static class Soffice
    {
        internal static byte[] ToPdf(byte[] document, string extension, string filter = "pdf", bool compressed = true)
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                File.WriteAllBytes(dir + "/document" + extension, document);
                ProcessStartInfo info = new ProcessStartInfo("soffice", new[] { "-env:UserInstallation=file://" + dir,
                    "--headless", "--convert-to", filter, "--outdir", dir, dir + "/document" + extension });
                info.RedirectStandardOutput = info.RedirectStandardError = true;
                info.Environment["VCL_DEBUG_DISABLE_PDFCOMPRESSION"] = compressed ? null : "1";
                Process.Start(info).WaitForExit();
                return File.ReadAllBytes(dir + "/document.pdf");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

namespace DevExpress.XtraRichEdit
{
    public class RichEditDocumentServer : IDisposable
    {
        private byte[] document;
        private string extension;

        public void LoadDocument(string fileName)
        {
            document = File.ReadAllBytes(fileName);
            extension = Path.GetExtension(fileName);
        }

        public void ExportToPdf(Stream stream, PdfExportOptions options)
        {
            stream.Write(Soffice.ToPdf(document, extension, "pdf:writer_pdf_Export:{\"Quality\":{\"type\":\"long\",\"value\":\""
                + (int)options.ImageQuality + "\"}}", options.Compressed));
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike DevExpress, which releases the document the
        /// server holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Xlsx, Xlsm, Xls }

    public enum ShapeType { TextBox, Other }

    public class Shape
    {
        internal Xml.OpenXmlElement Anchor;

        public string Name => Anchor.Descendants<Xdr.NonVisualDrawingProperties>().First().Name;

        public ShapeType ShapeType => Anchor.GetFirstChild<Xdr.Shape>()?.NonVisualShapeProperties.NonVisualShapeDrawingProperties.TextBox?.Value == true
            ? ShapeType.TextBox : ShapeType.Other;
    }

    public class Worksheet
    {
        public List<Shape> Shapes { get; } = new List<Shape>();
    }

    public class Workbook : IDisposable
    {
        private MemoryStream document = new MemoryStream();
        private Packaging.SpreadsheetDocument package;
        private string extension;
        private List<Shape> shapes = new List<Shape>();

        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();

        public void LoadDocument(string fileName, DocumentFormat format)
        {
            extension = Path.GetExtension(fileName);
            document.Write(File.ReadAllBytes(fileName));
            // An .xls file gets no worksheets or shapes in this stub, so Worksheets stays empty,
            // unlike DevExpress, which loads the sheets of an XLS workbook too.
            if (format == DocumentFormat.Xls)
            {
                return;
            }
            package = Packaging.SpreadsheetDocument.Open(document, true);
            foreach (Xml.Spreadsheet.Sheet sheet in package.WorkbookPart.Workbook.Sheets)
            {
                Packaging.WorksheetPart part = package.WorkbookPart.GetPartById(sheet.Id) as Packaging.WorksheetPart;
                Worksheet worksheet = new Worksheet();
                worksheet.Shapes.AddRange(part?.DrawingsPart?.WorksheetDrawing.Select(anchor => new Shape { Anchor = anchor }) ?? new Shape[0]);
                shapes.AddRange(worksheet.Shapes);
                Worksheets.Add(worksheet);
            }
        }

        public void ExportToPdf(string fileName)
        {
            foreach (Shape shape in shapes.Except(Worksheets.SelectMany(worksheet => worksheet.Shapes)))
            {
                shape.Anchor.Remove();
            }
            package?.Save();
            File.WriteAllBytes(fileName, Soffice.ToPdf(document.ToArray(), extension));
        }

        public void Dispose()
        {
            package?.Dispose();
        }
    }
}
