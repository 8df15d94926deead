// Stand-in for QuestPDF (not served by the package registry): the licence setting that
// EvdaZo's Program and PdfExporter set. Document.GeneratePdf refuses while it was never set.
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        public static LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community,
        Professional,
        Enterprise,
    }
}
