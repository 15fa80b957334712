using System.Diagnostics;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalmeZo;

// Runs with XDG_CONFIG_HOME, SCHTASKS_DIR and stubs/ on PATH set by the README's test command.
public class JobTests
{
    public JobTests()
    {
        new Settings().Save();
        SchedulerTasks.DeleteTasks(false, null);
    }

    [Fact]
    public void ReminderCheckShowsTheWindowOnlyWhenDueOrForced()
    {
        Assert.False(RunReminder(new Settings { SnoozeUntil = DateTime.Now.AddHours(1) }, false));
        Assert.Contains("Snooze aktiv bis", File.ReadAllLines(AppPaths.LogPath).Last());
        Assert.False(RunReminder(new Settings { LastStarted = DateTime.Now.AddDays(-6) }, false));
        Assert.Contains("Noch nicht fällig", File.ReadAllLines(AppPaths.LogPath).Last());
        Assert.True(RunReminder(new Settings { LastStarted = DateTime.Now.AddDays(-7) }, false));
        Assert.True(RunReminder(new Settings { LastStarted = DateTime.Now, SnoozeUntil = DateTime.Now.AddHours(1) }, true));
    }

    [Fact]
    public void DueProgressTellsTheFourStates()
    {
        var never = new Settings();
        Assert.Equal(0, DueProgress.GetRemainingDays(never));
        Assert.Contains("sofort fällig", DueProgress.MainLine(never));

        var left = new Settings { LastStarted = DateTime.Now.AddDays(-2), DueDays = 7 };
        Assert.Equal(5, DueProgress.GetRemainingDays(left));
        Assert.Contains(DateTime.Today.AddDays(5).ToString("dd.MM.yyyy"), DueProgress.MainLine(left));
        Assert.Equal("Noch 5 Tage", DueProgress.ReminderLine(left));

        var today = new Settings { LastStarted = DateTime.Now.AddDays(-3), DueDays = 3 };
        Assert.Equal(0, DueProgress.GetRemainingDays(today));
        Assert.Equal("Heute fällig", DueProgress.ReminderLine(today));

        var overdue = new Settings { LastStarted = DateTime.Now.AddDays(-10), DueDays = 7 };
        Assert.Equal(-3, DueProgress.GetRemainingDays(overdue));
        Assert.Contains("Seit 3 Tagen überfällig", DueProgress.MainLine(overdue));

        Assert.Equal(1, DueProgress.GetRemainingDays(new Settings { LastStarted = DateTime.Now, DueDays = 0 }));
    }

    [Fact]
    public void InstalledTasksPassTheCheckUntilTheSettingsChange()
    {
        var settings = new Settings { DailyTime = "07:45" };
        SchedulerTasks.InstallFromSettings(settings, false, null);
        var (exists, looksOk, info) = SchedulerTasks.GetTaskCheck(settings);
        Assert.True(exists && looksOk, info);
        Assert.Contains("OK, täglich um 07:45", info);

        settings.DailyTime = "08:00";
        Assert.False(SchedulerTasks.GetTaskCheck(settings).looksOk);
        settings.DailyTime = "07:45";
        settings.CheckAtLogon = true;
        Assert.False(SchedulerTasks.GetTaskCheck(settings).looksOk);

        SchedulerTasks.InstallFromSettings(settings, false, null);
        Assert.True(SchedulerTasks.GetTaskCheck(settings).looksOk);
        settings.CheckAtLogon = false;
        Assert.False(SchedulerTasks.GetTaskCheck(settings).looksOk);
        SchedulerTasks.InstallFromSettings(settings, false, null);
        Assert.True(SchedulerTasks.GetTaskCheck(settings).looksOk);
    }

    [Fact]
    public void CheckNamesTheExePathOfATaskThatStartsAnotherExe()
    {
        Process.Start(new ProcessStartInfo("schtasks", "/Create /TN \"ALVENEX-Syncovery-Benutzerpflichten-Waechter Taeglich\" /SC DAILY /ST 09:00 /TR \"\\\"/alt/Waechter.exe\\\" --reminder\" /IT /F") { UseShellExecute = false })!.WaitForExit();
        var (exists, looksOk, info) = SchedulerTasks.GetTaskCheck(new Settings());
        Assert.True(exists);
        Assert.False(looksOk);
        Assert.Contains("EXE-PFAD FALSCH (Aufgabe startet: /alt/Waechter.exe)", info);
    }

    [Fact]
    public void DeleteTasksRemovesBothTasks()
    {
        var settings = new Settings { CheckAtLogon = true };
        SchedulerTasks.InstallFromSettings(settings, false, null);
        SchedulerTasks.DeleteTasks(false, null);
        var (exists, _, info) = SchedulerTasks.GetTaskCheck(settings);
        Assert.False(exists);
        Assert.Equal("Tägliche Prüfung: FEHLT\nPrüfung beim Anmelden: FEHLT\n", info);
    }

    [Fact]
    public void StartLinkButtonStartsTheShortcutAndStampsIt()
    {
        new Settings { TargetLinkPath = "/bin/true", SnoozeUntil = DateTime.Now.AddHours(1) }.Save();
        using var form = new MainForm();
        form.Show();
        Click(form, "Link jetzt starten");
        var saved = Settings.Load();
        Assert.InRange(saved.LastStarted!.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Null(saved.SnoozeUntil);
    }

    [Fact]
    public void ReminderSnoozeButtonsSaveSnoozeUntil()
    {
        foreach (var (button, expected) in new[] { ("30 Minuten später erinnern", DateTime.Now.AddMinutes(30)), ("Heute nicht mehr erinnern", DateTime.Today.AddDays(1).AddHours(9)) })
        {
            using var form = new ReminderForm(Settings.Load(), false);
            form.Show();
            Click(form, button);
            Assert.InRange(Settings.Load().SnoozeUntil!.Value, expected.AddMinutes(-1), expected.AddMinutes(1));
        }
    }

    private static bool RunReminder(Settings settings, bool force)
    {
        settings.Save();
        var shown = false;
        EventHandler close = (_, _) =>
        {
            foreach (var form in Application.OpenForms.OfType<ReminderForm>().ToList())
            {
                shown = true;
                form.Close();
            }
        };
        Application.Idle += close;
        try
        {
            ReminderRunner.Run(force);
        }
        finally
        {
            Application.Idle -= close;
        }

        return shown;
    }

    private static void Click(Control root, string text)
        => Descendants(root).OfType<Button>().Single(b => b.Text == text).PerformClick();

    private static IEnumerable<Control> Descendants(Control control)
        => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
}
