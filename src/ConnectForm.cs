/*
 * Builds the connection window in code and lists serial ports. On connect it opens a SerialLink on
 * the chosen port and baud, wraps it in a Modbus RTU client for the chosen slave, reads device
 * identification, and picks a log family from the detected family and the Modbus table version.
 * That family supplies the report type checkboxes. The handlers share _link, _modbus and _family,
 * SetConnectedState switches the UI between the two states, and reading opens ReportForm modally
 * with the current client, family, checked types and time range.
 */
using System.IO.Ports;
using EvdaZo.Protocol;

namespace EvdaZo;

/// <summary>Ana form: COM port seçimi, cihaz bağlantısı, rapor filtre ayarları.</summary>
internal class ConnectForm : Form
{
    /// <summary>
    /// A non-null link means connected, and the connect button uses it to decide between connecting
    /// and disconnecting.
    /// </summary>
    private SerialLink? _link;
    private ModbusRtuClient? _modbus;
    /// <summary>
    /// Set only after identification succeeds and cleared on any disconnect, so reading requires a
    /// completed connection.
    /// </summary>
    private ILogFamily? _family;

    /// <summary>Log türü → o türe karşılık gelen onay kutusu (bkz. <see cref="PopulateLogTypeChecks"/>).</summary>
    private readonly Dictionary<Enum, CheckBox> _typeChecks = new();

    public ConnectForm()
    {
        // Controls are null until built here, so this must run before the baud default, the port
        // list and the state setup.
        InitializeComponent();
        // Cihazın varsayılan haberleşme hızı 115200.
        cmbBaud.SelectedItem = 115200;
        RefreshPorts();
        SetConnectedState(false);
    }

    #region Arayüz Kurulumu

    private FlowLayoutPanel typesPanel = null!;
    private ComboBox cmbPort = null!;
    private ComboBox cmbBaud = null!;
    private NumericUpDown numSlaveAddress = null!;
    private Button btnRefreshPorts = null!;
    private Button btnConnect = null!;
    private Button btnRead = null!;
    private Label lblStatus = null!;
    private Label lblSerial = null!, lblModel = null!, lblSwVer = null!, lblHwRev = null!, lblBootVer = null!;
    private RadioButton rbLastDay = null!, rbLastWeek = null!, rbLastMonth = null!, rbLast3Months = null!, rbLastYear = null!, rbCustom = null!;
    private DateTimePicker dtpFrom = null!, dtpTo = null!;
    private GroupBox grpDeviceInfo = null!, grpReport = null!;

