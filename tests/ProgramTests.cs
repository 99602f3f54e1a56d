/*
 * Runs the rxdevexpdf entry point in-process and checks its console output and the text of the
 * PDFs it writes. Run captures Console.Out in a fresh StringWriter per call, and Convert feeds a
 * sample from the data folder, then reads output.pdf back through pdftotext.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace rxdevexpdf.Tests
{
    public class ProgramTests
    {
        private static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Assembly.Load("rxdevexpdf").EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        private static string Convert(string extension)
        {
            Run("../../../data/sample." + extension, "output.pdf");
            ProcessStartInfo info = new ProcessStartInfo("pdftotext", new[] { "output.pdf", "-" }) { RedirectStandardOutput = true };
            // Collapsing every whitespace run to one space makes layout irrelevant, so text split
            // over lines such as "KEPT-A", newline, "KEPT-B" compares as "KEPT-A KEPT-B".
            return Regex.Replace(Process.Start(info).StandardOutput.ReadToEnd(), @"\s+", " ").Trim();
        }

        [Fact]
        public void FewerThanTwoArgumentsPrintTheUsageLine()
        {
            Assert.Equal("Usage: rxdevexpdf.exe inputfile outputfile\n", Run("input.docx"));
        }

        [Fact]
        public void AnyOtherExtensionWritesAndPrintsNothing()
        {
            Assert.Empty(Run("input.txt", "other.pdf"));
            Assert.False(File.Exists("other.pdf"));
        }

        [Fact]
        public void DocumentsBecomeUncompressedPdfsOverAnExistingFile()
        {
            foreach (string extension in new[] { "doc", "odt", "RTF", "docx" })
            {
                // A 100000-character file ending in FlateDecode must be replaced whole, since any
                // leftover tail would fail the DoesNotContain check below.
                File.WriteAllText("output.pdf", new string('x', 100000) + "FlateDecode");
                Assert.Equal("Hello document", Convert(extension));
                Assert.DoesNotContain("FlateDecode", File.ReadAllText("output.pdf"));
            }
        }

        [Fact]
        public void XlsxLosesTheNamedTextBoxesOnly()
        {
            Assert.Equal("KEPT-A KEPT-B KEPT-C KEPT-D KEPT-E", Convert("xlsx"));
            Assert.Equal("KEPT-A KEPT-B", Convert("onesheet.xlsx"));
        }

        [Fact]
        public void XlsmAndXlsKeepEveryShape()
        {
            // The GONE shapes appear here because these formats keep every shape, in the order
            // pdftotext reads them.
            string everyShape = "GONE-A GONE-B KEPT-A KEPT-B KEPT-C GONE-C KEPT-D KEPT-E";
            Assert.Equal(everyShape, Convert("xlsm"));
            Assert.Equal(everyShape, Convert("xls"));
        }
    }
}
