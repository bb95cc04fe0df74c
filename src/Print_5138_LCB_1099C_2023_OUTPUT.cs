/*
 * Produces a filled 1099-C document from an embedded PDF template that holds three form slots per
 * page, either as a returned memory stream or as printed output. Each public method filters the
 * input to I_1099_C items, converts every item to a FieldData list, and lets FillFormsData group
 * those lists into pages of three slots. Each page is then applied, in order, to a single Generate
 * built from the template. PrintToPDF reads the saved result back through a temporary file, while
 * Print passes the files from SaveToFiles to Render along with pre-printed offsets.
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
    /// The attributes mark the form type, tax year and PDF file name this class handles.
    /// </summary>
    [FormType("1099-C")]
    [FormYear(2023)]
    [Print("5138_LCB-1099C-2023-OUTPUT.pdf")]
    public class Print_5138_LCB_1099C_2023_OUTPUT : IPrint
    {
        /// <summary>
        /// This is the embedded template's manifest resource name. A mismatch makes
        /// GetManifestResourceStream return null.
        /// </summary>
        public const string RESOURCE_NAME = "4a6059e6-ab03-4f60-b0bc-db7034dbb4c2";
        /// <summary>
        /// Three slots per page. In the default grouping, seven records give pages of 3, 3 and 1;
        /// in the ScanOnly grouping, each record is repeated in all three slots of its page.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        /// <summary>
        /// Get a filtered list of operable forms from a heterogeneous list of forms.
        /// </summary>
        /// <param name="objects">Target forms list</param>
        /// <returns>Filtered list</returns>
        public List<I_1099_C> ExtractOperableItems(List<object> objects)
        {
            // Filters by runtime type, keeping only objects that implement I_1099_C, in their
            // original order, and silently skipping the rest. A null element would fail at
            // GetType.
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

            // Stops with an exception when nothing printable remains, before any resource is
            // opened or any file is written.
            if (forms1099C.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> entries = new List<List<FieldData>>();
            foreach (var printable in forms1099C)
            {
                // Record order here fixes slot order: the first three records share page one in
                // slots 1, 2 and 3.
                entries.Add(printable.ToFieldData());
            }

            // ScanOnly selects the grouping in which one record fills every slot on its own page.
            // Otherwise records are packed three to a page.
            List<List<FieldData>> formEntries = FillFormsData(entries, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ScanOnly, parameters.DefaultData);

            Stream template = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            // The draft and official settings are fixed for the whole document when the generator
            // is created.
            Generate generate = new Generate(template, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Official);

            foreach (List<FieldData> formEntry in formEntries)
            {
                generate.ApplyDataToPage(formEntry);
            }

            // Output goes through a temporary file because Generate saves to a path. The file is
            // read into memory and deleted, so only the stream remains.
            var tempFile = Path.GetTempFileName();
            generate.Save(tempFile);
            var stream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Makes sure the caller reads from the first byte.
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

            // The steps before this match PrintToPDF. Here the saved files and the pre-printed
            // position and size offsets go to Render, which prints them.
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
            // One page per record, with the record's fields cloned once per slot. With three
            // slots, a field named X# appears as X#1, X#2 and X#3.
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> entry in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int j = 1; j <= numberOfFormsPerPage; ++j)
                    {
                        foreach (FieldData d in entry)
                        {
                            // Cloning keeps each copy separate. Appending to the shared original
                            // would build X#1, then X#12, then X#123.
                            FieldData newData = d.Clone();
                            if (newData.Name.Contains("#"))
                                newData.Name += j;
                            page.Add(newData);
                        }
                        // Here all of defaultData is added after each of the three copies, so the
                        // same default fields appear three times on one page.
                        if (defaultData.Count > 0)
                            page.AddRange(defaultData);
                    }
                    result.Add(page);
                }
            }
            else
            {
                // formNo is the 1-based slot (1 to 3) that the next record takes on the current
                // page.
                int formNo = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> entry in data)
                {
                    foreach (FieldData d in entry)
                    {
                        FieldData newData = d.Clone();
                        // Only names containing # get the slot number appended. For a fourth
                        // record, formNo has wrapped to 1, giving X#1 on a new page.
                        if (newData.Name.Contains("#"))
                            newData.Name += formNo;
                        page.Add(newData);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Only defaults whose name ends in the current slot number are kept. For
                        // example, slot 2 takes Z2 and Z12 but not Z3.
                        var filtered = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        page.AddRange(filtered);
                    }

                    // Closes the page after slot 3. Records 3, 6 and 9 each finish a page.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(page);
                        // Reset to 0 so the increment below starts the next page at slot 1.
                        formNo = 0;
                        page = new List<FieldData>();
                    }

                    formNo++;
                }
                // Adds a partial last page, such as the single-record page left by seven records,
                // so trailing records are not lost.
                if (page.Count > 0)
                    result.Add(page);
            }
            return result;
        }
    }
}
