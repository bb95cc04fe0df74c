/*
 * Exercises the printer classes through IPrint. PDFs from PrintToPDF are read back with PdfPig and
 * checked for page counts, record text, slot defaults, draft and official modes and the
 * empty-input error. Print is run against a stub lp found through PATH, and its spooled job is
 * checked for the move and scale that Render applies. UseStubPrinter changes PATH and LP_SPOOL for
 * the whole process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LanviLor.Forms2023;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using WelmeTixData.Forms2023;
using WelmeTixInterfaces;
using Xunit;

public class PrinterTests
{
    /// <summary>
    /// Each printer type with the number of pages it is expected to make from the two records in
    /// Forms().
    /// </summary>
    public static TheoryData<Type, int> Printers => new TheoryData<Type, int>
    {
        { typeof(Print_5138_LCB_1099C_2023_FrVwng), 2 },
        { typeof(Print_5138_LCB_1099C_2023_OUTPUT), 1 },
        { typeof(Print_5139_LCC_1099C_2023_FrVwng), 2 },
        { typeof(Print_5139_LCC_1099C_Backer_2023_FrVwng), 2 },
    };

    /// <summary>
    /// The string is not a record; each printer is expected to skip it, leaving two records.
    /// </summary>
    private static List<object> Forms() => new List<object>
    {
        new _1099_C { DebtorName = "ALICE ADAMS", AmountOfDebtDischarged = 1500m },
        "NOT A FORM",
        new _1099_C { DebtorName = "BOB BROWN", DateOfIdentifiableEvent = new DateTime(2023, 6, 30) },
    };

    /// <summary>
    /// The stream is copied into memory first so that PdfPig gets the whole document as bytes.
    /// </summary>
    private static List<Page> Read(Stream pdf)
    {
        using var buffer = new MemoryStream();
        pdf.CopyTo(buffer);
        return PdfDocument.Open(buffer.ToArray()).GetPages().ToList();
    }

    /// <summary>
    /// Counts occurrences by splitting: "ABAB".Split("AB") gives three parts, so the count is 3 - 1
    /// = 2.
    /// </summary>
    private static int Count(Page page, string text) => page.Text.Split(text).Length - 1;

    [Theory]
    [MemberData(nameof(Printers))]
    public void PrintToPDF_PrintsEachRecord(Type printer, int pageCount)
    {
        var pages = Read(((IPrint)Activator.CreateInstance(printer)).PrintToPDF(Forms(), new PrintParameters()));

        Assert.Equal(pageCount, pages.Count);
        string text = string.Concat(pages.Select(p => p.Text));
        Assert.Contains("ALICE ADAMS", pages[0].Text);
        Assert.Contains("1500.00", pages[0].Text);
        Assert.Contains("BOB BROWN", pages.Last().Text);
        Assert.Contains("06/30/2023", pages.Last().Text);
        // Confirms the non-record string never reaches a page.
        Assert.DoesNotContain("NOT A FORM", text);
    }

    /// <summary>
    /// The OUTPUT printer puts several records on one page by slot; defaults named with a slot
    /// number go only to that slot.
    /// </summary>
    [Fact]
    public void Output_LayoutsPlaceRecordsAndDefaultsBySlot()
    {
        var printer = new Print_5138_LCB_1099C_2023_OUTPUT();
        var parameters = new PrintParameters
        {
            DefaultData = new List<FieldData>
            {
                new FieldData { Name = "AccountNumber#2", Value = "ACCT-TWO" },
                new FieldData { Name = "AccountNumber#3", Value = "ACCT-THREE" },
            }
        };

        // Two records fit on one page here, so a default for slot 2 shows while one for slot 3
        // does not.
        var normal = Read(printer.PrintToPDF(Forms(), parameters)).Single();
        Assert.Equal(1, Count(normal, "ALICE ADAMS"));
        Assert.Equal(1, Count(normal, "BOB BROWN"));
        Assert.Contains("ACCT-TWO", normal.Text);
        Assert.DoesNotContain("ACCT-THREE", normal.Text);

        // ScanOnly gives one page for each record, with the record repeated three times and the
        // slot-3 default present on every page.
        parameters.FormKind = PrintParameters.FormKindEnum.ScanOnly;
        var scanOnly = Read(printer.PrintToPDF(Forms(), parameters));
        Assert.Equal(2, scanOnly.Count);
        Assert.Equal(3, Count(scanOnly[0], "ALICE ADAMS"));
        Assert.Equal(3, Count(scanOnly[1], "BOB BROWN"));
        Assert.All(scanOnly, p => Assert.Contains("ACCT-THREE", p.Text));
    }

    [Fact]
    public void PrintToPDF_DraftAndOfficial()
    {
        IPrint printer = new Print_5139_LCC_1099C_2023_FrVwng();

        var draft = Read(printer.PrintToPDF(Forms(), new PrintParameters { IsDraft = true }));
        Assert.All(draft, p => Assert.Contains("DRAFT", p.Text));

        var plain = Read(printer.PrintToPDF(Forms(), new PrintParameters())).First();
        var official = Read(printer.PrintToPDF(Forms(), new PrintParameters { PrintType = PrintParameters.PrintTypeEnum.Official })).First();
        // The plain page carries the template's drawn paths, while the official page carries only
        // the values.
        Assert.NotEmpty(plain.Paths);
        Assert.Empty(official.Paths);
        Assert.Contains("ALICE ADAMS", official.Text);
        Assert.DoesNotContain("DRAFT", official.Text);
    }

    [Fact]
    public void PrintToPDF_WithoutForms_Throws()
    {
        IPrint printer = new Print_5138_LCB_1099C_2023_FrVwng();

        Assert.Equal("No printable forms found", Assert.Throws<Exception>(() => printer.PrintToPDF(new List<object>(), new PrintParameters())).Message);
        Assert.Equal("No printable forms found", Assert.Throws<Exception>(() => printer.PrintToPDF(new List<object> { "NOT A FORM" }, new PrintParameters())).Message);
    }

    [Theory]
    [MemberData(nameof(Printers))]
    public void Print_SpoolsThePagesMovedByTheOffsets(Type printerType, int pageCount)
    {
        var printer = (IPrint)Activator.CreateInstance(printerType);
        // A fresh spool directory, so the single-file check below sees only this job.
        string spool = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        UseStubPrinter(spool);
        var parameters = new PrintParameters { PrePrintedOffset = new PointF(30, -20), PrePrintedSizeOffset = new SizeF(61.2f, -79.2f) };

        printer.Print(Forms(), parameters);

        // The stub is expected to name the first job it receives "job-1.pdf".
        var spooled = Read(File.OpenRead(Path.Combine(spool, "job-1.pdf")));
        Assert.Single(Directory.GetFiles(spool));
        Assert.Equal(pageCount, spooled.Count);
        Assert.Contains("BOB BROWN", spooled.Last().Text);
        var before = Read(printer.PrintToPDF(Forms(), parameters))[0].Letters.First(l => l.Value == "A").StartBaseLine;
        var after = spooled[0].Letters.First(l => l.Value == "A").StartBaseLine;
        // The scale comes from a 612 by 792 point page: (612 + 61.2) / 612 = 1.1 and (792 - 79.2)
        // / 792 = 0.9, then the offset of 30 is added.
        Assert.Equal(before.X * 1.1 + 30, after.X, 2);
        Assert.Equal(before.Y * 0.9 - 20, after.Y, 2);
    }

    [Fact]
    public void Print_WhenLpFails_ThrowsItsError()
    {
        // With LP_SPOOL removed, the stub lp is expected to fail and write an error naming it,
        // which Render.PrintPdf throws as the message.
        UseStubPrinter(null);

        var error = Assert.Throws<Exception>(() => new Print_5138_LCB_1099C_2023_FrVwng().Print(Forms(), new PrintParameters()));
        Assert.Contains("LP_SPOOL", error.Message);
    }

    private static void UseStubPrinter(string spool)
    {
        // The stubs folder is four levels above the test build output.
        string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
        // Putting the stubs first makes "lp" resolve to the stub; ":" is the Unix PATH separator.
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("LP_SPOOL", spool);
    }
}
