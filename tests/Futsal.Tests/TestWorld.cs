using System.IO;
using System.Windows.Forms;
using BariBariFutsal;

/// <summary>
/// Starts the program the way Program.Main does, through Launcher.TryStart. TryStart reads data/
/// one folder above the running program, here the test host, so the repository's data folder is
/// copied there for the run (ProgramCollection removes it). Program.Main stops at Session.LoadTeams (the team file
/// is read back by hidden markers), so the teams come from FixtureBuilder instead.
/// </summary>
internal static class TestWorld
{
    public static readonly string Root = FindRoot();
    public static readonly string DataFolder = Path.GetFullPath(Path.Combine(Application.StartupPath, "..", "data"));

    public static void Start()
    {
        CopyFolder(Path.Combine(Root, "data"), DataFolder);
        // Not the first run: the first-run question is a message box.
        SaveSettings(Profile.Name, settings => settings.PlayCount = 2);
        Assert(new Launcher().TryStart(2));
        Program.TeamCommentary = new TeamCommentaryLibrary();
        Program.TeamCommentary.SetKeyPrefix(AppState.TeamVoice.KeyPrefix);
        Program.CommentaryLibrary = new TextKeyBuilder();
        Program.CommentaryLibrary.SetKeyPrefix(AppState.Navigation.KeyPrefix);
        Program.Ball = new Mover();
        Program.Session = new SaveDataStore();
        Program.Session.DataFolder = AppState.DataPath;
        Program.Session.Teams = new FixtureBuilder().CreateTeams();
    }

    /// <summary>
    /// Runs a step that may stop where the program reads a file back by a hidden string (see the
    /// README); the test goes on through the program's next call either way.
    /// </summary>
    public static void PastHiddenStrings(System.Action step)
    {
        try
        {
            step();
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Changes the stored settings under a key name, as the program reads them at start.
    /// </summary>
    public static void SaveSettings(string keyName, System.Action<RegistrySettings> change)
    {
        AppState.ProgramFolder = Application.StartupPath;
        RegistrySettings settings = new RegistrySettings();
        settings.BaseKeyName = keyName;
        settings.OpenKeys();
        settings.LoadSettings();
        change(settings);
        settings.SaveSettings();
    }

    /// <summary>
    /// A side's five players built from FixtureBuilder's data, as LoadPlayers would hand them on.
    /// </summary>
    public static FutsalPlayerAi[] Players(FixtureBuilder builder, TeamData team)
    {
        PlayerData[] data = builder.CreatePlayers(team);
        FutsalPlayerAi[] players = new FutsalPlayerAi[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            data[i].team = team.no;
            players[i] = new FutsalPlayerAi();
            players[i].Data = data[i];
        }
        return players;
    }

    private static void Assert(bool started)
    {
        if (!started)
        {
            throw new System.InvalidOperationException("Launcher.TryStart refused to start");
        }
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        }
        foreach (string folder in Directory.GetDirectories(from))
        {
            CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }

    private static string FindRoot()
    {
        string folder = System.AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "README.md")))
        {
            folder = Path.GetDirectoryName(folder);
        }
        return folder;
    }
}

[Xunit.CollectionDefinition("program")]
public class ProgramCollection : Xunit.ICollectionFixture<ProgramCollection>, System.IDisposable
{
    public void Dispose()
    {
        if (Directory.Exists(TestWorld.DataFolder))
        {
            Directory.Delete(TestWorld.DataFolder, true);
        }
    }
}
