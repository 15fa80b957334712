namespace GalmeZo;

internal static class DueProgress
{
    public static int GetRemainingDays(Settings settings)
        => settings.LastStarted.HasValue ? (DueDate(settings) - DateTime.Now.Date).Days : 0;

    public static string MainLine(Settings settings)
    {
        if (!settings.LastStarted.HasValue)
            return "Noch nie gestartet: Erinnerung ist sofort fällig.";

        var remaining = GetRemainingDays(settings);
        var due = DueDate(settings).ToString("dd.MM.yyyy");
        if (remaining > 0)
            return "Noch " + Days(remaining) + " bis zur nächsten Erinnerung am " + due + ".";
        return remaining == 0
            ? "Heute fällig (" + due + ")."
            : "Seit " + Days(-remaining, "Tagen") + " überfällig (fällig seit " + due + ").";
    }

    public static string ReminderLine(Settings settings)
    {
        if (!settings.LastStarted.HasValue)
            return "Sofort fällig";

        var remaining = GetRemainingDays(settings);
        if (remaining > 0)
            return "Noch " + Days(remaining);
        return remaining == 0 ? "Heute fällig" : Days(-remaining, "Tage") + " überfällig";
    }

    private static DateTime DueDate(Settings settings)
        => settings.LastStarted!.Value.Date.AddDays(Math.Max(1, settings.DueDays));

    private static string Days(int count, string plural = "Tage")
        => count == 1 ? "1 Tag" : count + " " + plural;
}
