/*
 * Writes one semicolon-separated CSV file per selected log type into a folder. Each record's
 * values pass through FormatCell and then Escape before they are joined.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EvdaZo.Models;
using EvdaZo.Protocol;

namespace EvdaZo.Export;

static class CsvExporter
{
    public static void ExportAll(string folderPath, ILogFamily family, List<Enum> types,
        Dictionary<Enum, List<ILogRecord>> results)
    {
        foreach (var type in types)
        {
            // Invalid file-name characters become underscores, so "A/B" gives "A_B". The results
            // dictionary must hold every listed type, or the indexer throws KeyNotFoundException.
            var safe = string.Join("_", family.DisplayName(type).Split(Path.GetInvalidFileNameChars()));
            using (var sw = new StreamWriter(Path.Combine(folderPath, safe + ".csv"), false, new UTF8Encoding(true)))
                WriteCsv(sw, family.Headers(type), results[type]);
        }
    }

    private static void WriteCsv(TextWriter writer, string[] headers, List<ILogRecord> records)
    {
        writer.WriteLine(string.Join(";", headers.Select(Escape)));
        foreach (var r in records)
            writer.WriteLine(string.Join(";", r.ToRow().Select(FormatCell).Select(Escape)));
    }

    /// <summary>
    /// Uses invariant formatting, and floats keep up to three decimals: 1.23456f gives "1.235" and
    /// 2f gives "2". A null value becomes an empty string.
    /// </summary>
    private static string FormatCell(object? value) => value switch
    {
        DateTime dt    => dt.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
        float f        => f.ToString("0.###", CultureInfo.InvariantCulture),
        _              => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "",
    };

    /// <summary>
    /// Quotes a field that contains ';', '"' or a newline, and doubles any inner quotes, so a"b
    /// becomes "a""b".
    /// </summary>
    private static string Escape(string field) =>
        field.Contains(';') || field.Contains('"') || field.Contains('\n')
            ? "\"" + field.Replace("\"", "\"\"") + "\""
            : field;
}
