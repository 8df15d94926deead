/*
 * Each test builds records with Records.Filled and a family's Parse, runs the CSV, XLSX or PDF
 * exporter into its own temporary folder, and reads the files back to check their contents. The
 * files are checked for encoding, separators, quoting, sheet names, cell types and page counts.
 * The constructor and Dispose share the folder and the saved culture. The tests run under tr-TR,
 * so the decimal points and dates in the assertions show that the exporters do not format numbers
 * with the current culture.
 */
using System.Globalization;
using System.Text;
using ClosedXML.Excel;
using EvdaZo.Export;
using EvdaZo.Models;
using EvdaZo.Protocol;
using PdfSharpCore.Pdf.IO;

namespace EvdaZo.Tests;

public sealed class ExportTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "evdazo-export-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Field initializers run before the constructor body, so this keeps the culture that was in
    /// effect before tr-TR is set.
    /// </summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

    /// <summary>Under a culture that writes decimal commas: the files must not follow it.</summary>
    public ExportTests()
    {
        Directory.CreateDirectory(_folder);
        // tr-TR writes 1.5 as "1,5", so any export that follows the current culture fails the
        // assertions below.
        CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
    }

    public void Dispose()
    {
        // The culture is restored before the folder is deleted, so a failed delete cannot leave
        // later tests on this thread running under tr-TR.
        CultureInfo.CurrentCulture = _culture;
        Directory.Delete(_folder, recursive: true);
    }

    /// <summary>Records of each type parsed by the family, newest first, 15 minutes apart.</summary>
    private static Dictionary<Enum, List<ILogRecord>> Read(ILogFamily family, int count, params Enum[] types)
        => types.ToDictionary(t => t, t => Enumerable.Range(0, count)
            .Select(i => family.Parse(t, Records.Filled(family.DataWindow(t).RegisterCount, (uint)(count - 1 - i), Records.EndTime - (uint)i * 900)))
            .ToList());

    [Fact]
    public void Csv_OneUtf8FilePerType_SemicolonSeparated_InvariantFormats()
    {
        // With the default table version, Multi256 uses its old map, in which the reserved channel
        // is skipped.
        var family = LogFamilyFactory.Create(DeviceFamily.Multi256, default);
        // With a count of 2, each type gets record index 1, ending at EndTime, followed by index
        // 0, ending 900 s earlier.
        var results = Read(family, 2, LogType.Current, LogType.Event);
        CsvExporter.ExportAll(_folder, family, results.Keys.ToList(), results);

        var bytes = File.ReadAllBytes(Path.Combine(_folder, "Akım Günlüğü.csv"));
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
        // Lines are split on both CRLF and LF and empty entries are dropped, so the header plus
        // two records gives exactly 3 lines.
        var lines = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(string.Join(";", CurrentLogRecord.Headers), lines[0]);
        Assert.Equal(3, lines.Length);
        var end = UnixTime.ToLocal(Records.EndTime);
        // The row begins with the end time, then the start time 15 minutes earlier, then index 1.
        // Next come the channel averages 0;3;6;12, where slot 9 is skipped as the reserved
        // channel, followed by the first maximum, slot 1.
        Assert.StartsWith($"{end:dd.MM.yyyy HH:mm:ss};{end.AddMinutes(-15):dd.MM.yyyy HH:mm:ss};1;0;3;6;12;1;", lines[1]);
        // Only the two requested types produce files, one each.
        Assert.Equal(2, Directory.GetFiles(_folder, "*.csv").Length);
    }

    /// <summary>
    /// This class acts as both the family and its only record: Parse returns itself. Its header
    /// contains a semicolon and its row holds a double quote and a float, which exercises quoting
    /// and number formatting in one case.
    /// </summary>
    private sealed class QuotingFamily : ILogFamily, ILogRecord
    {
        public ushort LogIndexStartAddress => 0;
        public ushort LogTimeStartAddress => 0;
        public IEnumerable<Enum> AllTypes => new Enum[] { LogType.Event };
        public int TypeIndex(Enum type) => 0;
        public (ushort DataBaseAddress, ushort RegisterCount) DataWindow(Enum type) => (0, 0);
        public string DisplayName(Enum type) => "Notlar";
        public string[] Headers(Enum type) => new[] { "Ad;Soyad", "Not" };
        public ILogRecord Parse(Enum type, byte[] buf) => this;
        public DateTime Timestamp => default;
        public object[] ToRow() => new object[] { "a\"b", 1.5f };
    }

    [Fact]
    public void Csv_QuotesFieldsHoldingSemicolonOrQuote()
    {
        var family = new QuotingFamily();
        CsvExporter.ExportAll(_folder, family, new List<Enum> { LogType.Event },
            new Dictionary<Enum, List<ILogRecord>> { [LogType.Event] = new() { family } });

        // The field containing a semicolon is wrapped in quotes, the embedded quote is doubled,
        // and 1.5f stays "1.5" under tr-TR. File.ReadAllLines detects and drops the UTF-8 BOM.
        Assert.Equal(new[] { "\"Ad;Soyad\";Not", "\"a\"\"b\";1.5" }, File.ReadAllLines(Path.Combine(_folder, "Notlar.csv")));
    }

    [Fact]
    public void Xlsx_OneSheetPerType_BoldHeader_TypedCells()
    {
        var family = LogFamilyFactory.Create(DeviceFamily.Rgm, new PackedVersion(1, 0, 0));
        var results = Read(family, 3, RgmLogType.MaxValuesVoltCurrentFreqUnb, RgmLogType.Energy);
        var path = Path.Combine(_folder, "rapor.xlsx");

        XlsxExporter.Export(path, family, results.Keys.ToList(), results);

        using var workbook = new XLWorkbook(path);
        // The first display name is cut to Excel's 31-character sheet-name limit.
        Assert.Equal(new[] { "Maksimum Değerler (V_I_Frekans_", "Enerji Günlüğü" }, workbook.Worksheets.Select(w => w.Name));
        var sheet = workbook.Worksheet(1);
        Assert.True(sheet.Cell(1, 1).Style.Font.Bold);
        Assert.Equal("Zaman", sheet.Cell(1, 1).GetString());
        Assert.Equal(UnixTime.ToLocal(Records.EndTime), sheet.Cell(2, 1).GetDateTime());
        Assert.Equal(XLDataType.Number, sheet.Cell(2, 2).DataType);
        // Column 2 holds the record index as a number: with a count of 3, the newest record's
        // index is 3 - 1 - 0 = 2.
        Assert.Equal(2.0, sheet.Cell(2, 2).GetDouble());
        Assert.Equal(XLDataType.DateTime, sheet.Cell(2, 4).DataType);
        // The header row plus three records ends at row 4.
        Assert.Equal(4, sheet.LastRowUsed()!.RowNumber());
    }

    [Fact]
    public void Pdf_OnePagePerTypeForFewRows_MorePagesWhenRowsOverflow()
    {
        var family = LogFamilyFactory.Create(DeviceFamily.Multi256, default);
        var few = Path.Combine(_folder, "few.pdf");
        var many = Path.Combine(_folder, "many.pdf");
        var range = UnixTime.ToLocal(Records.EndTime);

        // Three rows per type fit on one page each, so the document has 2 pages.
        PdfExporter.Export(few, family, new List<Enum> { LogType.Current, LogType.Temperature },
            Read(family, 3, LogType.Current, LogType.Temperature), range.AddDays(-1), range);
        // With 120 Current rows, that table spills onto further pages, while Temperature still has
        // only 3 rows.
        var results = Read(family, 120, LogType.Current);
        results[LogType.Temperature] = Read(family, 3, LogType.Temperature)[LogType.Temperature];
        PdfExporter.Export(many, family, new List<Enum> { LogType.Current, LogType.Temperature }, results, range.AddDays(-1), range);

        Assert.Equal(2, PdfReader.Open(few, PdfDocumentOpenMode.Import).PageCount);
        Assert.True(PdfReader.Open(many, PdfDocumentOpenMode.Import).PageCount > 3);
    }
}
