/*
 * Writes 1099-C record data into an embedded single-slot PDF template and either returns the
 * filled document in memory or prints it through Render. The two public methods share one
 * pipeline. They take the I_1099_C items out of a mixed object list, turn each into FieldData, and
 * group those lists into pages with FillFormsData. Each page is then applied, in order, to a
 * Generate created from the template. The pipeline ends with a temporary-file round trip in
 * PrintToPDF and with SaveToFiles plus Render in Print.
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
    /// The attributes record the form type, tax year and PDF file name for this class.
    /// </summary>
    [FormType("1099-C")]
    [FormYear(2023)]
    [Print("5139_LCC-1099C-Backer-2023-FrVwng.pdf")]
    public class Print_5139_LCC_1099C_Backer_2023_FrVwng : IPrint
    {
        /// <summary>
        /// Names the embedded template resource. An exact match is needed, since
        /// GetManifestResourceStream returns null for an unknown name.
        /// </summary>
        public const string RESOURCE_NAME = "93442e2f-faac-4c31-901e-59308a127e02";
        /// <summary>
        /// One slot per page, so each record produces exactly one page, and numbered field names
        /// all take the suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Get a filtered list of operable forms from a heterogeneous list of forms.
        /// </summary>
        /// <param name="objects">Target forms list</param>
        /// <returns>Filtered list</returns>
        public List<I_1099_C> ExtractOperableItems(List<object> objects)
        {
            // Keeps the objects that implement I_1099_C, in order, and silently drops the others.
            // Each element is asked for its GetType, so none may be null.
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

            // Throws when no 1099-C item is found, so nothing is generated or written to disk for
            // such input.
            if (forms1099C.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> entries = new List<List<FieldData>>();
            foreach (var printable in forms1099C)
            {
                // One FieldData list per record; the list order decides page order.
                entries.Add(printable.ToFieldData());
            }

            // ScanOnly means each record fills every slot of its own page. Other kinds place
            // records into slots one after another.
            List<List<FieldData>> formEntries = FillFormsData(entries, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.ScanOnly, parameters.DefaultData);

            Stream template = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            // The generator gets the draft and official flags once, and they hold for every page.
            Generate generate = new Generate(template, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Official);

            foreach (List<FieldData> formEntry in formEntries)
            {
                generate.ApplyDataToPage(formEntry);
            }

            // Saves through a temporary file because Generate takes a path, then loads the bytes
            // into memory and deletes the file, so the stream outlives it.
            var tempFile = Path.GetTempFileName();
            generate.Save(tempFile);
            var stream = new MemoryStream(File.ReadAllBytes(tempFile));
            // Rewound so the caller starts reading at the first byte.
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

            // Ends differently from PrintToPDF: the generator's file paths and the pre-printed
            // position and size offsets are handed to Render, which prints them.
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
            // In this branch a page holds one record, cloned into each slot. With FORMS_PER_PAGE 1
            // there is one copy, so a name like X# becomes X#1.
            if (sameRecipientPerPage)
            {
                foreach (List<FieldData> entry in data)
                {
                    List<FieldData> page = new List<FieldData>();
                    for (int j = 1; j <= numberOfFormsPerPage; ++j)
                    {
                        foreach (FieldData d in entry)
                        {
                            // Cloning matters because the same entry is reused for each slot.
                            // Changing the original would give a later copy X#12 rather than X#2.
                            FieldData newData = d.Clone();
                            if (newData.Name.Contains("#"))
                                newData.Name += j;
                            page.Add(newData);
                        }
                        // Appends the full defaultData list after each copy, with no match on slot
                        // number.
                        if (defaultData.Count > 0)
                            page.AddRange(defaultData);
                    }
                    result.Add(page);
                }
            }
            else
            {
                // formNo holds the 1-based slot for the next record on the page being built.
                int formNo = 1;
                List<FieldData> page = new List<FieldData>();
                foreach (List<FieldData> entry in data)
                {
                    foreach (FieldData d in entry)
                    {
                        FieldData newData = d.Clone();
                        // Appends the slot number only to names that contain #. Other names are
                        // copied unchanged.
                        if (newData.Name.Contains("#"))
                            newData.Name += formNo;
                        page.Add(newData);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Picks only defaults whose name ends with the slot number's text. For
                        // slot 1, V1 and V31 both qualify, and V2 does not.
                        var filtered = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        page.AddRange(filtered);
                    }

                    // Closes the page once its last slot is used. With FORMS_PER_PAGE 1 that is
                    // after every record.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        result.Add(page);
                        // Zero here, because the increment that follows sets slot 1 for the next
                        // page.
                        formNo = 0;
                        page = new List<FieldData>();
                    }

                    formNo++;
                }
                // Adds the remaining page if it holds fields, so that records left over in an
                // unfilled page are still printed.
                if (page.Count > 0)
                    result.Add(page);
            }
            return result;
        }
    }
}
