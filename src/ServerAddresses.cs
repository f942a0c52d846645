using System.Configuration;

/// <summary>
/// The ranking server's addresses, from the program's .config (appSettings).
/// </summary>
internal static class df
{
    public static string akl = Setting("SubmitUrl");
    public static string akm = Setting("RankingUrl");
    public static string akn = Setting("RecordsUrl");
    public static string ako = Setting("ExtraUrl");
    public static string akp = Setting("BaseUrl");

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
    public static string apw = df.Setting("TemplateUrl");
    public static string apx = df.Setting("AlternateTemplateUrl");
    public static string apy = df.Setting("RecordUrl");
    public static string apz = df.Setting("PresetOneUrl");
    public static string aqa = df.Setting("PresetTwoUrl");
}

/// <summary>
/// The file names handed to the companion program.
/// </summary>
internal static class DataFileNames
{
    public static string apt = "game.dat";
    public static string apu = "viewer";
    public static string apv = "slot";
}
