// Stand-in for QuestPDF (not served by the package registry): page sizes and the colour that
// EvdaZo's PdfExporter uses.
namespace QuestPDF.Helpers;

/// <summary>A page size in points.</summary>
public sealed class PageSize(double width, double height)
{
    public double Width { get; } = width;
    public double Height { get; } = height;

    public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
}

public static class PageSizes
{
    public static PageSize A4 { get; } = new(595.28, 841.89);
}

public static class Colors
{
    public static class Grey
    {
        public const string Lighten2 = "#E0E0E0";
    }
}
