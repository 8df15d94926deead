/*
 * Builds one workbook with a worksheet per selected log type. Each sheet has a bold header row,
 * then one row per record starting at row 2. Columns are sized to their content and the header row
 * is frozen. The workbook is saved once, after all sheets are added.
 */
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using EvdaZo.Models;
using EvdaZo.Protocol;

namespace EvdaZo.Export;

static class XlsxExporter
{
    public static void Export(string filePath, ILogFamily family, List<Enum> types,
        Dictionary<Enum, List<ILogRecord>> results)
    {
        using var wb = new XLWorkbook();

        foreach (var type in types)
        {
            var sheetName = SanitizeSheetName(family.DisplayName(type));
            var ws = wb.Worksheets.Add(sheetName);

            var headers = family.Headers(type);
            for (int c = 0; c < headers.Length; c++)
            {
                var cell = ws.Cell(1, c + 1);
                cell.Value = headers[c];
                cell.Style.Font.Bold = true;
            }

            var records = results[type];
            for (int r = 0; r < records.Count; r++)
            {
                var row = records[r].ToRow();
                for (int c = 0; c < row.Length; c++)
                {
                    var cell = ws.Cell(r + 2, c + 1);
                    // Dates, floats and unsigned integers are stored as typed cell values. Any
                    // other value, including int, is stored as text, and null is stored as empty
                    // text.
                    switch (row[c])
                    {
                        case DateTime dt:  cell.Value = dt; cell.Style.DateFormat.Format = "dd.MM.yyyy HH:mm:ss"; break;
                        case float f:      cell.Value = f; break;
                        case uint u:       cell.Value = u; break;
                        case ulong ul:     cell.Value = ul; break;
                        case ushort us:    cell.Value = us; break;
                        default:           cell.Value = row[c]?.ToString() ?? ""; break;
                    }
                }
            }

            // Runs after all cells are filled, so the widths reflect the data.
            ws.Columns().AdjustToContents();
            ws.SheetView.FreezeRows(1);
        }

        wb.SaveAs(filePath);
    }

    /// <summary>
    /// Replaces each of the characters []*?/\: with '_' and cuts the result to its first 31
    /// characters.
    /// </summary>
    private static string SanitizeSheetName(string name)
    {
        const string invalid = "[]*?/\\:";
        foreach (var ch in invalid)
            name = name.Replace(ch, '_');
        return name.Length > 31 ? name[..31] : name;
    }
}
