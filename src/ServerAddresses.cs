using System.Configuration;

/// <summary>
/// The ranking server's addresses, from the program's .config (appSettings).
/// </summary>
internal static class ServerAddresses
{
    public static string SubmitUrl = Setting("SubmitUrl");
    public static string RankingUrl = Setting("RankingUrl");
    public static string RecordsUrl = Setting("RecordsUrl");
    public static string ExtraUrl = Setting("ExtraUrl");
    public static string BaseUrl = Setting("BaseUrl");

    public static string Setting(string name)
    {
        return ConfigurationManager.AppSettings[name] ?? string.Empty;
    }
}

/// <summary>
/// The page templates and presets the menu opens, from the program's .config.
/// </summary>
internal static class PresetCodes
{
    public static string TemplateUrl = ServerAddresses.Setting("TemplateUrl");
    public static string AlternateTemplateUrl = ServerAddresses.Setting("AlternateTemplateUrl");
    public static string RecordUrl = ServerAddresses.Setting("RecordUrl");
    public static string PresetOneUrl = ServerAddresses.Setting("PresetOneUrl");
    public static string PresetTwoUrl = ServerAddresses.Setting("PresetTwoUrl");
}

/// <summary>
/// The file names handed to the companion program.
/// </summary>
internal static class DataFileNames
{
    public static string GameFile = "game.dat";
    public static string Viewer = "viewer";
    public static string Slot = "slot";
}
