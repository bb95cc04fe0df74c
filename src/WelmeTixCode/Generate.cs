using System.Collections.Generic;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using WelmeTixInterfaces;

namespace WelmeTixCode
{
    /// <summary>
    /// Builds pages from a PDF form template: each page is a fresh copy of the template's first
    /// page filled with one page's fields.
    /// </summary>
    public class Generate
    {
        private const float FONT_SIZE = 9;

        private readonly byte[] template;
        private readonly bool isDraft;
        private readonly bool isOfficial;
        private readonly List<byte[]> pages = new List<byte[]>();
        private readonly BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED);

        /// <param name="template">The template PDF</param>
        /// <param name="isDraft">Draws "DRAFT" over every page</param>
        /// <param name="isOfficial">Prints the values alone, for official pre-printed forms</param>
        public Generate(Stream template, bool isDraft, bool isOfficial)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                template.CopyTo(buffer);
                this.template = buffer.ToArray();
            }
            this.isDraft = isDraft;
            this.isOfficial = isOfficial;
        }

        /// <summary>
        /// Adds a page holding the fields' values. Names that the template lacks are passed over.
        /// </summary>
        public void ApplyDataToPage(List<FieldData> fields)
        {
            PdfReader reader = new PdfReader(template);
            Rectangle pageSize = reader.GetPageSize(1);
            MemoryStream output = new MemoryStream();

            if (isOfficial)
            {
                Document document = new Document(pageSize);
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                document.Open();
                PdfContentByte canvas = writer.DirectContent;
                foreach (FieldData field in fields)
                {
                    float[] positions = reader.AcroFields.GetFieldPositions(field.Name);
                    if (positions == null)
                        continue;
                    // Five numbers a widget: page, llx, lly, urx, ury.
                    float llx = positions[1], lly = positions[2], ury = positions[4];
                    canvas.BeginText();
                    canvas.SetFontAndSize(font, FONT_SIZE);
                    canvas.ShowTextAligned(Element.ALIGN_LEFT, field.Value, llx + 2, lly + (ury - lly - FONT_SIZE) / 2 + 2, 0);
                    canvas.EndText();
                }
                writer.PageEmpty = false;
                DrawDraft(canvas, pageSize);
                document.Close();
            }
            else
            {
                PdfStamper stamper = new PdfStamper(reader, output);
                foreach (FieldData field in fields)
                {
                    stamper.AcroFields.SetField(field.Name, field.Value);
                }
                stamper.FormFlattening = true;
                // Flattening leaves an empty AcroForm, which PdfCopy would refer to but not copy.
                reader.Catalog.Remove(PdfName.Acroform);
                DrawDraft(stamper.GetOverContent(1), pageSize);
                stamper.Close();
            }
            pages.Add(output.ToArray());
        }

        private void DrawDraft(PdfContentByte canvas, Rectangle pageSize)
        {
            if (!isDraft)
                return;
            canvas.BeginText();
            canvas.SetColorFill(BaseColor.LightGray);
            canvas.SetFontAndSize(font, 120);
            canvas.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", pageSize.Width / 2, pageSize.Height / 2, 45);
            canvas.EndText();
        }

        /// <summary>
        /// Saves all pages, in order, as one PDF.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream file = File.Create(path))
            {
                Document document = new Document();
                PdfCopy copy = new PdfCopy(document, file);
                document.Open();
                foreach (byte[] page in pages)
                {
                    copy.AddPage(copy.GetImportedPage(new PdfReader(page), 1));
                }
                document.Close();
            }
        }

        /// <summary>
        /// Saves each page as its own PDF file.
        /// </summary>
        /// <returns>The files' paths, in page order</returns>
        public List<string> SaveToFiles()
        {
            return pages.Select(page =>
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, page);
                return path;
            }).ToList();
        }
    }
}
