// Stand-in for QuestPDF (not served by the package registry): lays out the element tree that
// Fluent.cs builds and draws it with PdfSharpCore, in DejaVu Sans (it has the Turkish letters).
using System.Globalization;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace QuestPDF.Fluent;

public sealed class RenderContext(XGraphics graphics, double defaultSize)
{
    private const string FontFamily = "DejaVu Sans";
    private readonly Dictionary<(double, bool), XFont> _fonts = new();

    internal XGraphics Graphics { get; } = graphics;
    internal double DefaultSize { get; } = defaultSize;
    internal int PageNumber { get; set; }
    internal int TotalPages { get; set; }

    internal XFont Font(double size, bool bold)
    {
        if (!_fonts.TryGetValue((size, bold), out var font))
            _fonts[(size, bold)] = font = new XFont(FontFamily, size, bold ? XFontStyle.Bold : XFontStyle.Regular,
                new XPdfFontOptions(PdfFontEncoding.Unicode));
        return font;
    }

    /// <summary>
    /// The alpha channel is always set to opaque, whatever the string holds. QuestPDF honours the
    /// alpha in an #AARRGGBB colour.
    /// </summary>
    internal static XColor Color(string hex)
        => XColor.FromArgb(unchecked((int)0xFF000000) | int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber));
}

/// <summary>Something that measures its height for a width and draws itself into a box.</summary>
public abstract class Element
{
    internal abstract double Measure(RenderContext context, double width);

    internal abstract void Draw(RenderContext context, double x, double y, double width, double height);

    /// <summary>Draws what fits into the box from part <paramref name="from"/> on; returns the next part, or -1 when all is drawn.</summary>
    internal virtual int DrawPart(RenderContext context, double x, double y, double width, double height, int from)
    {
        Draw(context, x, y, width, Measure(context, width));
        return -1;
    }
}

internal static class DocumentRenderer
{
    public static void Render(List<PageDescriptor> sections, string filePath)
    {
        var document = new PdfDocument();
        var pages = new List<(PdfPage Page, PageDescriptor Section, double FooterHeight)>();
        foreach (var section in sections)
        {
            int next = 0;
            do
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(section.PageSize.Width);
                page.Height = XUnit.FromPoint(section.PageSize.Height);
                using var graphics = XGraphics.FromPdfPage(page);
                var context = new RenderContext(graphics, section.TextStyle.Size ?? 12);
                double margin = section.MarginSize, width = section.PageSize.Width - 2 * margin;
                double headerHeight = section.HeaderContainer?.Measure(context, width) ?? 0;
                double footerHeight = section.FooterContainer?.Measure(context, width) ?? 0;
                section.HeaderContainer?.Draw(context, margin, margin, width, headerHeight);
                double contentHeight = section.PageSize.Height - 2 * margin - headerHeight - footerHeight;
                next = section.ContentContainer?.DrawPart(context, margin, margin + headerHeight, width, contentHeight, next) ?? -1;
                pages.Add((page, section, footerHeight));
            }
            while (next >= 0);
        }

        // The footers go on last, when the total page count is known.
        for (int i = 0; i < pages.Count; i++)
        {
            var (page, section, footerHeight) = pages[i];
            if (section.FooterContainer is null)
                continue;
            using var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);
            var context = new RenderContext(graphics, section.TextStyle.Size ?? 12) { PageNumber = i + 1, TotalPages = pages.Count };
            double margin = section.MarginSize;
            section.FooterContainer.Draw(context, margin, section.PageSize.Height - margin - footerHeight,
                section.PageSize.Width - 2 * margin, footerHeight);
        }

        document.Save(filePath);
    }
}

public sealed partial class Container
{
    internal override double Measure(RenderContext context, double width)
        => PadTop + PadBottom + (Child?.Measure(context, width - PadLeft - PadRight) ?? 0);

    internal override void Draw(RenderContext context, double x, double y, double width, double height)
    {
        if (BackgroundColor is not null)
            context.Graphics.DrawRectangle(new XSolidBrush(RenderContext.Color(BackgroundColor)), x, y, width, height);
        Child?.Draw(context, x + PadLeft, y + PadTop, width - PadLeft - PadRight, height - PadTop - PadBottom);
        if (BorderBottomWidth > 0)
        {
            var pen = new XPen(RenderContext.Color(BorderColorValue), BorderBottomWidth);
            double lineY = y + height - BorderBottomWidth / 2;
            context.Graphics.DrawLine(pen, x, lineY, x + width, lineY);
        }
    }

