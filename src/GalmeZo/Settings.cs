using System.Runtime.Serialization;

namespace GalmeZo;

[DataContract(Namespace = "")]
internal sealed class Settings
{
    private static readonly DataContractSerializer Serializer = new(typeof(Settings));

    [DataMember] public string TargetLinkPath { get; set; } = "";
    [DataMember] public int DueDays { get; set; } = 7;
    [DataMember] public string DailyTime { get; set; } = "09:00";
    [DataMember] public bool CheckAtLogon { get; set; }
    [DataMember] public DateTime? LastStarted { get; set; }
    [DataMember] public DateTime? SnoozeUntil { get; set; }

    public static Settings Load()
    {
        if (!File.Exists(AppPaths.SettingsPath))
            return new Settings();

        using var stream = File.OpenRead(AppPaths.SettingsPath);
        return (Settings)Serializer.ReadObject(stream)!;
    }

    public void Save()
    {
        using var stream = File.Create(AppPaths.SettingsPath);
        Serializer.WriteObject(stream, this);
    }
}
