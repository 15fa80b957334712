using System.Diagnostics;

namespace GalmeZo;

internal sealed class ReminderForm : Form
{
    private readonly Settings _settings;

    public ReminderForm(Settings settings, bool force)
    {
        _settings = settings;

        Text = "PC-Zenvaro Benutzerpflichten-Wächter - Erinnerung";
        Width = 1220;
        Height = 900;
        StartPosition = FormStartPosition.CenterScreen;
        TopMost = true;
        Font = new Font("Segoe UI", 12f);
        MinimumSize = new Size(1180, 860);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        BackColor = Color.FromArgb(245, 247, 250);
        AppImages.ApplyAppIcon(this);

        var root = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 5,
            BackColor = Color.FromArgb(245, 247, 250),
            Padding = new Padding(0)
        };
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 170));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 132));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 238));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 118));
        root.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        Controls.Add(root);

        var header = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 2,
            RowCount = 1,
            BackColor = Color.White,
            Padding = new Padding(26, 16, 26, 16)
        };
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 360));
        header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

        var logo = new PictureBox
        {
            Image = AppImages.HeaderLogo,
            Dock = DockStyle.Fill,
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Color.White,
            Margin = new Padding(0, 0, 24, 0)
        };

        var heading = new Label
        {
            Text = "Wöchentliche Benutzerpflichten-Prüfung",
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleLeft,
            Font = new Font("Segoe UI", 20f, FontStyle.Bold),
            ForeColor = Color.Black,
            AutoEllipsis = false,
            AutoSize = false,
            Padding = new Padding(0, 0, 0, 0)
        };

        header.Controls.Add(logo, 0, 0);
        header.Controls.Add(heading, 1, 0);
        root.Controls.Add(header, 0, 0);

        var attention = new Label
        {
            Text = "BENUTZER-PFLICHTEN FÄLLIG",
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI", 42f, FontStyle.Bold),
            BackColor = Color.FromArgb(255, 229, 92),
            ForeColor = Color.Black,
            Margin = new Padding(0)
        };
        root.Controls.Add(attention, 0, 1);

        var info = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1, Padding = new Padding(28, 24, 28, 16), BackColor = Color.FromArgb(245, 247, 250) };
        info.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
        info.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
        info.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.34f));

        var last = _settings.LastStarted.HasValue ? _settings.LastStarted.Value.ToString("dd.MM.yyyy HH:mm") : "noch nie gestartet";
        var dueDays = _settings.DueDays == 1 ? "1 Tag" : _settings.DueDays.ToString() + " Tagen";
        var dueLimit = dueDays + "\n" + DueProgress.ReminderLine(_settings);
        var linkOk = File.Exists(_settings.TargetLinkPath);
        var linkStatus = linkOk ? "OK\nVerknüpfung gefunden" : "ACHTUNG\nLink fehlt";

        info.Controls.Add(MakeCard("Letzter Start", last), 0, 0);
        info.Controls.Add(MakeCard("Fällig nach", dueLimit, true), 1, 0);
        info.Controls.Add(MakeCard("Start-Link", linkStatus, true), 2, 0);
        root.Controls.Add(info, 0, 2);

        var target = new Label
        {
            Text = "Gestartet wird:\n" + _settings.TargetLinkPath,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 12.5f, FontStyle.Bold),
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(32, 0, 32, 0),
            BackColor = Color.White,
            ForeColor = linkOk ? Color.FromArgb(0, 90, 0) : Color.FromArgb(170, 0, 0),
            AutoEllipsis = false
        };
        root.Controls.Add(target, 0, 3);

        var actions = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3, Padding = new Padding(28, 22, 28, 24), BackColor = Color.FromArgb(245, 247, 250) };
        actions.RowStyles.Add(new RowStyle(SizeType.Absolute, 82));
        actions.RowStyles.Add(new RowStyle(SizeType.Absolute, 74));
        actions.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        var startButton = new Button
        {
            Text = "JETZT LAUFWERKSICHERUNG / BENUTZER-PFLICHTEN STARTEN",
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 20f, FontStyle.Bold),
            BackColor = Color.FromArgb(220, 255, 220),
            FlatStyle = FlatStyle.Standard,
            Margin = new Padding(0, 0, 0, 14)
        };
        startButton.Click += (_, __) => { ToolActions.StartLinkAndStamp(_settings, this); Close(); };
        actions.Controls.Add(startButton, 0, 0);

        var bottom = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1, Margin = new Padding(0) };
        bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
        bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
        bottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.34f));

        var snooze = MakeBottomButton("30 Minuten später erinnern");
        snooze.Click += (_, __) =>
        {
            _settings.SnoozeUntil = DateTime.Now.AddMinutes(30);
            _settings.Save();
            AppLog.Write("Snooze 30 Minuten gesetzt.");
            Close();
        };

        var today = MakeBottomButton("Heute nicht mehr erinnern");
        today.Click += (_, __) =>
        {
            _settings.SnoozeUntil = DateTime.Today.AddDays(1).AddHours(9);
            _settings.Save();
            AppLog.Write("Heute nicht mehr erinnern gewählt.");
            Close();
        };

        var settingsButton = MakeBottomButton("Einstellungen öffnen");
        settingsButton.Click += (_, __) =>
        {
            Process.Start(new ProcessStartInfo(AppPaths.ExePath) { UseShellExecute = true });
            Close();
        };

        bottom.Controls.Add(snooze, 0, 0);
        bottom.Controls.Add(today, 1, 0);
        bottom.Controls.Add(settingsButton, 2, 0);
        actions.Controls.Add(bottom, 0, 1);

        var safety = new Label
        {
            Text = "Dieses Fenster bleibt bewusst groß und auffällig. Syncovery wird hier nicht direkt benutzt; gestartet wird ausschließlich die oben angegebene Verknüpfung.",
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 11f, FontStyle.Regular),
            TextAlign = ContentAlignment.MiddleCenter,
            ForeColor = Color.FromArgb(70, 70, 70),
            Padding = new Padding(10)
        };
        actions.Controls.Add(safety, 0, 2);
        root.Controls.Add(actions, 0, 4);

        Shown += (_, __) =>
        {
            TopMost = true;
            WindowState = FormWindowState.Normal;
            Activate();
            BringToFront();
            FlashWindowHelper.Flash(this);
        };
    }

    private static Panel MakeCard(string title, string value, bool compactValue = false)
    {
        var panel = new Panel
        {
            Dock = DockStyle.Fill,
            BackColor = Color.White,
            Margin = new Padding(8),
            Padding = new Padding(18)
        };

        var inner = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 2,
            BackColor = Color.White,
            Margin = new Padding(0),
            Padding = new Padding(0)
        };
        inner.RowStyles.Add(new RowStyle(SizeType.Absolute, 46));
        inner.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        var label = new Label
        {
            Text = title,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 13f, FontStyle.Bold),
            ForeColor = Color.FromArgb(80, 80, 80),
            TextAlign = ContentAlignment.MiddleLeft,
            AutoEllipsis = false
        };

        var multiline = value.Contains('\n');
        var valueLabel = new Label
        {
            Text = value,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", compactValue ? 13f : (multiline ? 14f : 17f), FontStyle.Bold),
            ForeColor = value.StartsWith("ACHTUNG", StringComparison.OrdinalIgnoreCase) ? Color.FromArgb(180, 0, 0) : Color.Black,
            TextAlign = ContentAlignment.TopLeft,
            AutoEllipsis = false,
            UseCompatibleTextRendering = false,
            Padding = new Padding(0, 8, 0, 0)
        };

        inner.Controls.Add(label, 0, 0);
        inner.Controls.Add(valueLabel, 0, 1);
        panel.Controls.Add(inner);
        return panel;
    }

    private static Button MakeBottomButton(string text)
    {
        return new Button
        {
            Text = text,
            Dock = DockStyle.Fill,
            Font = new Font("Segoe UI", 13f, FontStyle.Bold),
            Margin = new Padding(8, 0, 8, 0)
        };
    }
}

