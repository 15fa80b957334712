/*
 * Shows a Windows Forms settings window that edits the reminder configuration (target shortcut,
 * due interval in days, daily check time, logon check) and runs the scheduled-task and reminder
 * actions. The constructor loads Settings once into _settings, fills the controls from it and
 * wires each button to a handler. Most handlers first call SaveSettings, which copies the
 * on-screen values into _settings and persists them, so the action works with what the user sees.
 * After an action, the status texts are rebuilt from _settings. Installing and deleting tasks
 * without admin rights relaunch the program elevated with a command-line flag instead of acting in
 * this process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GalmeZo;

internal sealed class MainForm : Form
{
    /// <summary>
    /// Shared state for every handler. It is loaded once in the constructor, and SaveSettings is
    /// the only place that copies control values into it.
    /// </summary>
    private readonly Settings _settings;
    /// <summary>
    /// Hidden holder for the chosen path: the user changes it only through BrowseLink, and
    /// _linkInfo shows the readable summary of its text.
    /// </summary>
    private readonly TextBox _link = new();
    private readonly Label _linkInfo = new();
    private readonly NumericUpDown _days = new();
    private readonly Label _dueProgress = new();
    private readonly DateTimePicker _time = new();
    private readonly CheckBox _logon = new();
    private readonly Label _status = new();

    public MainForm()
    {
        // Must come before any control is filled, since the field setup below and
        // UpdateDueProgress read from _settings.
        _settings = Settings.Load();

        Text = "PC-Zenvaro Benutzerpflichten-Wächter  " + BuildInfo.Version;
        Width = 1100;
        Height = 800;
        StartPosition = FormStartPosition.CenterScreen;
        Font = new Font("Segoe UI", 11);
        MinimumSize = new Size(1040, 780);
        AppImages.ApplyAppIcon(this);

        var main = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4, BackColor = SystemColors.Control };
        main.RowStyles.Add(new RowStyle(SizeType.Absolute, 116));
        main.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
        main.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        Controls.Add(main);

        var header = new Panel { Dock = DockStyle.Fill, Padding = new Padding(18, 10, 18, 10), BackColor = Color.White };
        var logo = new PictureBox { Image = AppImages.HeaderLogo, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Left, Width = 330 };
        var title = new Label
        {
            Text = "Benutzerpflichten prominent erinnern\nunabhängig von Syncovery",
            Font = new Font("Segoe UI", 18, FontStyle.Bold),
            AutoSize = false,
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(24, 0, 0, 0)
        };
        // The title is added before the logo, so the Left-docked logo is laid out first and the
        // Fill title takes the remaining width. Reversing the order would let the title cover the
        // logo.
        header.Controls.Add(title);
        header.Controls.Add(logo);
        main.Controls.Add(header, 0, 0);

        var versionBar = new Label
        {
            Text = BuildInfo.Version + " · Build: " + BuildInfo.BuildDateTime,
            AutoSize = false,
            Dock = DockStyle.Fill,
            Height = 28,
            TextAlign = ContentAlignment.MiddleRight,
            Padding = new Padding(0, 0, 18, 0),
            BackColor = SystemColors.Control
        };
        main.Controls.Add(versionBar, 0, 1);

        var panel = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 3,
            RowCount = 7,
            Padding = new Padding(24, 14, 24, 10),
            AutoScroll = true
        };
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 230));
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        panel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 96));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 112));
        panel.RowStyles.Add(new RowStyle(SizeType.Absolute, 118));
        main.Controls.Add(panel, 0, 2);

        AddLabel(panel, "Zu startende Verknüpfung:", 0);
        _link.Text = _settings.TargetLinkPath;
        _link.Visible = false;
        _linkInfo.Dock = DockStyle.Fill;
        _linkInfo.AutoSize = false;
        _linkInfo.TextAlign = ContentAlignment.MiddleLeft;
        _linkInfo.Font = new Font("Segoe UI", 11, FontStyle.Bold);
        _linkInfo.ForeColor = File.Exists(_settings.TargetLinkPath) ? Color.FromArgb(0, 95, 0) : Color.FromArgb(170, 0, 0);
        _linkInfo.Padding = new Padding(0, 0, 8, 0);
        panel.Controls.Add(_linkInfo, 1, 0);
        var browse = SmallButton("Wählen…"); browse.Click += (_, _) => BrowseLink(); panel.Controls.Add(browse, 2, 0);
        UpdateLinkSummary();

        AddLabel(panel, "Fällig nach:", 1);
        // Clamped into 1..60 before assignment because NumericUpDown.Value throws on out-of-range
        // values. For example, a stored 0 becomes 1 and a stored 90 becomes 60.
        _days.Minimum = 1; _days.Maximum = 60; _days.Value = Math.Max(1, Math.Min(60, _settings.DueDays)); _days.Width = 90;
        var dueLayout = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 2,
            Margin = new Padding(0),
            Padding = new Padding(0)
        };
        dueLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
        dueLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        var dueInputLayout = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoSize = false,
            Margin = new Padding(0),
            Padding = new Padding(0)
        };
        dueInputLayout.Controls.Add(_days);
        dueInputLayout.Controls.Add(new Label { Text = "Tagen", AutoSize = true, Padding = new Padding(8, 4, 0, 0) });
        dueLayout.Controls.Add(dueInputLayout, 0, 0);

        _dueProgress.Dock = DockStyle.Fill;
        _dueProgress.AutoSize = false;
        _dueProgress.Font = new Font("Segoe UI", 9.5f, FontStyle.Bold);
        _dueProgress.ForeColor = Color.FromArgb(0, 90, 0);
        _dueProgress.TextAlign = ContentAlignment.MiddleLeft;
        _dueProgress.Padding = new Padding(0);
        dueLayout.Controls.Add(_dueProgress, 0, 1);

        // Wired only after the value is set above, so the initial assignment raises no preview.
        // Later spinner changes update the preview live without saving anything.
        _days.ValueChanged += (_, _) => UpdateDueProgress();
        UpdateDueProgress();
        panel.Controls.Add(dueLayout, 1, 1);

        AddLabel(panel, "Tägliche Prüfung um:", 2);
        _time.Format = DateTimePickerFormat.Custom;
        _time.CustomFormat = "HH:mm";
        _time.ShowUpDown = true;
        _time.Width = 110;
        _time.Margin = new Padding(0, 7, 0, 7);
        // For example, "07:30" becomes today at 07:30. If parsing fails, the picker keeps its
        // default value, and the next SaveSettings writes that time back as the daily time.
        if (TimeSpan.TryParse(_settings.DailyTime, out var t)) _time.Value = DateTime.Today.Add(t);
        panel.Controls.Add(_time, 1, 2);

        AddLabel(panel, "Zusätzlich:", 3);
        _logon.Text = "Beim Windows-Anmelden prüfen";
        _logon.Checked = _settings.CheckAtLogon;
        _logon.AutoSize = true;
        _logon.Margin = new Padding(0, 10, 0, 0);
        panel.Controls.Add(_logon, 1, 3);

        var help = new Label
        {
            Text = "Dieses Tool zeigt ein großes, auffälliges Erinnerungsfenster und startet auf Knopfdruck die hinterlegte Verknüpfung.",
            AutoSize = false,
            Dock = DockStyle.Fill,
            Padding = new Padding(0, 14, 20, 6),
            TextAlign = ContentAlignment.MiddleLeft
        };
        panel.Controls.Add(help, 0, 4);
        panel.SetColumnSpan(help, 3);

        var buttons = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 2, Margin = new Padding(0, 4, 0, 4) };
        // Four equal 25% columns. The second row holds only three buttons, so its last cell stays
        // empty.
        for (var i = 0; i < 4; i++) buttons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
        buttons.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
        buttons.RowStyles.Add(new RowStyle(SizeType.Percent, 50));

        var install = BigButton("Aufgabe einrichten / reparieren"); install.Click += (_, _) => InstallTasks();
        var test = BigButton("Prominente Meldung testen"); test.Click += (_, _) => TestReminder();
        var linkStart = BigButton("Link jetzt starten"); linkStart.Click += (_, _) => StartTargetAndStamp();
        var helpButton = BigButton("Hilfe / Anleitung"); helpButton.Click += (_, _) => ShowHelp();
        var log = BigButton("Log öffnen"); log.Click += (_, _) => OpenLog();
        var check = BigButton("Aufgaben-Status kontrollieren"); check.Click += (_, _) => CheckTasksFriendly();
        var delete = BigButton("Aufgaben löschen"); delete.Click += (_, _) => DeleteTasks();
        buttons.Controls.Add(install, 0, 0);
        buttons.Controls.Add(test, 1, 0);
        buttons.Controls.Add(linkStart, 2, 0);
        buttons.Controls.Add(helpButton, 3, 0);
        buttons.Controls.Add(log, 0, 1);
        buttons.Controls.Add(check, 1, 1);
        buttons.Controls.Add(delete, 2, 1);
        panel.Controls.Add(buttons, 0, 5);
        panel.SetColumnSpan(buttons, 3);

        _status.Dock = DockStyle.Fill;
        _status.Font = new Font("Segoe UI", 10.5f, FontStyle.Bold);
        _status.Text = GetStatusText();
        _status.Padding = new Padding(0, 8, 0, 0);
        panel.Controls.Add(_status, 0, 6);
        panel.SetColumnSpan(_status, 3);
    }

    private static void AddLabel(TableLayoutPanel p, string text, int row)
        => p.Controls.Add(new Label { Text = text, AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 11, FontStyle.Bold), Margin = new Padding(0,0,10,0) }, 0, row);

    private static Button SmallButton(string text)
        => new() { Text = text, Dock = DockStyle.Fill, Height = 38, Margin = new Padding(4, 6, 0, 6) };

    private static Button BigButton(string text)
        => new() { Text = text, Dock = DockStyle.Fill, Height = 44, Margin = new Padding(5) };

    /// <summary>
    /// Previews the due line for the spinner's unsaved value. It briefly puts that value into
    /// _settings.DueDays, computes the text and colour, then restores the old value, so nothing
    /// changes until SaveSettings. For example, with 7 saved and the spinner at 3, the text is
    /// built for 3 and DueDays returns to 7. The text is green while days remain or no start was
    /// ever recorded, and red otherwise.
    /// </summary>
    private void UpdateDueProgress()
    {
        // Returns early if either field is not set yet, so a call made before construction
        // finishes does nothing.
        if (_dueProgress is null || _settings is null)
            return;

        var oldDueDays = _settings.DueDays;
        _settings.DueDays = (int)_days.Value;

        _dueProgress.Text = DueProgress.MainLine(_settings);
        _dueProgress.ForeColor = DueProgress.GetRemainingDays(_settings) > 0 ||
                                 !_settings.LastStarted.HasValue
            ? Color.FromArgb(0, 90, 0)
            : Color.FromArgb(180, 0, 0);

        _settings.DueDays = oldDueDays;
    }

    /// <summary>
    /// Copies all four inputs into _settings, persists them, then refreshes the link, due and
    /// status displays. The time is stored as 24-hour "HH:mm", the same form the constructor
    /// parses.
    /// </summary>
    private void SaveSettings()
    {
        _settings.TargetLinkPath = _link.Text.Trim();
        _settings.DueDays = (int)_days.Value;
        _settings.DailyTime = _time.Value.ToString("HH:mm");
        _settings.CheckAtLogon = _logon.Checked;
        _settings.Save();
        UpdateLinkSummary();
        // By this point DueDays already holds the spinner value, so the restore step inside
        // UpdateDueProgress keeps the new value.
        UpdateDueProgress();
        _status.Text = GetStatusText();
    }

    private string GetStatusText()
    {
        var last = _settings.LastStarted is null ? "noch nie über dieses Tool gestartet" : _settings.LastStarted.Value.ToString("dd.MM.yyyy HH:mm");
        var link = File.Exists(_settings.TargetLinkPath) ? "OK: Link gefunden" : "ACHTUNG: Link nicht gefunden";
        // The detailed info text is discarded here. Only when both flags are true does the status
        // say OK.
        var (taskExists, taskLooksOk, _) = SchedulerTasks.GetTaskCheck(_settings);
        var task = taskExists && taskLooksOk
            ? "OK: Hintergrund-Aufgabe ist vorhanden"
            : "ACHTUNG: Hintergrund-Aufgabe fehlt oder ist unvollständig";
        var due = DueProgress.MainLine(_settings);
        return $"Status: {link}\nAufgabenplanung: {task}\nLetzter Start: {last}\nFrist: {due}";
    }

    /// <summary>
    /// Reads _link.Text rather than _settings, so a browsed but unsaved path is shown at once. An
    /// empty path fails File.Exists and shows the red "no link entered" text.
    /// </summary>
    private void UpdateLinkSummary()
    {
        var path = _link.Text.Trim();
        var name = string.IsNullOrWhiteSpace(path) ? "kein Link eingetragen" : Path.GetFileName(path);
        var exists = File.Exists(path);
        _linkInfo.Text = exists
            ? "OK - Verknüpfung gefunden: " + name
            : "ACHTUNG - Verknüpfung nicht gefunden: " + name;
        _linkInfo.ForeColor = exists ? Color.FromArgb(0, 95, 0) : Color.FromArgb(170, 0, 0);
    }

    /// <summary>
    /// Cancelling leaves the path unchanged. A chosen path reaches _settings only through the next
    /// SaveSettings, which runs when one of the action buttons is pressed.
    /// </summary>
    private void BrowseLink()
    {
        using var dlg = new OpenFileDialog
        {
            Filter = "Verknüpfungen (*.lnk)|*.lnk|Alle Dateien (*.*)|*.*",
            Title = "Benutzerpflichten-Verknüpfung auswählen"
        };
        if (dlg.ShowDialog(this) == DialogResult.OK)
        {
            _link.Text = dlg.FileName;
            UpdateLinkSummary();
        }
    }

    /// <summary>
    /// Saves before the elevation check, so the current values are on disk before any relaunch.
    /// Without admin rights this instance only requests the elevated relaunch and installs nothing
    /// itself.
    /// </summary>
    private void InstallTasks()
    {
        SaveSettings();
        if (!AdminUtil.IsRunningAsAdmin())
        {
            AppLog.Write("Administratorrechte für Hintergrund-Aufgabe angefordert.");
            AdminUtil.RelaunchElevated("--install-tasks-admin", this);
            return;
        }

        SchedulerTasks.InstallFromSettings(_settings, true, this);
    }

    /// <summary>
    /// Unlike install, this handler does not save settings first. Without admin rights it only
    /// relaunches elevated with the delete flag.
    /// </summary>
    private void DeleteTasks()
    {
        if (!AdminUtil.IsRunningAsAdmin())
        {
            AdminUtil.RelaunchElevated("--delete-tasks-admin", this);
            return;
        }

        SchedulerTasks.DeleteTasks(true, this);
    }

    /// <summary>
    /// Saves first, so the check runs against the current inputs. The message uses a warning icon
    /// unless the task both exists and looks OK.
    /// </summary>
    private void CheckTasksFriendly()
    {
        SaveSettings();
        var (exists, looksOk, info) = SchedulerTasks.GetTaskCheck(_settings);
        var msg = "Aufgaben-Status kontrollieren:\n\n" + info + "\n" +
                  "Frist: " + DueProgress.MainLine(_settings) + "\n\n" +
                  "Bedeutung:\nWenn hier OK steht, wurde die Aufgabe bereits in Windows hinterlegt. Das Tool muss dann nicht täglich manuell gestartet werden.\n\n" +
                  "Wichtig:\nDie Windows-Aufgabe speichert den EXE-Pfad. Wenn die EXE verschoben wurde, zeigt dieser Status jetzt 'EXE-PFAD FALSCH'.\nDann einfach 'Aufgabe einrichten / reparieren' anklicken, damit die Aufgabe auf den aktuellen Pfad korrigiert wird.\nDie EXE sollte trotzdem nicht aus einem temporären Ordner, ZIP-Ordner oder USB-Stick betrieben werden.";
        LargeMessage.Show(this, "PC-Zenvaro Benutzerpflichten-Wächter", msg, exists && looksOk ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        _status.Text = GetStatusText();
    }

    /// <summary>
    /// Hides this window while the reminder runs modally and topmost. The finally block restores,
    /// raises and activates the window even if the reminder throws. It also rebuilds the status, so
    /// any change made to _settings during the reminder is shown.
    /// </summary>
    private void TestReminder()
    {
        SaveSettings();
        Hide();
        try
        {
            using var form = new ReminderForm(_settings, true);
            form.ShowInTaskbar = true;
            form.TopMost = true;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ShowDialog();
        }
        finally
        {
            Show();
            WindowState = FormWindowState.Normal;
            BringToFront();
            Activate();
            _status.Text = GetStatusText();
        }
    }

    /// <summary>
    /// Saves first so the start receives the on-screen link path, then refreshes the status from
    /// _settings after the call.
    /// </summary>
    private void StartTargetAndStamp()
    {
        SaveSettings();
        ToolActions.StartLinkAndStamp(_settings, this);
        _status.Text = GetStatusText();
    }

    /// <summary>
    /// Writes a placeholder file if no log exists yet, so the shell has a file to open.
    /// UseShellExecute opens it with the application associated with that file type.
    /// </summary>
    private static void OpenLog()
    {
        if (!File.Exists(AppPaths.LogPath)) File.WriteAllText(AppPaths.LogPath, "Noch kein Log vorhanden." + Environment.NewLine);
        Process.Start(new ProcessStartInfo(AppPaths.LogPath) { UseShellExecute = true });
    }

    /// <summary>
    /// The embedded path comes from _settings, so a browsed but unsaved choice does not appear
    /// until an action button has saved it.
    /// </summary>
    private void ShowHelp()
    {
        var help = "Wofür ist dieses Tool?\n\n" +
                   "Das Tool ersetzt NICHT Syncovery und startet auch kein Syncovery-Profil.\n" +
                   "Es sorgt nur dafür, dass der Kunde regelmäßig ein großes Erinnerungsfenster sieht.\n\n" +
                   "Empfohlene Bedienung:\n\n" +
                   "1. Prüfen, ob die Verknüpfung oben stimmt.\n" +
                   "2. 'Fällig nach' auf 7 Tage lassen.\n" +
                   "3. Uhrzeit für die tägliche Prüfung einstellen.\n" +
                   "4. 'Aufgabe einrichten / reparieren' anklicken.\n" +
                   "5. Mit 'Aufgaben-Status kontrollieren' prüfen, ob die Aufgabe wirklich in Windows vorhanden ist.\n" +
                   "6. Mit 'Prominente Meldung testen' prüfen, ob das große Fenster sichtbar erscheint.\n\n" +
                   "Was passiert beim Kunden?\n\n" +
                   "Die Windows-Aufgabe startet dieses Tool täglich im angemeldeten Benutzerkonto. Der Kunde muss die Aufgabenplanung nicht sehen und nicht bedienen.\n" +
                   "Nach erfolgreicher Einrichtung muss dieses Einstellungsfenster normalerweise nicht mehr geöffnet werden.\n" +
                   "Wichtig: Die EXE muss am gleichen Speicherort bleiben, weil die Aufgabe genau diesen EXE-Pfad verwendet.\n" +
                   "Nur wenn die Erinnerung fällig ist, erscheint das große Fenster.\n" +
                   "Der Kunde klickt dann auf 'JETZT BENUTZER-PFLICHTEN STARTEN'.\n" +
                   "Dadurch wird diese Verknüpfung gestartet:\n\n" + _settings.TargetLinkPath + "\n\n" +
                   "Wichtig:\n\nDie Aufgabe muss interaktiv laufen, sonst sieht der Kunde das Fenster nicht.\nDie Einrichtung und Prüfung übernimmt dieses Tool im Hintergrund.";

        LargeMessage.Show(this, "Hilfe / Anleitung", help, MessageBoxIcon.Information);
    }
}
