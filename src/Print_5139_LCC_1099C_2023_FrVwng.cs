/*
 * Fills an embedded one-slot PDF template with 1099-C records, returning the result either as a
 * memory stream or through the print renderer. Both public methods filter the input to I_1099_C
 * items, convert each one to a FieldData list, and group the lists into pages with FillFormsData.
 * They then apply every page, in order, to one Generate built from the template. PrintToPDF
 * returns the saved file's bytes after deleting it, and Print sends the files from SaveToFiles to
 * Render together with pre-printed offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WelmeTixCode;
using WelmeTixInterfaces;
using WelmeTixInterfaces.Forms2023;
using static WelmeTixCode.FormHelpers;

namespace LanviLor.Forms2023
{
    /// <summary>
    /// The attributes tag the class with the form type, tax year and PDF file name it serves.
    /// </summary>
    [FormType("1099-C")]
    [FormYear(2023)]
    [Print("5139_LCC-1099C-2023-FrVwng.pdf")]
    public class Print_5139_LCC_1099C_2023_FrVwng : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. GetManifestResourceStream returns null
        /// when no resource has this exact name.
        /// </summary>
        public const string RESOURCE_NAME = "c8291d08-36b4-475c-9303-a5d30fab592d";
        /// <summary>
        /// One slot per page, so every record is placed on its own page whichever grouping is
        /// chosen.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Get a filtered list of operable forms from a heterogeneous list of forms.
        /// </summary>
        /// <param name="objects">Target forms list</param>
        /// <returns>Filtered list</returns>
        public List<I_1099_C> ExtractOperableItems(List<object> objects)
        {
            // Keeps, in input order, the objects whose runtime type implements I_1099_C and casts
            // them. Objects of other types are skipped without error, but a null element would
            // fail at GetType.
            return objects
                .Where(q => typeof(I_1099_C).IsAssignableFrom(q.GetType()))
                .Select(q => (I_1099_C)q)
                .ToList();
        }

        /// <summary>
        /// Print form to MemoryStream
        /// </summary>
        /// <param name="forms">List of all forms</param>
        /// <param name="parameters">Print parameters</param>
        /// <returns>A MemoryStream containing the printed document.</returns>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_C> forms1099C = ExtractOperableItems(forms);

            // Rejects input that yields no 1099-C items, before the template stream is opened or a
            // temporary file is created.
            if (forms1099C.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> entries = new List<List<FieldData>>();
            foreach (var printable in forms1099C)
            {
                // Builds one FieldData list per record, in the same order as the filtered input.
                entries.Add(printable.ToFieldData());
            }

            // A ScanOnly form kind selects the per-record copy grouping. Any other kind fills
            // slots in order.
            List<List<FieldData>> formEntries = FillFormsData(entries, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ScanOnly, parameters.DefaultData);

            Stream template = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            // Draft and official flags are given once, at construction, and cover all pages.
            Generate generate = new Generate(template, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Official);

            foreach (List<FieldData> formEntry in formEntries)
            {
                generate.ApplyDataToPage(formEntry);
            }

            // Because Generate saves to a file path, the document is written to a temporary file,
            // copied into memory, and the file is then removed.
            var tempFile = Path.GetTempFileName();
            generate.Save(tempFile);
            var stream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Position 0 lets the caller read immediately from the beginning.
            stream.Position = 0;
            File.Delete(tempFile);

            return stream;
        }


        /// <summary>
        /// Print form using XFA File
        /// </summary>
        /// <param name="forms">List of all forms</param>
        /// <param name="parameters">Print parameters</param>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<I_1099_C> forms1099C = ExtractOperableItems(forms);

            if (forms1099C.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> entries = new List<List<FieldData>>();
            foreach (var printable in forms1099C)
            {
                entries.Add(printable.ToFieldData());
            }

            List<List<FieldData>> formEntries = FillFormsData(entries, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ScanOnly, parameters.DefaultData);

            Stream template = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            Generate generate = new Generate(template, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Official);

            foreach (List<FieldData> formEntry in formEntries)
            {
                generate.ApplyDataToPage(formEntry);
            }

            // Instead of one file, the generator's saved file paths go to Render with the
            // pre-printed position and size offsets, and Render prints them.
            List<string> tempPaths = generate.SaveToFiles();
            Render render = new Render(tempPaths, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// FormData entries are organized how each form entries should be with parameter numberOfFormsPerPage and sameRecipientPerPage
        /// </summary>
        /// <param name="data">List of entries. Each entry is the list of FormsData</param>
        /// <param name="numberOfFormsPerPage">Number of forms per page e.g. 2 for same recipient 2, 4</param>
        /// <param name="sameRecipientPerPage">
        /// If true, Copy A and Copy B goes to one recipient by page. Otherwise, Copy A and Copy B goes to different recipients  
        /// </param>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            List<List<FieldData>> result = new List<List<FieldData>>();
            // Copy grouping: each record fills every slot of its own page. With one slot, a name
            // like X# gets the single suffix 1.
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> entry in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int j = 1; j <= numberOfFormsPerPage; ++j)
                    {
                        foreach (FieldData d in entry)
                        {
                            // Each copy is cloned, so renaming does not change the entry that is
                            // reused for the next slot; otherwise suffixes would pile up, as in
                            // X#12.
                            FieldData newData = d.Clone();
                            if (newData.Name.Contains("#"))
                                newData.Name += j;
                            page.Add(newData);
                        }
                        // All of defaultData is appended after each slot copy, without filtering
                        // by slot.
                        if (defaultData.Count > 0)
                            page.AddRange(defaultData);
                    }
                    result.Add(page);
                }
            }
            else
            {
                // formNo tracks the 1-based slot that the next record fills.
                int formNo = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> entry in data)
                {
                    foreach (FieldData d in entry)
                    {
                        FieldData newData = d.Clone();
                        // Names containing # get the slot number appended. Other names pass
                        // through unchanged.
                        if (newData.Name.Contains("#"))
                            newData.Name += formNo;
                        page.Add(newData);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Only defaults whose name ends with the slot's digits are added. With one
                        // slot that means names ending in 1, such as W1 or W21.
                        var filtered = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        page.AddRange(filtered);
                    }

                    // With one slot per page, this check succeeds after every record, so each
                    // record becomes its own page.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(page);
                        // Set to 0 so the increment below restores slot 1 for the next page.
                        formNo = 0;
                        page = new List<FieldData>();
                    }

                    formNo++;
                }
                // Keeps an unfinished last page. With one slot per page the previous check always
                // empties the page first, so this adds nothing unless FORMS_PER_PAGE is larger.
                if (page.Count > 0)
                    result.Add(page);
            }
            return result;
        }
    }
}
