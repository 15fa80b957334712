namespace GalmeZo;

// The logo and the icon are blank placeholder files (src/Resources): the real art is missing.
internal static class AppImages
{
    public static Image HeaderLogo { get; } = Image.FromStream(Resource("HeaderLogo.png"));

    public static void ApplyAppIcon(Form form) => form.Icon = new Icon(Resource("AppIcon.ico"));

    private static Stream Resource(string name) => typeof(AppImages).Assembly.GetManifestResourceStream(name)!;
}