    /// <summary>
    /// Lays out every control at fixed pixel positions; closing the form disposes any open link so
    /// the port is released.
    /// </summary>
    private void InitializeComponent()
    {
        Text = "EvdaZo — Bağlantı";
        ClientSize = new Size(604, 670);
        StartPosition = FormStartPosition.CenterScreen;
        FormClosing += (_, _) => { _link?.Dispose(); };

        // Bağlantı
        var grpConnection = new GroupBox { Text = "Bağlantı", Left = 12, Top = 12, Width = 580, Height = 110 };
        var lblPort = new Label { Text = "COM Port:", Left = 12, Top = 28, Width = 90 };
        cmbPort = new ComboBox { Left = 106, Top = 24, Width = 140, DropDownStyle = ComboBoxStyle.DropDownList };
        btnRefreshPorts = new Button { Text = "Yenile", Left = 252, Top = 24, Width = 70, Height = cmbPort.Height };
        btnRefreshPorts.Click += (_, _) => RefreshPorts();

        var lblBaud = new Label { Text = "Baud:", Left = 12, Top = 60, Width = 90 };
        cmbBaud = new ComboBox { Left = 106, Top = 56, Width = 140, DropDownStyle = ComboBoxStyle.DropDownList };
        cmbBaud.Items.AddRange(new object[] { 2400, 4800, 9600, 19200, 38400, 57600, 115200 });

        var lblSlave = new Label { Text = "Slave Adres:", Left = 340, Top = 28, Width = 90 };
        numSlaveAddress = new NumericUpDown { Left = 436, Top = 24, Width = 60, Minimum = 1, Maximum = 247, Value = 1 };

        btnConnect = new Button { Text = "Bağlan", Left = 340, Top = 56, Width = 156, Height = 28 };
        btnConnect.Click += BtnConnect_Click;

        grpConnection.Controls.AddRange(new Control[] { lblPort, cmbPort, btnRefreshPorts, lblBaud, cmbBaud, lblSlave, numSlaveAddress, btnConnect });

        // Cihaz bilgisi (bağlantı sırasında okunur)
        grpDeviceInfo = new GroupBox { Text = "Cihaz Bilgisi", Left = 12, Top = 130, Width = 580, Height = 130, Enabled = false };
        lblSerial = MakeInfoRow(grpDeviceInfo, "Seri No:", 24);
        lblModel = MakeInfoRow(grpDeviceInfo, "Model:", 48);
        lblSwVer = MakeInfoRow(grpDeviceInfo, "Yazılım Versiyonu:", 72);
        lblHwRev = MakeInfoRow(grpDeviceInfo, "Donanım Versiyonu:", 96);
        lblBootVer = new Label { Text = "—", Left = 400, Top = 24, Width = 170, AutoSize = false };
        var lblBootVerCaption = new Label { Text = "Bootloader:", Left = 300, Top = 24, Width = 100 };
        grpDeviceInfo.Controls.AddRange(new Control[] { lblBootVerCaption, lblBootVer });

        // Rapor filtreleri — zaman aralığı seçenekleri ve tür listesi aynı GroupBox içinde.
        grpReport = new GroupBox { Text = "Rapor Ayarları", Left = 12, Top = 268, Width = 580, Height = 300, Enabled = false };
        var lblRange = new Label { Text = "Rapor Zamanı:", Left = 12, Top = 24, Width = 100 };
        rbLastDay = new RadioButton { Text = "Son 1 Gün", Left = 12, Top = 46, Width = 110 };
        rbLastWeek = new RadioButton { Text = "Son 1 Hafta", Left = 130, Top = 46, Width = 110 };
        rbLastMonth = new RadioButton { Text = "Son 1 Ay", Left = 248, Top = 46, Width = 100, Checked = true };
        rbLast3Months = new RadioButton { Text = "Son 3 Ay", Left = 12, Top = 70, Width = 110 };
        rbLastYear = new RadioButton { Text = "Son 1 Yıl", Left = 130, Top = 70, Width = 110 };
        rbCustom = new RadioButton { Text = "Özel Aralık", Left = 248, Top = 70, Width = 100 };
        var lblFrom = new Label { Text = "Başlangıç:", Left = 12, Top = 100, Width = 70 };
        dtpFrom = new DateTimePicker { Left = 90, Top = 96, Width = 160, Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm", Enabled = false, Value = DateTime.Now.AddMonths(-1) };
        var lblTo = new Label { Text = "Bitiş:", Left = 260, Top = 100, Width = 40 };
        dtpTo = new DateTimePicker { Left = 306, Top = 96, Width = 160, Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm", Enabled = false, Value = DateTime.Now };
        foreach (var rb in new[] { rbLastDay, rbLastWeek, rbLastMonth, rbLast3Months, rbLastYear, rbCustom })
        {
            rb.CheckedChanged += (_, _) =>
            {
                dtpFrom.Enabled = dtpTo.Enabled = rbCustom.Checked;
            };
        }

        var lblTypes = new Label { Text = "Rapor Türleri:", Left = 12, Top = 132, Width = 100 };
        typesPanel = new FlowLayoutPanel { Left = 12, Top = 154, Width = 550, Height = 120, FlowDirection = FlowDirection.LeftToRight, WrapContents = true, AutoScroll = true };
        grpReport.Controls.AddRange(new Control[] { lblRange, rbLastDay, rbLastWeek, rbLastMonth, rbLast3Months, rbLastYear, rbCustom, lblFrom, dtpFrom, lblTo, dtpTo, lblTypes, typesPanel });

        btnRead = new Button { Text = "Günlüğü Oku", Left = 400, Top = 584, Width = 160, Height = 30, Enabled = false };
        btnRead.Click += BtnRead_Click;

        lblStatus = new Label { Left = 12, Top = 626, Width = 580, Text = "Bağlı değil.", ForeColor = System.Drawing.Color.DimGray };

        Controls.AddRange(new Control[] { grpConnection, grpDeviceInfo, grpReport, btnRead, lblStatus });
    }

    /// <summary>
    /// Returns the value label for later updates; with top 48 the caption sits at x 12 and the
    /// value at x 156.
    /// </summary>
    private static Label MakeInfoRow(GroupBox parent, string caption, int top)
    {
        var lblCaption = new Label { Text = caption, Left = 12, Top = top, Width = 140 };
        var lblValue = new Label { Text = "—", Left = 156, Top = top, Width = 130, AutoSize = false };
        parent.Controls.AddRange(new Control[] { lblCaption, lblValue });
        return lblValue;
    }

    #endregion

    private void RefreshPorts()
    {
        var previous = cmbPort.SelectedItem as string;
        cmbPort.Items.Clear();
        // Portlar adlarına göre sıralanarak listelenir.
        cmbPort.Items.AddRange(SerialPort.GetPortNames().OrderBy(p => p).ToArray());
        // Keeps the earlier selection if that port still exists, otherwise picks the first; with
        // no ports nothing is selected and connecting shows a warning.
        if (previous is not null && cmbPort.Items.Contains(previous))
            cmbPort.SelectedItem = previous;
        else if (cmbPort.Items.Count > 0)
            cmbPort.SelectedIndex = 0;
    }

    private void BtnConnect_Click(object? sender, EventArgs e)
    {
        // A second click on the button disconnects; SetConnectedState also clears the family and
        // the type checkboxes.
        if (_link is not null)
        {
            _link.Dispose();
            _link = null;
            _modbus = null;
            SetConnectedState(false);
            lblStatus.Text = "Bağlantı kesildi.";
            lblStatus.ForeColor = System.Drawing.Color.DimGray;
            return;
        }

        if (cmbPort.SelectedItem is not string port)
        {
            MessageBox.Show(this, "Önce bir COM port seçin.", "Bağlantı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        int baud = cmbBaud.SelectedItem as int? ?? 115200;
        // The control's 1–247 range fits in a byte.
        byte slave = (byte)numSlaveAddress.Value;

        try
        {
            _link = new SerialLink(port, baud);
            _modbus = new ModbusRtuClient(_link, slave);
            // Identification must come first, because the detected family and the table version
            // choose the log family and the map note.
            var id = DeviceIdentificationReader.Read(_modbus, 1500);
            var family = DeviceFamilyDetector.Detect(id);
            _family = LogFamilyFactory.Create(family, id.ModbusTableVersion);
            bool fenrazoTable = FenrazoLogMap.AppliesTo(id.ModbusTableVersion);

            PopulateLogTypeChecks(_family);
            lblSerial.Text = id.SerialNumber.ToString();
            lblModel.Text = $"{id.VendorIdHex} ({family})";
            lblSwVer.Text = id.SoftwareVersion.ToString();
            lblHwRev.Text = id.HardwareRevision.ToString();
            lblBootVer.Text = id.BootVersion.ToString();
            SetConnectedState(true);
            string mapNote = fenrazoTable ? "Fenrazo haritası" : "eski harita";
            lblStatus.Text = $"Bağlı: {port} ({baud} baud, slave {slave}, {family}, Modbus tablosu {id.ModbusTableVersion}: {mapNote}).";
            lblStatus.ForeColor = System.Drawing.Color.DarkGreen;
        }
        catch (Exception ex)
        {
            lblStatus.Text = "HATA: " + ex.Message;
            lblStatus.ForeColor = System.Drawing.Color.Firebrick;
            MessageBox.Show(this, "Cihaza bağlanılamadı:\n" + ex.Message + "\n\nCOM port ve baud hızının cihazın Modbus ayarlarıyla eşleştiğinden emin olun.", "Bağlantı Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Any failure, including one after the port opened, releases the link and clears all
            // three fields so the form stays disconnected.
            _link?.Dispose();
            _link = null;
            _modbus = null;
            _family = null;
        }
    }

    /// <summary>Log ailesinin tüm türleri için birer onay kutusu oluşturur.</summary>
    private void PopulateLogTypeChecks(ILogFamily family)
    {
        typesPanel.Controls.Clear();
        _typeChecks.Clear();
        foreach (Enum type in family.AllTypes)
        {
            var cb = new CheckBox { Text = family.DisplayName(type), AutoSize = true, Width = 220 };
            _typeChecks[type] = cb;
            typesPanel.Controls.Add(cb);
        }
    }

    private void SetConnectedState(bool connected)
    {
        grpDeviceInfo.Enabled = connected;
        grpReport.Enabled = connected;
        btnRead.Enabled = connected;
        // Port, baud and slave settings are locked while connected, since the open link was built
        // from them.
        cmbPort.Enabled = cmbBaud.Enabled = numSlaveAddress.Enabled = btnRefreshPorts.Enabled = !connected;
        btnConnect.Text = connected ? "Bağlantıyı Kes" : "Bağlan";
        if (!connected)
        {
            lblSerial.Text = lblModel.Text = lblSwVer.Text = lblHwRev.Text = lblBootVer.Text = "—";
            typesPanel.Controls.Clear();
            _typeChecks.Clear();
            _family = null;
        }
    }

    /// <summary>Seçili pencerenin başlangıç/bitiş zamanları.</summary>
    private (DateTime, DateTime) GetSelectedRange()
    {
        // Presets end at the current time and the custom option falls through to both pickers; for
        // example, Last Week at 10.03 12:00 gives 03.03 12:00 to 10.03 12:00.
        var now = rbCustom.Checked ? dtpTo.Value : DateTime.Now;
        return rbLastDay.Checked ? (now.AddDays(-1), now)
             : rbLastWeek.Checked ? (now.AddDays(-7), now)
             : rbLastMonth.Checked ? (now.AddMonths(-1), now)
             : rbLast3Months.Checked ? (now.AddMonths(-3), now)
             : rbLastYear.Checked ? (now.AddYears(-1), now)
             : (dtpFrom.Value, dtpTo.Value);
    }

    private void BtnRead_Click(object? sender, EventArgs e)
    {
        if (_modbus is null || _family is null) return;

        var selectedTypes = _typeChecks.Where(kv => kv.Value.Checked).Select(kv => kv.Key).ToList();
        if (selectedTypes.Count == 0)
        {
            MessageBox.Show(this, "En az bir rapor türü seçin.", "Rapor Türleri", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        var (from, to) = GetSelectedRange();
        // An empty or reversed window can only come from the custom pickers.
        if (from >= to)
        {
            MessageBox.Show(this, "Başlangıç zamanı bitiş zamanından önce olmalı.", "Zaman Aralığı", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // The using statement disposes the dialog after it closes, while the link itself stays
        // owned by this form.
        using var form = new ReportForm(_modbus, _family, selectedTypes, from, to);
        form.ShowDialog(this);
    }
}
