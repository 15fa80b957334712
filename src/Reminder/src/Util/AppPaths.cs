namespace GalmeZo;

internal static class AppPaths
{
    public static string ExePath => Application.ExecutablePath;
    public static string LogPath => Path.Combine(DataFolder, "Benutzerpflichten-Waechter.log");
    public static string SettingsPath => Path.Combine(DataFolder, "settings.xml");

    private static string DataFolder
    {
        get
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ALVENEX-Syncovery-Benutzerpflichten-Waechter");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
