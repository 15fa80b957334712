namespace GalmeZo;

internal static class AppLog
{
    public static void Write(string message)
        => File.AppendAllText(AppPaths.LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine);
}
