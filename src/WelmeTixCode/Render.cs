using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;
using Document = iTextSharp.text.Document;
using Rectangle = iTextSharp.text.Rectangle;

namespace WelmeTixCode
{
    /// <summary>
    /// Prints page files on pre-printed forms, moved and resized to meet the boxes on the paper.
    /// </summary>
    public class Render
    {
        private readonly List<string> paths;
        private readonly PointF offset;
        private readonly SizeF sizeOffset;

        /// <param name="paths">One-page PDF files, in order</param>
        /// <param name="offset">Moves each page right (X) and up (Y), in points</param>
        /// <param name="sizeOffset">Added to each page's width and height, in points</param>
        public Render(List<string> paths, PointF offset, SizeF sizeOffset)
        {
            this.paths = paths;
            this.offset = offset;
            this.sizeOffset = sizeOffset;
        }

        /// <summary>
        /// Sends the pages as one job to the system's printer with lp, then deletes the files.
        /// </summary>
        public void PrintPdf()
        {
            string output = Path.GetTempFileName();
            try
            {
                using (FileStream file = File.Create(output))
                {
                    Document document = new Document();
                    PdfWriter writer = PdfWriter.GetInstance(document, file);
                    foreach (string path in paths)
                    {
                        PdfReader reader = new PdfReader(File.ReadAllBytes(path));
                        Rectangle size = reader.GetPageSize(1);
                        document.SetPageSize(size);
                        if (document.IsOpen())
                            document.NewPage();
                        else
                            document.Open();
                        float scaleX = (size.Width + sizeOffset.Width) / size.Width;
                        float scaleY = (size.Height + sizeOffset.Height) / size.Height;
                        writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, 1), scaleX, 0, 0, scaleY, offset.X, offset.Y);
                    }
                    document.Close();
                }

                ProcessStartInfo lp = new ProcessStartInfo("lp", output) { RedirectStandardError = true };
                using (Process process = Process.Start(lp))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new Exception(error);
                }
            }
            finally
            {
                paths.ForEach(File.Delete);
                File.Delete(output);
            }
        }
    }
}