    internal override int DrawPart(RenderContext context, double x, double y, double width, double height, int from)
        => Child?.DrawPart(context, x + PadLeft, y + PadTop, width - PadLeft - PadRight, height - PadTop - PadBottom, from) ?? -1;
}

public sealed partial class ColumnDescriptor
{
    /// <summary>
    /// ColumnDescriptor doesn't override DrawPart, so a column is drawn whole on one page and runs
    /// past the bottom margin when it is too tall. QuestPDF carries a column's items onto the
    /// following pages.
    /// </summary>
    internal override double Measure(RenderContext context, double width) => Items.Sum(i => i.Measure(context, width));

    internal override void Draw(RenderContext context, double x, double y, double width, double height)
    {
        foreach (var item in Items)
        {
            double itemHeight = item.Measure(context, width);
            item.Draw(context, x, y, width, itemHeight);
            y += itemHeight;
        }
    }
}

public sealed partial class TableDescriptor
{
    private int RowCount => Columns.Count == 0 ? 0 : (Cells.Count + Columns.Count - 1) / Columns.Count;

    private double[] ColumnWidths(double width) => Columns.Select(c => width * c / Columns.Sum()).ToArray();

    private static IEnumerable<Container> Row(List<Container> cells, int row, int columns) => cells.Skip(row * columns).Take(columns);

    private double RowHeight(RenderContext context, IEnumerable<Container> cells, double[] widths)
        => cells.Select((c, i) => c.Measure(context, widths[i])).DefaultIfEmpty(0).Max();

    private void DrawRow(RenderContext context, IEnumerable<Container> cells, double[] widths, double x, double y, double height)
    {
        foreach (var (cell, i) in cells.Select((c, i) => (c, i)))
        {
            cell.Draw(context, x, y, widths[i], height);
            x += widths[i];
        }
    }

    internal override double Measure(RenderContext context, double width)
    {
        var widths = ColumnWidths(width);
        return RowHeight(context, HeaderCells, widths)
            + Enumerable.Range(0, RowCount).Sum(r => RowHeight(context, Row(Cells, r, Columns.Count), widths));
    }

    internal override void Draw(RenderContext context, double x, double y, double width, double height)
        => DrawPart(context, x, y, width, double.MaxValue, 0);

    /// <summary>Draws the header row, then the rows from <paramref name="from"/> that fit (at least one).</summary>
    internal override int DrawPart(RenderContext context, double x, double y, double width, double height, int from)
    {
        var widths = ColumnWidths(width);
        double bottom = y + height;
        double headerHeight = RowHeight(context, HeaderCells, widths);
        DrawRow(context, HeaderCells, widths, x, y, headerHeight);
        y += headerHeight;
        for (int row = from; row < RowCount; row++)
        {
            var cells = Row(Cells, row, Columns.Count);
            double rowHeight = RowHeight(context, cells, widths);
            if (row > from && y + rowHeight > bottom)
                return row;
            DrawRow(context, cells, widths, x, y, rowHeight);
            y += rowHeight;
        }
        return -1;
    }
}

public sealed partial class TextDescriptor
{
    private XFont Font(RenderContext context) => context.Font(Size ?? context.DefaultSize, IsBold);

    /// <summary>Breaks the text into lines that fit the width: at spaces, or inside a word that is too long.</summary>
    private List<string> Lines(RenderContext context, double width)
    {
        var font = Font(context);
        bool Fits(string s) => context.Graphics.MeasureString(s, font).Width <= width;
        var lines = new List<string>();
        string line = "";
        foreach (var word in string.Concat(Spans.Select(s => s(context))).Split(' '))
        {
            string candidate = line.Length == 0 ? word : line + " " + word;
            if (Fits(candidate))
            {
                line = candidate;
                continue;
            }
            if (line.Length > 0)
                lines.Add(line);
            line = "";
            foreach (char ch in word)
            {
                if (line.Length > 0 && !Fits(line + ch))
                {
                    lines.Add(line);
                    line = "";
                }
                line += ch;
            }
        }
        lines.Add(line);
        return lines;
    }

    internal override double Measure(RenderContext context, double width) => Lines(context, width).Count * Font(context).GetHeight();

    internal override void Draw(RenderContext context, double x, double y, double width, double height)
    {
        var font = Font(context);
        double lineHeight = font.GetHeight();
        foreach (var line in Lines(context, width))
        {
            context.Graphics.DrawString(line, font, XBrushes.Black, new XRect(x, y, width, lineHeight),
                Centered ? XStringFormats.TopCenter : XStringFormats.TopLeft);
            y += lineHeight;
        }
    }
}
