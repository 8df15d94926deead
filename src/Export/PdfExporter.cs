/*
 * Builds one PDF with a landscape A4 section per selected log type. Each section has a title with
 * the display name, the from–to range and the record count, then a table of the records. The file
 * is written once, by GeneratePdf, after every section is defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdaZo.Models;
using EvdaZo.Protocol;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace EvdaZo.Export;

static class PdfExporter
{
    public static void Export(string filePath, ILogFamily family, List<Enum> types,
        Dictionary<Enum, List<ILogRecord>> results, DateTime from, DateTime to)
    {
        // The QuestPDF license type is set on every call, before the document is generated.
        QuestPDF.Settings.License = LicenseType.Community;

        Document.Create(container =>
        {
            foreach (var type in types)
            {
                var headers = family.Headers(type);
                var records = results[type];

                container.Page(page =>
                {
                    page.Size(PageSizes.A4.Landscape());
                    page.Margin(20);
                    page.DefaultTextStyle(t => t.FontSize(7));

                    page.Header().Column(col =>
                    {
                        col.Item().Text(family.DisplayName(type)).Bold().FontSize(14);
                        col.Item().Text($"{from:dd.MM.yyyy HH:mm} — {to:dd.MM.yyyy HH:mm}  ({records.Count} kayıt)").FontSize(9);
                    });

                    page.Content().PaddingTop(10).Table(table =>
                    {
                        // Adds one equal-width relative column per header.
                        table.ColumnsDefinition(cols =>
                        {
                            foreach (var _ in headers)
                                cols.RelativeColumn();
                        });

                        table.Header(header =>
                        {
                            foreach (var h in headers)
                                header.Cell().Background(Colors.Grey.Lighten2).Padding(2).Text(h).Bold();
                        });

                        // Cells fill the table left to right and wrap to a new row after
                        // headers.Length cells, so each ToRow must return exactly one value per
                        // header to keep the columns aligned.
                        foreach (var r in records)
                        foreach (var cell in r.ToRow())
                            table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(2).Text(FormatCell(cell));
                    });

                    // Shows "current / total", where the total counts pages across all type
                    // sections.
                    page.Footer().AlignCenter().Text(t =>
                    {
                        t.CurrentPageNumber();
                        t.Span(" / ");
                        t.TotalPages();
                    });
                });
            }
        }).GeneratePdf(filePath);
    }

    /// <summary>
    /// Unlike the CSV exporter, this passes no culture, so number and time separators follow the
    /// current culture.
    /// </summary>
    private static string FormatCell(object? value) => value switch
    {
        DateTime dt => dt.ToString("dd.MM.yyyy HH:mm:ss"),
        float f => f.ToString("0.###"),
        _ => value?.ToString() ?? "",
    };
}