internal static class ToolActions
{
    public static void StartLinkAndStamp(Settings settings, IWin32Window owner)
    {
        try
        {
            if (!File.Exists(settings.TargetLinkPath))
            {
                MessageBox.Show(owner,
                    "Die angegebene Verknüpfung wurde nicht gefunden:\n\n" + settings.TargetLinkPath,
                    "PC-Zenvaro Benutzerpflichten-Wächter",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                AppLog.Write("Link nicht gefunden: " + settings.TargetLinkPath);
                return;
            }

            Process.Start(new ProcessStartInfo(settings.TargetLinkPath) { UseShellExecute = true });
            settings.LastStarted = DateTime.Now;
            settings.SnoozeUntil = null;
            settings.Save();
            AppLog.Write("Benutzerpflichten-Link gestartet: " + settings.TargetLinkPath);
        }
        catch (Exception ex)
        {
            AppLog.Write("Startfehler: " + ex);
            MessageBox.Show(owner,
                "Die Verknüpfung konnte nicht gestartet werden:\n\n" + ex.Message,
                "PC-Zenvaro Benutzerpflichten-Wächter",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}

internal static class FlashWindowHelper
{
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool FlashWindow(IntPtr hwnd, bool invert);

    public static void Flash(Form form)
    {
        try
        {
            for (var i = 0; i < 6; i++)
            {
                FlashWindow(form.Handle, true);
            }
        }
        catch
        {
        }
    }
}
