/*
 * Converts one document to PDF from the command line. The lower-cased extension of the first
 * argument picks a DevExpress engine: word-processing formats go through a rich-text server with
 * uncompressed, highest-JPEG-quality export, and spreadsheet formats are loaded into a workbook in
 * an explicit format, then exported. For .xlsx input, matching text-box shapes are deleted before
 * export. Any other extension writes nothing and prints nothing.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraPrinting;
using System.IO;
using System.Linq;
using DevExpress.Spreadsheet;
using System;
using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

namespace rxdevexpdf
{
    class Program
    {
        static void Main(string[] args)
        {
            // Both the input and output paths are required, and any extra arguments are ignored.
            if (args.Count() < 2)
            {
                Console.WriteLine("Usage: rxdevexpdf.exe inputfile outputfile");
                return;
            }
            string infilename = args[0];
            string outfilename = args[1];
            string extention = Path.GetExtension(infilename);
            // Lowering makes the match case-insensitive, so "Report.DOCX" yields ".docx" and takes
            // the first branch.
            extention = extention.ToLower();
            if (extention.CompareTo(".doc") == 0 ||
                extention.CompareTo(".odt") == 0 ||
                extention.CompareTo(".rtf") == 0 ||
                extention.CompareTo(".docx") == 0)
            {
                using (RichEditDocumentServer server = new RichEditDocumentServer())
                {
                    server.LoadDocument(infilename);
                    PdfExportOptions pdfOptions = new PdfExportOptions();
                    pdfOptions.Compressed = false;
                    pdfOptions.ImageQuality = PdfJpegImageQuality.Highest;
                    // FileMode.Create overwrites an existing output file.
                    using (FileStream pdfFileStream = new FileStream(outfilename, FileMode.Create))
                    {
                        server.ExportToPdf(pdfFileStream, pdfOptions);
                    }
                }
            }
            else if (extention.CompareTo(".xlsx") == 0)
            {
                using (Workbook server = new Workbook())
                {
                    server.LoadDocument(infilename, DocumentFormat.Xlsx);

                    //removing textbox shapes
                    for (int i = server.Worksheets.Count > 2 ? server.Worksheets[2].Shapes.Count - 1 : -1; i >= 0; i--) {
                        var shape = server.Worksheets[2].Shapes[i];
                        if (shape.ShapeType == ShapeType.TextBox && shape.Name == "Text Box 1857")
                        {
                            server.Worksheets[2].Shapes.RemoveAt(i);
                        }
                    }
                    

                    //removing textbox shapes
                    var worksheet = server.Worksheets[0];
                    // This also iterates backward, so each removal shifts only indexes already
                    // visited.
                    for (int i = worksheet.Shapes.Count - 1; i >= 0; i--)
                    {
                        var shape = worksheet.Shapes[i];
                        if (shape.ShapeType == ShapeType.TextBox && shape.Name.StartsWith("Text Box"))
                        {
                            worksheet.Shapes.RemoveAt(i);
                        }
                    }


                    // Export comes after both removal passes, so the deleted shapes never reach
                    // the PDF.
                    server.ExportToPdf(outfilename);
                }
            }
            else if (extention.CompareTo(".xlsm") == 0)
            {
                using (Workbook server = new Workbook())
                {
                    // .xlsm and .xls files are exported as loaded, with no shape removal.
                    server.LoadDocument(infilename, DocumentFormat.Xlsm);
                    server.ExportToPdf(outfilename);
                }
            }
            else if (extention.CompareTo(".xls") == 0)
            {
                using (Workbook server = new Workbook())
                {
                    server.LoadDocument(infilename, DocumentFormat.Xls);
                    server.ExportToPdf(outfilename);
                }
            }
        }
    }
}
