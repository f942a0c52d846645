/*
 * Opens MainForm offline and checks its top menu, menu bar, pad bindings and a few menu flows by
 * calling the form's handlers and reading its fields through Ui. Open, Screen and Choose are
 * shared with LeagueTests. Each test opens its own form in a using block so the form is disposed
 * at the end.
 */
using System.Windows.Forms;
using Xunit;

[Collection("program")]
public class MainWindowTests
{
    /// <summary>
    /// Starts TestWorld and clears both NetFlags before building the form, so it loads neither
    /// online nor as host.
    /// </summary>
    internal static MainForm Open()
    {
        TestWorld.Start();
        NetFlags.Online = false;
        NetFlags.Host = false;
        MainForm form = new MainForm();
        // A resumable companion session would relaunch the companion and end this process.
        form.CheckOnLoad = false;
        form.Show();
        return form;
    }

    internal static MainForm.Screen2 Screen(MainForm form)
    {
        // Reads the currentScreen field, which holds the screen the form shows now.
        return Ui.Get<MainForm.Screen2>(form, "currentScreen");
    }

    internal static void Choose(MainForm form, int choice)
    {
        // OnMenuChosen drops a choice that comes within 500 ms of the last one.
        form.LastTickCount = 0;
        Ui.Call(form, "OnMenuChosen", choice);
    }

    [Fact]
    public void TheWindowLoadsToTheTopMenuWithItsMenuBar()
    {
        using (MainForm form = Open())
        {
            Assert.Equal(MainForm.Screen2.TOPメニュー, Screen(form));
            Assert.Equal("フットサル", form.Text);
            MenuStrip menu = Ui.Get<MenuStrip>(form, "menuStrip");
            ToolStripMenuItem game = (ToolStripMenuItem)menu.Items[0];
            Assert.Equal("ゲーム", game.Text);
            Assert.Equal(new[] { "フリー対戦", "リーグ戦", "勝ち抜きカップ", "終了" },
                new[] { game.DropDownItems[0].Text, game.DropDownItems[1].Text, game.DropDownItems[2].Text, game.DropDownItems[3].Text });
            // BuildMenu adds the start, pages, net and tools menus.
            Assert.Equal(5, menu.Items.Count);
            ToolStripMenuItem tools = (ToolStripMenuItem)menu.Items[4];
            Assert.Equal("ツール", tools.Text);
            Assert.Equal("音声と画像の設定", tools.DropDownItems[6].Text);
            // The pad has its buttons bound to the game's keys.
            Assert.Equal(Keys.A, AppState.Pad.StartKey);
            Assert.Equal(Keys.Return, AppState.Pad.RightShoulderKey);
            Assert.Contains(Keys.V, AppState.Pad.WatchedKeys);
            // Of the packets waiting, only the newest is read; the older ones are not read later.
            GamePadInput pad = new GamePadInput();
            pad.PendingPadStates.Add(new GamePadInput.PadState { PacketNumber = 1 });
            pad.PendingPadStates.Add(new GamePadInput.PadState { PacketNumber = 2 });
            Assert.True(pad.ReadLatestState());
            Assert.Equal(2, pad.PacketNumber);
            // With the pending list already read, a second read finds nothing and returns false.
            Assert.False(pad.ReadLatestState());
            // The window handle is shared for other programs.
            Assert.Equal((int)form.Handle, Ui.Get<object>(form, "channel") is RemoteChannel channel ? channel.sharedState.GetValues()[0] : 0);
        }
    }

    [Fact]
    public void AFreeMatchAsksForTheTeamThenTheOpponentThenTheTime()
    {
        using (MainForm form = Open())
        {
            Choose(form, 2);
            Assert.Equal(MainForm.Screen2.チーム選択, Screen(form));
            // Choice 100 goes back one step: from team choice to the top menu, and from opponent
            // choice to team choice.
            Choose(form, 100);
            Assert.Equal(MainForm.Screen2.TOPメニュー, Screen(form));
            Choose(form, 2);
            Choose(form, 5);
            Assert.Equal(MainForm.Screen2.対戦相手選択, Screen(form));
            Choose(form, 100);
            Assert.Equal(MainForm.Screen2.チーム選択, Screen(form));
            // Picking team 5 and then opponent 5 reaches the time choice. Choice 61 then refuses
            // the pair, shows the message and returns to team choice.
            Choose(form, 5);
            Choose(form, 5);
            Assert.Equal(MainForm.Screen2.時間選択, Screen(form));
            // A team cannot meet itself: the message shows and the team choice comes back.
            var dialogs = Ui.AnswerDialogs(form, string.Empty, () => Choose(form, 61));
            Assert.Contains(dialogs, text => text.Contains("同じチームどうしは対戦できません。"));
            Assert.Equal(MainForm.Screen2.チーム選択, Screen(form));
        }
    }

    [Fact]
    public void ResultScreensLeadOnByWhatTheyShow()
    {
        using (MainForm form = Open())
        {
            // Return on the game-over panel leads to the top menu.
            Ui.Call(form, "ShowScreen", MainForm.Screen2.ゲームオーバー);
            Control panel = Ui.Get<Control>(form, "resultPanel");
            Assert.True(panel.Visible);
            Ui.Press(panel, Keys.Return);
            Assert.Equal(MainForm.Screen2.TOPメニュー, Screen(form));

            // From the championship screen, Return leads to the net record screen, and its choice
            // 81 leads back to the top menu.
            Ui.Call(form, "ShowScreen", MainForm.Screen2.優勝);
            form.LastTickCount = 0;
            Ui.Press(panel, Keys.Return);
            Assert.Equal(MainForm.Screen2.ネット記録, Screen(form));
            Choose(form, 81);
            Assert.Equal(MainForm.Screen2.TOPメニュー, Screen(form));
        }
    }

    [Fact]
    public void SystemSettingsToggleTheAutomaticResume()
    {
        using (MainForm form = Open())
        {
            // Choice 400 opens the system settings. Choice 405 flips AutoRestore and reports it in
            // a dialog, answered here with an empty string.
            Choose(form, 400);
            Assert.Equal(MainForm.Screen2.システム設定, Screen(form));
            bool before = AppState.Settings.AutoRestore;
            var dialogs = Ui.AnswerDialogs(form, string.Empty, () => Choose(form, 405));
            Assert.Equal(!before, AppState.Settings.AutoRestore);
            Assert.Contains(dialogs, text => text.Contains("自動再開を切り替えました。"));
            Choose(form, 100);
            Assert.Equal(MainForm.Screen2.TOPメニュー, Screen(form));
            // Choice 9 on the top menu opens the ネット参照 screen.
            Choose(form, 9);
            Assert.Equal(MainForm.Screen2.ネット参照, Screen(form));
        }
    }
}
