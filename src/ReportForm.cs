/*
 * Reads every selected log type from the device in turn, each on a background thread, and shows
 * each result in its own grid tab. Records are gathered in one dictionary, which the three export
 * buttons read once any type has records. A single cancellation source covers the whole read.
 * Closing the form during a read cancels it and delays the close until the read loop ends.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using EvdaZo.Export;
using EvdaZo.Models;
using EvdaZo.Protocol;

namespace EvdaZo;

internal class ReportForm : Form
{
    private readonly ModbusRtuClient _modbus;
    private readonly ILogFamily _family;
    private readonly List<Enum> _types;
    private readonly DateTime _from;
    private readonly DateTime _to;
    /// <summary>
    /// Stays null until the form is shown and RunReadAsync starts.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Set when a close was held back mid-read; RunReadAsync closes the form once the loop
    /// finishes.
    /// </summary>
    private bool _closeAfterRead;

    private TabControl tabs = null!;
    private ProgressBar progressBar = null!;
    private Label lblStatus = null!;
    private Button btnCancel = null!;
    private Button btnExportCsv = null!;
    private Button btnExportXlsx = null!;
    private Button btnExportPdf = null!;
    private Button btnClose = null!;

    /// <summary>
    /// Holds an entry only for types that were read without an exception.
    /// </summary>
    private readonly Dictionary<Enum, List<ILogRecord>> _results = new();

    public ReportForm(ModbusRtuClient modbus, ILogFamily family, List<Enum> types, DateTime from, DateTime to)
    {
        _modbus = modbus;
        _family = family;
        _types = types;
        _from = from;
        _to = to;
        InitializeComponent();
        // Reading starts on Shown, so the grids and labels already exist when progress updates
        // arrive.
        Shown += async (_, _) => await RunReadAsync();
        // Okuma surerken kapatilirsa okuma iptal edilir; form okuma bitince kapanir.
        FormClosing += (_, e) =>
        {
            // btnCancel stays enabled only while the read loop runs, so it serves as the "reading
            // in progress" flag. A second close after the read therefore goes through.
            if (_cts is not null && btnCancel.Enabled)
            {
                _closeAfterRead = e.Cancel = true;
                _cts.Cancel();
            }
        };
    }

    private void InitializeComponent()
    {
        Text = "EvdaZo — Rapor";
        ClientSize = new Size(884, 660);
        StartPosition = FormStartPosition.CenterScreen;

        tabs = new TabControl
        {
            Left = 12, Top = 12, Width = 860, Height = 500,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
        };
        foreach (var type in _types)
        {
            var page = new TabPage(_family.DisplayName(type)) { Tag = type };
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
                Name = "grid",
            };
            page.Controls.Add(grid);
            tabs.TabPages.Add(page);
        }

        progressBar = new ProgressBar
        {
            Left = 12, Top = 520, Width = 860, Height = 20,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            Style = ProgressBarStyle.Marquee,
        };
        lblStatus = new Label
        {
            Left = 12, Top = 546, Width = 860, Height = 20,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            Text = "Okunuyor...",
        };

        btnCancel = new Button
        {
            Text = "İptal", Left = 12, Top = 600, Width = 90, Height = 32,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
        };
        btnCancel.Click += (_, _) => _cts?.Cancel();

        btnExportCsv = new Button
        {
            Text = "CSV Olarak Kaydet", Left = 400, Top = 600, Width = 150, Height = 32,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = false,
        };
        btnExportCsv.Click += async (_, _) => await ExportAsync(ExportFormat.Csv);

        btnExportXlsx = new Button
        {
            Text = "Excel Olarak Kaydet", Left = 558, Top = 600, Width = 150, Height = 32,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = false,
        };
        btnExportXlsx.Click += async (_, _) => await ExportAsync(ExportFormat.Xlsx);

        btnExportPdf = new Button
        {
            Text = "PDF Olarak Kaydet", Left = 716, Top = 600, Width = 150, Height = 32,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Enabled = false,
        };
        btnExportPdf.Click += async (_, _) => await ExportAsync(ExportFormat.Pdf);

        btnClose = new Button
        {
            Text = "Kapat", Left = 108, Top = 600, Width = 90, Height = 32,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
        };
        btnClose.Click += (_, _) => Close();

        Controls.AddRange(new Control[]
        {
            tabs, progressBar, lblStatus, btnCancel, btnClose, btnExportCsv, btnExportXlsx, btnExportPdf,
        });
    }

    private async Task RunReadAsync()
    {
        _cts = new CancellationTokenSource();
        var service = new LogReadService();
        // Progress is created on the UI thread, so its callback updates the label there even
        // though ReadRange runs on the thread pool.
        var progress = new Progress<LogReadProgress>(p =>
            lblStatus.Text = $"{_family.DisplayName(p.Type)}: {p.RecordsRead} kayıt okundu...");

        foreach (var type in _types)
        {
            if (_cts.IsCancellationRequested)
                break;

            lblStatus.Text = _family.DisplayName(type) + " okunuyor...";
            try
            {
                // The token is also passed to Task.Run, so a cancel that comes before the task
                // starts ends up in the OperationCanceledException branch as well.
                var records = await Task.Run(
                    () => service.ReadRange(_modbus, _family, type, _from, _to, progress, _cts.Token),
                    _cts.Token);
                _results[type] = records;
                PopulateGrid(type, records);
            }
            catch (OperationCanceledException)
            {
                // Cancelling skips all remaining types, but types already read stay in _results
                // and can still be exported.
                break;
            }
            catch (Exception ex)
            {
                // A failure affects only this type: it is reported, and the loop moves on to the
                // next type.
                MessageBox.Show(this, _family.DisplayName(type) + " okunurken hata oluştu:\n" + ex.Message,
                    "Okuma Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        progressBar.Style = ProgressBarStyle.Continuous;
        progressBar.Value = 100;
        btnCancel.Enabled = false;

        // Exports are enabled only if at least one type returned a record, not merely if some read
        // finished.
        var hasData = _results.Values.Any(r => r.Count > 0);
        btnExportCsv.Enabled = btnExportXlsx.Enabled = btnExportPdf.Enabled = hasData;

        lblStatus.Text = !_cts.IsCancellationRequested
            ? $"Tamamlandı — toplam {_results.Values.Sum(r => r.Count)} kayıt."
            : "İptal edildi.";

        if (_closeAfterRead)
            Close();
    }

    private void PopulateGrid(Enum type, List<ILogRecord> records)
    {
        // Tab pages were added in the same order as _types, so the position in _types is the tab
        // index; with duplicate types, the first tab is used.
        var index = _types.Select((t, i) => (t, i)).First(x => x.t.Equals(type)).i;
        var grid = (DataGridView)tabs.TabPages[index].Controls["grid"]!;

        // Columns are rebuilt from the family's headers, and each record's ToRow values fill those
        // columns in order.
        grid.Columns.Clear();
        foreach (var header in _family.Headers(type))
            grid.Columns.Add(header, header);

        grid.Rows.Clear();
        foreach (var record in records)
            grid.Rows.Add(record.ToRow());
    }

    private async Task ExportAsync(ExportFormat format)
    {
        // Keeps the order of _types and leaves out empty or failed types.
        var typesWithData = _types
            .Where(t => _results.TryGetValue(t, out var list) && list.Count > 0)
            .ToList();
        if (typesWithData.Count == 0)
        {
            MessageBox.Show(this, "Dışa aktarılacak veri yok.", "Dışa Aktar",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // CSV export writes into a chosen folder, while XLSX and PDF write one chosen file.
        if (format == ExportFormat.Csv)
        {
            using var dlg = new FolderBrowserDialog { Description = "CSV dosyalarının kaydedileceği klasörü seçin" };
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                await Task.Run(() => CsvExporter.ExportAll(dlg.SelectedPath, _family, typesWithData, _results));
                MessageBox.Show(this, "CSV dosyaları kaydedildi.", "Tamamlandı",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                OpenFolder(dlg.SelectedPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "CSV kaydedilemedi:\n" + ex.Message, "Hata",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return;
        }

        var filter = format == ExportFormat.Xlsx ? "Excel Dosyası (*.xlsx)|*.xlsx" : "PDF Dosyası (*.pdf)|*.pdf";
        var extension = format == ExportFormat.Xlsx ? ".xlsx" : ".pdf";
        using var saveDlg = new SaveFileDialog
        {
            Filter = filter,
            FileName = $"GunlukRaporu_{DateTime.Now:yyyyMMdd_HHmm}{extension}",
        };
        if (saveDlg.ShowDialog(this) != DialogResult.OK)
            return;
        try
        {
            if (format == ExportFormat.Xlsx)
                await Task.Run(() => XlsxExporter.Export(saveDlg.FileName, _family, typesWithData, _results));
            else
                await Task.Run(() => PdfExporter.Export(saveDlg.FileName, _family, typesWithData, _results, _from, _to));

            MessageBox.Show(this, "Rapor kaydedildi.", "Tamamlandı",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            // After saving, the folder holding the file is opened, not the file itself.
            OpenFolder(Path.GetDirectoryName(saveDlg.FileName)!);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "Rapor kaydedilemedi:\n" + ex.Message, "Hata",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static void OpenFolder(string path)
    {
        try
        {
            // Shell execution opens the folder in the system file browser. Errors are ignored so
            // that an export that already succeeded is not reported as failed.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch
        {
        }
    }
}
