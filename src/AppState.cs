using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The program's global state; Launcher.TryStart fills it.
/// </summary>
internal static class AppState
{
    /// <summary>The profile and registry key name.</summary>
    public static string ProfileName;
    /// <summary>The start mode handed to TryStart.</summary>
    public static int StartMode;
    public static bool NoSound;
    public static bool aag;
    /// <summary>1 in debug mode (Ctrl+Shift at start).</summary>
    public static int DebugMode;
    /// <summary>The program's own folder.</summary>
    public static string ProgramFolder;
    /// <summary>The folder above the program's own, which holds data\.</summary>
    public static string BaseFolder;
    /// <summary>The chosen profile's data folder.</summary>
    public static string ProfileFolder;
    /// <summary>The profile's patch folder.</summary>
    public static string PatchFolder;
    /// <summary>The user's application data folder for this profile.</summary>
    public static string UserFolder;
    /// <summary>The game config file in UserFolder.</summary>
    public static string GameConfigFile;
    /// <summary>The temp folder in UserFolder.</summary>
    public static string TempFolder;
    /// <summary>The BGM config folder in UserFolder.</summary>
    public static string BgmConfigFolder;
    /// <summary>The folder SaveDataStore reads and writes at start, with its trailing separator.</summary>
    public static string DataPath;
    public static int StartOption;
    public static bool StartFlag;

    public static RegistrySettings Settings;
    public static SceneState Scene;
    public static LogFile Logger;
    public static VoiceFolder Voices;
    public static TextTable Messages;
    public static InputMode CurrentInputMode;

    public static SoundChannel Navigation;
    public static SoundChannel Images;
    public static SoundChannel Session;
    public static SoundChannel SoundPlayer;
    public static SoundChannel TeamVoice;
    public static SoundChannel Commentator;

    public static PacketChannel Packets;
    public static GamePadInput Pad;

    /// <summary>The three slot-source choices: keep the files together, split them, pick a layout.</summary>
    public static int SlotTogether;
    public static int SlotSplit;
    public static int SlotLayout;
    /// <summary>The voice and image slot numbers.</summary>
    public static int VoiceSlot;
    public static int ImageSlotNumber;

    /// <summary>
    /// The data folders under data\ (the profiles), by name.
    /// </summary>
    public static List<string> GetProfileFolders()
    {
        List<string> names = new List<string>();
        string folder = Path.Combine(BaseFolder, "data");
        if (!Directory.Exists(folder))
        {
            return names;
        }
        foreach (string path in Directory.GetDirectories(folder))
        {
            names.Add(Path.GetFileName(path));
        }
        names.Sort(StringComparer.Ordinal);
        return names;
    }

    /// <summary>
    /// True when the profile's data folder is missing.
    /// </summary>
    public static bool IsProfileMissing(string name)
    {
        return !GetProfileFolders().Contains(name);
    }

    /// <summary>
    /// Sets up what TryStart uses after it: the slot choices and numbers, the start option from the
    /// command line, the packet channel and the pad.
    /// </summary>
    public static void Initialize()
    {
        SlotTogether = 1;
        SlotSplit = 2;
        SlotLayout = 3;
        VoiceSlot = 0;
        ImageSlotNumber = 1;
        string[] args = Environment.GetCommandLineArgs();
        StartOption = args.Length > 1 ? Geometry.ParseInt(args[1]) : 0;
        Packets = new PacketChannel();
        Pad = new GamePadInput();
    }

    private static string questionTitle = string.Empty;

    /// <summary>
    /// Sets the title the following Ask questions show.
    /// </summary>
    public static void SetQuestionTitle(string title)
    {
        questionTitle = title;
    }

    /// <summary>
    /// Asks a yes/no question under the title SetQuestionTitle set; true for yes.
    /// </summary>
    public static bool Ask(string question)
    {
        return MessageBox.Show(question, questionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }
}

internal static class Profile
{
    /// <summary>The profile and registry key name.</summary>
    public static string Name = "Futsal";
}

internal enum InputMode
{
    Keyboard,
    Pad
}

/// <summary>
/// Where the program is: the current scene's name.
/// </summary>
internal sealed class SceneState
{
    public string Name = string.Empty;
}

/// <summary>
/// The voice folder the start found.
/// </summary>
internal sealed class VoiceFolder
{
    public string Folder = string.Empty;

    public void SetFolder(string folder)
    {
        this.Folder = folder;
    }
}

/// <summary>
/// Slot layouts: each entry is one layout folder under a channel's folder.
/// </summary>
public sealed class SlotLayouts
{
    public sealed class Layout
    {
        /// <summary>The layout's label, its folder name.</summary>
        public string Label;
    }
}

/// <summary>
/// The program's log: one line a call, appended to futsal.log in the temp folder.
/// </summary>
internal sealed class LogFile
{
    public string LogPath = Path.Combine(Path.GetTempPath(), "futsal.log");

    public void Write(string line)
    {
        File.AppendAllText(this.LogPath, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
    }

    public void DeleteFile(string path)
    {
        this.DeleteFiles(new string[] { path });
    }

    public void DeleteFiles(string[] paths)
    {
        foreach (string path in paths)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

/// <summary>
/// The UI text table: lines "group,index,text" read from a UTF-8 file.
/// </summary>
internal sealed class TextTable
{
    private Dictionary<long, string> texts = new Dictionary<long, string>();

    public void Load(string path)
    {
        this.texts.Clear();
        if (!File.Exists(path))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(path, System.Text.Encoding.UTF8))
        {
            string[] fields = line.Split(new char[] { ',' }, 3);
            int group, index;
            if (fields.Length == 3 && int.TryParse(fields[0], out group) && int.TryParse(fields[1], out index))
            {
                this.texts[Key(group, index)] = fields[2].Replace("\\n", "\n");
            }
        }
    }

    /// <summary>
    /// An empty string when the table has no such entry.
    /// </summary>
    public string GetText(int group, int index)
    {
        return this.GetText(group, index, string.Empty);
    }

    public string GetText(int group, int index, string fallback)
    {
        string text;
        return this.texts.TryGetValue(Key(group, index), out text) ? text : fallback;
    }

    private static long Key(int group, int index)
    {
        return ((long)group << 32) | (uint)index;
    }
}
