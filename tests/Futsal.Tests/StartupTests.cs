/*
 * Checks what Launcher.TryStart sets up in AppState, when it refuses to start, and the stored
 * settings and slot questions it reads. Most tests start through TestWorld.Start and answer
 * dialogs through Ui.AnswerDialogs. WithLayouts adds two layout folders under the voice folder for
 * the slot tests and removes them afterwards.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

[Collection("program")]
public class StartupTests
{
    [Fact]
    public void TryStartFillsTheStateFromTheFirstProfileWhenTheSavedOneIsMissing()
    {
        // TestWorld.Start below writes PlayCount 2 under the same key before calling TryStart. So
        // the 1 stored here never reaches TryStart; only the missing profile name does.
        TestWorld.SaveSettings(Profile.Name, settings =>
        {
            settings.SelectedProfile = "Gone";
            settings.PlayCount = 1;
        });
        // The second profile folder, Zulu, sorts after Futsal, and Futsal, the first one, is what
        // replaces the missing Gone.
        Directory.CreateDirectory(Path.Combine(TestWorld.DataFolder, "Zulu"));

        TestWorld.Start();

        Assert.Equal("Futsal", AppState.Settings.SelectedProfile);
        Assert.Equal(2, AppState.Settings.PlayCount);
        // These paths are built with backslashes whatever the host.
        Assert.EndsWith("\\data\\Futsal", AppState.ProfileFolder);
        Assert.Equal(AppState.ProfileFolder + "\\voice\\", AppState.Navigation.Folder);
        Assert.Equal(AppState.ProfileFolder + "\\image\\", AppState.Images.Folder);
        // The UI text table shipped in data/Futsal/text.
        Assert.Equal("フットサル", AppState.Messages.GetText(1, 1));
        // An entry that is not in the text table gives an empty string.
        Assert.Equal(string.Empty, AppState.Messages.GetText(1, 999));
        Assert.EndsWith("bgm_config\\", AppState.DataPath);
        Assert.Equal(InputMode.Keyboard, AppState.CurrentInputMode);
        Assert.Equal("game_title", AppState.Scene.Name);
        Assert.NotNull(AppState.Packets);
        Assert.NotNull(AppState.Pad);
        Assert.Equal(new[] { "Futsal", "Zulu" }, AppState.GetProfileFolders().ToArray());
        Assert.True(AppState.IsProfileMissing("Gone"));
        Assert.False(AppState.IsProfileMissing("Zulu"));
        Directory.Delete(Path.Combine(TestWorld.DataFolder, "Zulu"));
    }

    [Fact]
    public void TryStartRefusesWhileAnotherCopyRuns()
    {
        // A process under this process's name, as a second copy of the program would be.
        string name = Process.GetCurrentProcess().ProcessName;
        string folder = Path.Combine(Path.GetTempPath(), "second-copy");
        Directory.CreateDirectory(folder);
        string copy = Path.Combine(folder, name);
        // Copying /bin/sleep under this process's name and running it for 30 seconds makes a
        // second process with the same ProcessName.
        File.Copy("/bin/sleep", copy, true);
        Process.Start("chmod", "+x " + copy).WaitForExit();
        using (Process other = Process.Start(copy, "30"))
        {
            try
            {
                // TryStart must refuse while that copy runs. The copy is killed in finally either
                // way.
                Assert.False(new Launcher().TryStart(2));
            }
            finally
            {
                other.Kill();
            }
        }
    }

    [Fact]
    public void SettingsReadBackUnderTheirPairedNames()
    {
        // A key name of its own keeps these values out of the profile the other tests use.
        TestWorld.SaveSettings("FutsalSettingsTest", settings =>
        {
            settings.UserName = "name";
            settings.Field3Value = "club";
            settings.Rank = 7;
            settings.AutoRestore = true;
            // A negative LastVersion and index 1 of both slot arrays check that signs and array
            // entries come back unchanged.
            settings.LastVersion = -150;
            settings.SlotSources[1] = 3;
            settings.SlotLabels[1] = "B";
        });

        RegistrySettings read = new RegistrySettings();
        read.BaseKeyName = "FutsalSettingsTest";
        read.OpenKeys();
        read.LoadSettings();
        Assert.Equal("name", read.UserName);
        Assert.Equal("club", read.Field3Value);
        Assert.Equal(7, read.Rank);
        Assert.True(read.AutoRestore);
        Assert.Equal(-150, read.LastVersion);
        Assert.Equal(3, read.SlotSources[1]);
        Assert.Equal("B", read.SlotLabels[1]);
    }

    [Fact]
    public void TheFirstRunAsksWhetherToRestoreAutomatically()
    {
        TestWorld.Start();
        // PlayCount 0 with AutoRestore off is saved, so TryStart treats this as the first run and
        // asks the question.
        AppState.Settings.PlayCount = 0;
        AppState.Settings.AutoRestore = false;
        AppState.Settings.SaveSettings();
        bool started = false;
        var asked = Ui.AnswerDialogs(null, string.Empty, DialogResult.Yes, () => started = new Launcher().TryStart(2));
        Assert.True(started);
        Assert.Contains(asked, text => text.Contains("次から自動で再開しますか？"));
        Assert.True(AppState.Settings.AutoRestore);
        // Answering Yes turns AutoRestore on, and PlayCount ends at 2.
        Assert.Equal(2, AppState.Settings.PlayCount);
    }

    [Fact]
    public void TheSlotQuestionsOfferThePickFromTheLayoutList()
    {
        WithLayouts(() =>
        {
            // "No split?" no; "pick from the list?" yes; the list's first row, OK.
            var asked = Ui.AnswerDialogs(null, string.Empty, new[] { DialogResult.No, DialogResult.Yes, DialogResult.OK },
                () => Assert.True(new Launcher().ProcessSlot(AppState.VoiceSlot)));
            // Exactly three dialogs appear: the two questions, then the selection list.
            Assert.Equal(3, asked.Count);
            Assert.Contains("ファイル分けしない", asked[0]);
            Assert.Contains("音声の設定", asked[0]);
            Assert.StartsWith("SelectionDialog", asked[2]);
            // The voice slot now stores SlotLayout as its source and the list's first row,
            // LayoutA, as its label. Its key prefix becomes the voice folder plus LayoutA and a
            // backslash.
            Assert.Equal(AppState.SlotLayout, AppState.Settings.SlotSources[AppState.VoiceSlot]);
            Assert.Equal("LayoutA", AppState.Settings.SlotLabels[AppState.VoiceSlot]);
            Assert.Equal(AppState.Navigation.Folder + "LayoutA\\", AppState.Navigation.KeyPrefix);
        });
    }

    [Fact]
    public void RefreshSlotsHandsTheStoredLayoutToEachChannel()
    {
        WithLayouts(() =>
        {
            AppState.Settings.SlotSources[AppState.VoiceSlot] = AppState.SlotLayout;
            AppState.Settings.SlotLabels[AppState.VoiceSlot] = "LayoutB";
            // With SlotTogether, the image slot's key prefix stays equal to its folder, while the
            // voice slot's stored label becomes part of its prefix.
            AppState.Settings.SlotSources[AppState.ImageSlotNumber] = AppState.SlotTogether;
            new Launcher().RefreshSlots();
            Assert.Equal(AppState.Navigation.Folder + "LayoutB\\", AppState.Navigation.KeyPrefix);
            Assert.Equal(AppState.Images.Folder, AppState.Images.KeyPrefix);
        });
    }

    /// <summary>
    /// Starts the program with two layouts in the voice folder, LayoutA and LayoutB.
    /// </summary>
    private static void WithLayouts(System.Action test)
    {
        TestWorld.Start();
        // The program's folder uses backslashes. They are turned into '/' so the Directory calls
        // here work on the test host.
        string voice = AppState.Navigation.Folder.Replace('\\', '/');
        Directory.CreateDirectory(Path.Combine(voice, "LayoutA"));
        Directory.CreateDirectory(Path.Combine(voice, "LayoutB"));
        try
        {
            test();
        }
        finally
        {
            // Directory.Delete without recursion needs both folders to be empty, and the tests put
            // nothing in them.
            Directory.Delete(Path.Combine(voice, "LayoutA"));
            Directory.Delete(Path.Combine(voice, "LayoutB"));
        }
    }
}
