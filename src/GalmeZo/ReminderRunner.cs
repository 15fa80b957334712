/*
 * Decides whether to open the reminder window. Unless forced, it logs and returns while a snooze
 * time lies in the future or before the due day counted from the last start. Otherwise it runs
 * ReminderForm on the message loop.
 */
namespace GalmeZo;

internal static class ReminderRunner
{
    public static void Run(bool force)
    {
        var settings = Settings.Load();
        AppLog.Write("Reminder-Prüfung gestartet. Force=" + force);

        if (!force)
        {
            if (settings.SnoozeUntil.HasValue && settings.SnoozeUntil.Value > DateTime.Now)
            {
                AppLog.Write("Snooze aktiv bis " + settings.SnoozeUntil.Value.ToString("yyyy-MM-dd HH:mm:ss") + ". Keine Anzeige.");
                return;
            }

            // With no recorded last start, the reminder counts as due at once.
            if (settings.LastStarted.HasValue)
            {
                // DueDays below 1 counts as 1, and the time of day is dropped. A last start on day
                // 10 at 23:00 with DueDays 3 is due from day 13 on.
                var dueDate = settings.LastStarted.Value.Date.AddDays(Math.Max(1, settings.DueDays));
                if (DateTime.Now.Date < dueDate)
                {
                    AppLog.Write("Noch nicht fällig. Letzter Start: " + settings.LastStarted.Value.ToString("yyyy-MM-dd HH:mm:ss") + ", nächster Termin: " + dueDate.ToString("yyyy-MM-dd"));
                    return;
                }
            }
        }

        Application.Run(new ReminderForm(settings, force));
    }
}
