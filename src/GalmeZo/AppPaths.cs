namespace GalmeZo;

internal static class AppPaths
{
    private static readonly string DataFolder = Directory.CreateDirectory(
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ALVENEX-Syncovery-Benutzerpflichten-Waechter")).FullName;

    public static string ExePath => Application.ExecutablePath;
    public static string LogPath => Path.Combine(DataFolder, "Benutzerpflichten-Waechter.log");
    public static string SettingsPath => Path.Combine(DataFolder, "settings.xml");
}
