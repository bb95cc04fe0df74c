/*
 * Fills an embedded PDF template with 1099-C records and either returns the filled document as an
 * in-memory stream or sends it through the renderer to print. Both public entry points follow the
 * same path: they filter the incoming objects down to I_1099_C items, turn each item into a list
 * of FieldData, group those lists into pages with FillFormsData, and apply each page to a Generate
 * built from the template. They differ only at the end. PrintToPDF saves to one temporary file and
 * reads it back, while Print passes the files from SaveToFiles to Render.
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
    /// The attributes tag the class with the form type, tax year and PDF file name it handles.
    /// </summary>
    [FormType("1099-C")]
    [FormYear(2023)]
    [Print("5138_LCB-1099C-2023-FrVwng.pdf")]
    public class Print_5138_LCB_1099C_2023_FrVwng : IPrint
    {
        /// <summary>
        /// This is the manifest resource name of the embedded template. It must match exactly, or
        /// GetManifestResourceStream returns null.
        /// </summary>
        public const string RESOURCE_NAME = "0eb72fca-f9ea-4748-a2fa-b168f6d97db6";
        /// <summary>
        /// With one slot per page, each record gets its own page in both groupings, and every
        /// numbered field name gets the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Get a filtered list of operable forms from a heterogeneous list of forms.
        /// </summary>
        /// <param name="objects">Target forms list</param>
        /// <returns>Filtered list</returns>
        public List<I_1099_C> ExtractOperableItems(List<object> objects)
        {
            // Keeps only the objects whose runtime type implements I_1099_C and casts them,
            // keeping input order; all other objects are dropped without error. Every element must
            // be non-null, because GetType is called on it.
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

            // An empty list, or input with no 1099-C items, ends here with an exception, before
            // the template is opened or any temporary file is written.
            if (forms1099C.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> entries = new List<List<FieldData>>();
            foreach (var printable in forms1099C)
            {
                // One FieldData list per record, in the filtered input order, which decides the
                // page and slot each record lands in.
                entries.Add(printable.ToFieldData());
            }

            // The ScanOnly form kind selects the grouping in which a record fills every slot of
            // its own page; any other kind packs records into slots in order.
            List<List<FieldData>> formEntries = FillFormsData(entries, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ScanOnly, parameters.DefaultData);

            Stream template = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            // The draft and official flags are set once at construction, so they apply to every
            // page of the document.
            Generate generate = new Generate(template, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Official);

            foreach (List<FieldData> formEntry in formEntries)
            {
                generate.ApplyDataToPage(formEntry);
            }

            // Generate writes to a path, so the output goes through a temporary file. The file is
            // read fully into memory and then deleted, so the returned stream does not depend on
            // the disk.
            var tempFile = Path.GetTempFileName();
            generate.Save(tempFile);
            var stream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Rewinds the stream so callers can read from the start without seeking.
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

            // Up to here the steps match PrintToPDF. Here the saved file paths, plus the
            // pre-printed position and size offsets, go to Render, which prints them.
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
            // Each record gets its own page, with its fields cloned once per slot. With one slot,
            // a field named X# becomes X#1.
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> entry in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int j = 1; j <= numberOfFormsPerPage; ++j)
                    {
                        foreach (FieldData d in entry)
                        {
                            // Cloning is needed because the same entry is copied for each slot.
                            // Renaming the original would turn a second copy into X#12 instead of
                            // X#2.
                            FieldData newData = d.Clone();
                            if (newData.Name.Contains("#"))
                                newData.Name += j;
                            page.Add(newData);
                        }
                        // In this branch the whole defaultData list is added after every slot
                        // copy, with no filtering by slot.
                        if (defaultData.Count > 0)
                            page.AddRange(defaultData);
                    }
                    result.Add(page);
                }
            }
            else
            {
                // formNo is the 1-based slot that the next record fills on the current page.
                int formNo = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> entry in data)
                {
                    foreach (FieldData d in entry)
                    {
                        FieldData newData = d.Clone();
                        // Only names containing # get the slot number appended. Other names are
                        // copied unchanged.
                        if (newData.Name.Contains("#"))
                            newData.Name += formNo;
                        page.Add(newData);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Only defaults whose name ends with the slot number are kept. For
                        // example, slot 1 takes Y1 but not Y2, and it also takes Y11, since that
                        // name ends in 1.
                        var filtered = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        page.AddRange(filtered);
                    }

                    // Once the last slot is filled the page is closed. With FORMS_PER_PAGE 1 this
                    // happens after every record.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(page);
                        // Set to 0 because the increment below brings it back to 1 for the next
                        // page.
                        formNo = 0;
                        page = new List<FieldData>();
                    }

                    formNo++;
                }
                // Keeps a partly filled last page. This can only happen when the record count is
                // not a multiple of the slots per page.
                if (page.Count > 0)
                    result.Add(page);
            }
            return result;
        }
    }
}
