/*
 * Lists the three export formats, with values 0, 1 and 2.
 */
namespace EvdaZo;

internal enum ExportFormat
{
    Csv,
    Xlsx,
    Pdf,
}
