/*
 * Applies visual styles, sets the QuestPDF Community license, then runs the connection form.
 */
namespace EvdaZo;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;
        Application.Run(new ConnectForm());
    }
}
