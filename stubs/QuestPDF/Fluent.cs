// Stand-in for QuestPDF (not served by the package registry): the fluent members that EvdaZo's
// PdfExporter calls. They only build an element tree; Rendering.cs lays it out and draws it.
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class Document
{
    private readonly List<PageDescriptor> _sections = new();

    private Document() { }

    public static Document Create(Action<DocumentContainer> handler)
    {
        var document = new Document();
        handler(new DocumentContainer(document._sections));
        return document;
    }

    public void GeneratePdf(string filePath)
    {
        if (Settings.License is null)
            throw new InvalidOperationException("QuestPDF: Settings.License must be set before a document is generated.");
        DocumentRenderer.Render(_sections, filePath);
    }
}

public sealed class DocumentContainer
{
    private readonly List<PageDescriptor> _sections;

    internal DocumentContainer(List<PageDescriptor> sections) => _sections = sections;

    /// <summary>Adds a section: its content starts on a new page and runs onto as many pages as it needs.</summary>
    public void Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        _sections.Add(page);
    }
}

public sealed class PageDescriptor
{
    internal PageSize PageSize { get; private set; } = PageSizes.A4;
    internal double MarginSize { get; private set; }
    internal TextStyle TextStyle { get; private set; } = new();
    internal Container? HeaderContainer { get; private set; }
    internal Container? ContentContainer { get; private set; }
    internal Container? FooterContainer { get; private set; }

    public void Size(PageSize size) => PageSize = size;
    public void Margin(float value) => MarginSize = value;
    public void DefaultTextStyle(Func<TextStyle, TextStyle> style) => TextStyle = style(TextStyle);
    public Container Header() => HeaderContainer = new Container();
    public Container Content() => ContentContainer = new Container();
    public Container Footer() => FooterContainer = new Container();
}

public sealed class TextStyle
{
    internal double? Size { get; private set; }

    public TextStyle FontSize(float size) => new() { Size = size };
}

/// <summary>Decorations of one box (padding, background, bottom border, centring) around one child.</summary>
public sealed partial class Container : Element
{
    internal double PadTop, PadRight, PadBottom, PadLeft, BorderBottomWidth;
    internal string? BackgroundColor;
    internal string BorderColorValue = "#000000";
    internal bool Centered;
    internal Element? Child;

    public Container PaddingTop(float value) { PadTop += value; return this; }
    public Container Padding(float value) { PadTop += value; PadRight += value; PadBottom += value; PadLeft += value; return this; }
    public Container Background(string color) { BackgroundColor = color; return this; }
    public Container BorderBottom(float width) { BorderBottomWidth = width; return this; }
    public Container BorderColor(string color) { BorderColorValue = color; return this; }
    /// <summary>
    /// Only text that is created on this container after this call is centred, and a column or
    /// table child ignores the flag. In QuestPDF, AlignCenter centres any child horizontally.
    /// </summary>
    public Container AlignCenter() { Centered = true; return this; }

    public void Column(Action<ColumnDescriptor> handler) => handler((ColumnDescriptor)(Child = new ColumnDescriptor()));
    public void Table(Action<TableDescriptor> handler) => handler((TableDescriptor)(Child = new TableDescriptor()));

    public TextSpanDescriptor Text(string text)
    {
        var block = new TextDescriptor(Centered);
        block.Span(text);
        Child = block;
        return new TextSpanDescriptor(block);
    }

    public void Text(Action<TextDescriptor> handler) => handler((TextDescriptor)(Child = new TextDescriptor(Centered)));
}

public sealed partial class ColumnDescriptor : Element
{
    internal readonly List<Container> Items = new();

    public Container Item()
    {
        var item = new Container();
        Items.Add(item);
        return item;
    }
}

public sealed partial class TableDescriptor : Element
{
    internal readonly List<float> Columns = new();
    internal readonly List<Container> HeaderCells = new();
    internal readonly List<Container> Cells = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor(Columns));
    public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(HeaderCells));
    public Container Cell() => TableCellDescriptor.Add(Cells);
}

public sealed class TableColumnsDefinitionDescriptor
{
    private readonly List<float> _columns;

    internal TableColumnsDefinitionDescriptor(List<float> columns) => _columns = columns;

    public void RelativeColumn(float size = 1) => _columns.Add(size);
}

public sealed class TableCellDescriptor
{
    private readonly List<Container> _cells;

    internal TableCellDescriptor(List<Container> cells) => _cells = cells;

    public Container Cell() => Add(_cells);

    internal static Container Add(List<Container> cells)
    {
        var cell = new Container();
        cells.Add(cell);
        return cell;
    }
}

/// <summary>A text block made of spans; page numbers are filled in when the page is drawn.</summary>
public sealed partial class TextDescriptor : Element
{
    internal readonly List<Func<RenderContext, string>> Spans = new();
    internal readonly bool Centered;
    internal double? Size;
    internal bool IsBold;

    internal TextDescriptor(bool centered) => Centered = centered;

    /// <summary>
    /// Returns nothing here, so one span can't be styled apart from the others. In QuestPDF, Span
    /// returns a descriptor for styling that span alone.
    /// </summary>
    public void Span(string text) => Spans.Add(_ => text);
    public void CurrentPageNumber() => Spans.Add(c => c.PageNumber.ToString());
    public void TotalPages() => Spans.Add(c => c.TotalPages.ToString());
}

public sealed class TextSpanDescriptor
{
    private readonly TextDescriptor _block;

    internal TextSpanDescriptor(TextDescriptor block) => _block = block;

    /// <summary>
    /// Bold and FontSize here change the whole text block. In QuestPDF, they change only the span
    /// they are called on.
    /// </summary>
    public TextSpanDescriptor Bold() { _block.IsBold = true; return this; }
    public TextSpanDescriptor FontSize(float size) { _block.Size = size; return this; }
}
