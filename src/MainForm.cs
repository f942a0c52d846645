/*
 * Drives a futsal game through a set of screens. ShowScreen hides the four full-window views,
 * stops all sound, builds the one view that matches a Screen2 value, and records that value in
 * currentScreen. Menu picks, panel commands, result commands and match commands come back to
 * handlers that branch on currentScreen and playMode and then call ShowScreen again. League and
 * cup progress are kept on Program.Session as Game and Standings, and are updated by SaveLeague,
 * UpdateCup, RecordPlayerMatch and SimulateOtherMatches. In network play, team picks and the match
 * time go out through ForwardEvent and come in through OnRecordEvent, and ProcessNetResult decides
 * when the game starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using BariBariFutsal;

public sealed partial class MainForm : MainWindow
{


    /// <summary>
    /// Each value is one screen that ShowScreen can build. currentScreen holds the value shown
    /// last, and OnMenuChosen, OnPanelCommand and OnResultCommand read it to decide what a choice
    /// means.
    /// </summary>
    public enum Screen2
    {
        TOPメニュー,
        ゲーム続き,
        ゲーム,
        ネット参照,
        システム設定,
        ゲームオーバー,
        優勝,
        予選突破,
        決勝突破,
        チーム選択,
        時間選択,
        対戦相手選択,
        記録,
        リーグ,
        リーグ結果,
        ネット待ち,
        ネット記録
    }

    /// <summary>
    /// Assigned at the end of ShowScreen. Until MainForm_Load first calls ShowScreen it holds the
    /// enum default, which is the first member, TOPメニュー.
    /// </summary>
    MainForm.Screen2 currentScreen;

    /// <summary>
    /// Chosen from the top menu. Cast to int, it is the key passed to SaveFileExists,
    /// DeleteSaveFile, WriteTextFile and ReadTextFile, so each mode keeps its own save.
    /// </summary>
    MainForm.PlayMode playMode;
    /// <summary>
    /// Match length handed to the match screen as ElapsedTicks for online and keyboard matches. The
    /// time screen sets it to (choice - 60) * 3000, so choice 61 gives 3000 and choice 69 gives
    /// 27000.
    /// </summary>
    int matchTime = 5;
    /// <summary>
    /// The two teams passed to StartMatch, index 0 first and index 1 second. Online, the host fills
    /// index 0 and the guest fills index 1 with its own pick, and each side receives the other
    /// entry from the peer.
    /// </summary>
    int[] teamNos;
    /// <summary>
    /// Index into teamNos of this player's own team: 0 for the host or an offline player, 1 for a
    /// network guest. SaveLeague stores teamNos[teamSide] as the league team.
    /// </summary>
    int teamSide;
    /// <summary>
    /// Shared scheduler used for GetOpponentTeam and ChooseOpponent; stage building and rank checks
    /// create fresh LeagueScheduler objects instead.
    /// </summary>
    LeagueScheduler scheduler;
    /// <summary>
    /// Copied into matchScreen.IsSecondHalf when a game starts. It becomes true on the time screen,
    /// for every cup game and for a league game once the game count is past 5; a peer can set it
    /// through Septem data.
    /// </summary>
    bool secondHalf;
    private IContainer components;
    private LyricsView menuView;
    private MatchScreen matchScreen;
    private MatchPanel matchPanel;
    private MenuStrip menuStrip;
    private ToolStripMenuItem fileMenuItem;
    private ToolStripMenuItem leagueMenuItem;
    private ToolStripMenuItem exitMenuItem;
    private ResultPanel resultPanel;
    private ToolStripMenuItem freeMatchMenuItem;
    private ToolStripMenuItem cupMenuItem;

    /// <summary>
    /// Controls are created before the fields are set, and playMode starts as 未設定 until a top-menu
    /// choice replaces it.
    /// </summary>
    public MainForm()
    {
        this.InitializeComponent();

        this.scheduler = new LeagueScheduler();
        this.teamNos = new int[2];
        this.teamSide = 0;
        this.CheckOnLoad = true;
        this.playMode = MainForm.PlayMode.未設定;
    }
    //コールバックメソッド
    //画面が初期化された時にする処理 
    void MainForm_Load(object sender, EventArgs e)
    {
        // The menu is built before its texts are applied, because ApplyMenuTexts reaches items by
        // index.
        this.BuildMenu(this.menuStrip, 0);
        this.ApplyMenuTexts(this.menuStrip);

        // Two slots, one for the local side (slot 0) and one for the peer (slot 1), matching the
        // slot numbers passed to ProcessNetResult.
        this.Log = new SlotTracker();
        this.Log.Initialize(2);
        // The sound objects are bound to the window handle only when sound is enabled; music
        // volume is then copied from Settings.LastVersion.
        if (!AppState.NoSound)
        {
            AppState.Navigation.InitSound(this.Handle);
            AppState.Images.InitSound(this.Handle);
            AppState.Session.InitSound(this.Handle);
            AppState.SoundPlayer.InitSound(this.Handle);
            AppState.Session.MusicVolume = AppState.Settings.LastVersion;
        }


        // Builds the first screen; this also sets currentScreen, so later menu choices are read as
        // top-menu choices.
        this.ShowScreen(MainForm.Screen2.TOPメニュー);

        // Keyboard input mode turns IsSecondHalf on and any other mode turns it off.
        this.UpdateHalfFlag();



    }






    #region internalメソッド
    /// <summary>
    /// Rebinds the pad for this window. The device is initialised for the handle, old bindings are
    /// cleared, each pad input is mapped to a keyboard key (A for start, Return and Escape for the
    /// shoulders, the arrow keys for the pad, Z X C V for buttons A B X Y), and ReleaseHeldKeys
    /// runs last, after the new map is in place.
    /// </summary>
    public override void RefreshState()
    {

        AppState.Pad.InitializeDevice(this.Handle);
        AppState.Pad.ClearKeyBindings();
        AppState.Pad.StartKey = Keys.A;
        AppState.Pad.RightShoulderKey = Keys.Return;
        AppState.Pad.LeftShoulderKey = Keys.Escape;
        AppState.Pad.DpadUpKey = Keys.Up;
        AppState.Pad.DpadDownKey = Keys.Down;
        AppState.Pad.DpadLeftKey = Keys.Left;
        AppState.Pad.DpadRightKey = Keys.Right;
        AppState.Pad.ButtonAKey = Keys.Z;
        AppState.Pad.ButtonBKey = Keys.X;
        AppState.Pad.ButtonXKey = Keys.C;
        AppState.Pad.ButtonYKey = Keys.V;
        AppState.Pad.ReleaseHeldKeys();
    }
    #endregion
    #region privateメソッド

    //画面を再表示する
    void ShowScreen(Screen2 screen)
    {
        // All four views are hidden first. Each branch below makes only its own view visible, so
        // exactly one view shows; a screen value with no branch leaves everything hidden.
        this.menuView.Visible = false;
        this.matchScreen.Visible = false;
        this.matchPanel.Visible = false;
        this.resultPanel.Visible = false;
        // The screen name is logged on every change, including the recursive call made when both
        // teams are the same.
        AppState.Logger.Write(screen.ToString());

        // All four sound objects are silenced so that no speech or music from the previous screen
        // carries over. The match screen and panel are resumed, and the menu items and result
        // lines are cleared, so every branch builds from empty lists.
        AppState.Session.StopSpeechAndMusic();
        AppState.SoundPlayer.StopSpeechAndMusic();
        AppState.Navigation.StopSpeechAndMusic();
        AppState.Images.StopSpeechAndMusic();
        this.matchScreen.ResumePlay();
        this.matchPanel.ResumePlay();
        this.menuView.ClearItems();
        this.resultPanel.ClearLines();

        //トップメニュー
        if (screen == Screen2.TOPメニュー)
        {

            // The numbers passed to DescribeAllDefault for the items are the same numbers
            // OnMenuChosen tests for TOPメニュー, such as 2, 3, 8, 400 and 501. Id 1 supplies the
            // heading.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(1));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(2));
            // Item 110, which opens the data folder viewer, is listed only when DebugMode is 1.
            if (AppState.DebugMode == 1)
            {
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(110));
            }
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(3));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(8));
            this.menuView.ScrollEnabled = true;
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(9));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(4));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(402));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(6));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(400));
            // Item 501 is offered only when Settings.TotalTime is above zero.
            if (AppState.Settings.TotalTime > 0)
            {
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(501));
            }
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(7));
            this.menuView.Show();
        }
        // The continue screen offers items 41 (continue), 42 (delete and restart) and 100 (back).
        // The save in slot 0 is loaded while the menu is built.
        if (screen == Screen2.ゲーム続き)
        {
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(40));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(41));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(42));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));

            Program.Session.LoadGame(0);

            this.menuView.Show();
        }
        //リザルト関係
        if (screen == Screen2.ゲームオーバー)
        {

            // Entry 50 plus one extra line. The panel is focused so its command reaches
            // OnResultCommand, which returns to the top menu from here.
            this.resultPanel.AddEntry(Program.CommentaryLibrary.DescribeAllDefault(50));
            this.resultPanel.AddLine(StringTable.arc(125150104));
            this.resultPanel.Visible = true;
            this.resultPanel.ShowLines();
            this.resultPanel.Focus();
        }
        // The three success screens share one layout and differ only in entry id: 51 for 優勝, 52
        // for 予選突破, 53 for 決勝突破.
        if (screen == Screen2.優勝 || screen == Screen2.予選突破 || screen == Screen2.決勝突破)
        {

            if (screen == Screen2.優勝)
            {
                this.resultPanel.AddEntry(Program.CommentaryLibrary.DescribeAllDefault(51));
            }
            else if (screen == Screen2.予選突破)
            {
                this.resultPanel.AddEntry(Program.CommentaryLibrary.DescribeAllDefault(52));
            }
            else
            {
                this.resultPanel.AddEntry(Program.CommentaryLibrary.DescribeAllDefault(53));
            }
            this.resultPanel.AddLine(StringTable.arc(125150125));
            this.resultPanel.ShowLines();
            this.resultPanel.Visible = true;
            this.resultPanel.Focus();
        }
        ////参加チーム
        if (screen == Screen2.チーム選択 || screen == Screen2.対戦相手選択)
        {
            // The team list and the opponent list share one builder; only the heading differs, 10
            // or 12.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            if (screen == Screen2.チーム選択)
            {
                this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(10));
            }
            else
            {
                this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(12));
            }
            // Teams are numbered 1 to 32. On the opponent list the player's own team, teamNos[0],
            // is skipped, so 31 teams appear there.
            for (int teamNo = 1; teamNo <= 32; teamNo++)
            {
                if (screen == Screen2.対戦相手選択 && teamNos[0] == teamNo)
                {
                    continue;
                }
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeCategoryFour(teamNo));
            }
            // The back item 100 is added only offline, so a network player has to pick a team or a
            // time.
            if (!NetFlags.Online)
            {
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));
            }

            this.menuView.Show();
        }
        //対戦時間選択
        if (screen == Screen2.時間選択)
        {
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(60));
            // Nine time items, ids 61 to 69. OnMenuChosen turns the chosen id into matchTime.
            for (int i = 0; i < 9; i++)
            {
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(61 + i));
            }
            if (!NetFlags.Online)
            {
                this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));
            }

            this.menuView.Show();
        }
        //ゲーム
        if (screen == Screen2.ゲーム)
        {
            // Free matches cannot use the same team twice. The league and cup are exempt because
            // they choose the opponent themselves below. On a clash a message is shown and team
            // selection is rebuilt; the return skips the currentScreen assignment, which the
            // recursive call has already made.
            if (this.playMode != MainForm.PlayMode.チャンピオンズカップ && this.playMode != MainForm.PlayMode.リーグ戦 && this.teamNos[0] == this.teamNos[1])
            {
                MessageBox.Show(AppState.Messages.GetText(5, 30));
                this.ShowScreen(MainForm.Screen2.チーム選択);
                return;

            }
            else
            {
                // Match state is reset before every game. LastPickIndex and KickoffState default
                // to -1, and the league and cup branches overwrite them.
                this.matchScreen.ResetMatchState();
                this.matchScreen.IsOnline = NetFlags.Online;
                this.matchScreen.IsHost = NetFlags.Host;
                this.matchScreen.LastPickIndex = -1;
                this.matchScreen.KickoffState = -1;
                Program.Session.ResetScores();
                if (this.playMode == MainForm.PlayMode.リーグ戦)
                {
                    // A new GameData is made only when the session has none. The player's team is
                    // written only in that case or on the first game (GameCnt 0), so a running
                    // league keeps its team.
                    GameDataFactory factory = new GameDataFactory();
                    GameData gameData = Program.Session.Game;
                    if (gameData == null)
                    {
                        gameData = factory.CreateGameData();
                        gameData.teamNo = this.teamNos[0];
                    }
                    else if (gameData.GameCnt == 0)
                    {
                        gameData.teamNo = this.teamNos[0];
                    }
                    this.teamNos[1] = this.scheduler.GetOpponentTeam(gameData);
                    // These read Program.Session.Game even when a new gameData was created just
                    // above, so Session.Game is expected to be set by this point.
                    this.matchScreen.LastPickIndex = Program.Session.Game.GameCnt;
                    // GameCnt / 4 in integer division gives 0 for games 0 to 3 and 1 for games 4
                    // to 7.
                    this.matchScreen.SkillBonus = Program.Session.Game.GameCnt / 4;
                    // This false is overwritten below by the secondHalf field, which is set true
                    // just after once the count is past 5.
                    this.matchScreen.IsSecondHalf = false;
                    this.matchScreen.ElapsedTicks = TimingConstants.MaxDelayMs;
                    this.matchScreen.KickoffState = 1;
                    if (Program.Session.Game.GameCnt > 5)
                    {
                        this.secondHalf = true;
                    }
                }
                else if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                {
                    // Standings are created from teamNos[0] only on the first cup game. After that
                    // teamNos[0] is replaced by the stored team, so a loaded cup plays its saved
                    // team, and GetNextEnemy supplies the opponent.
                    if (Program.Session.Standings == null)
                    {
                        Program.Session.CreateStandings(this.teamNos[0]);
                    }
                    this.teamNos[0] = Program.Session.Standings.teamNo;
                    this.teamNos[1] = Program.Session.GetNextEnemy();
                    this.matchScreen.LastPickIndex = Program.Session.Standings.GameCnt;
                    // GameCnt / 8, so games 0 to 7 give 0 and game 16 gives 2. Every cup game sets
                    // secondHalf.
                    this.matchScreen.SkillBonus = Program.Session.Standings.GameCnt / 8;
                    this.matchScreen.KickoffState = 2;
                    this.matchScreen.ElapsedTicks = TimingConstants.MaxDelayMs;
                    this.secondHalf = true;
                }
                else if (this.matchScreen.IsOnline)
                {
                    this.matchScreen.ElapsedTicks = this.matchTime;
                }
                else if (AppState.CurrentInputMode == InputMode.Keyboard)
                {
                    this.matchScreen.ElapsedTicks = this.matchTime;
                }
                else
                {
                    this.matchScreen.ElapsedTicks = TimingConstants.MinDelayMs;
                }
                this.matchScreen.IsSecondHalf = this.secondHalf;
                this.matchScreen.StartMatch(this.teamNos[0], this.teamNos[1], this.teamSide);
                this.matchScreen.Visible = true;
                this.matchScreen.Focus();
                // Offline, any saved match text for this playMode is applied after StartMatch, so
                // a continued game resumes its saved state; an empty save leaves the fresh match
                // in place.
                if (!this.matchScreen.IsOnline)
                {
                    this.RestoreSaved(1);
                }
            }
        }
        //ネット参照
        if (screen == Screen2.ネット参照)
        {
            // Items 91 to 94 each start a network mode handler in OnMenuChosen; 100 goes back.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(90));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(91));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(92));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(93));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(94));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));
            this.menuView.Show();
        }
        //システム設定
        if (screen == Screen2.システム設定)
        {
            // Items 403 to 408 each call one settings handler in OnMenuChosen; 100 goes back.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(401));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(403));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(404));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(405));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(406));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(407));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(408));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));
            this.menuView.Show();
        }
        if (screen == Screen2.記録)
        {
            // Item 21 saves and continues, 22 continues without saving, 100 returns to the top
            // menu.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(20));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(21));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(22));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(100));
            this.menuView.Show();
        }
        //リーグ戦
        if (screen == Screen2.リーグ || screen == Screen2.リーグ結果)
        {
            // The league table panel is used both before a league match (リーグ) and after one
            // (リーグ結果). IsFinal is set only for the result view. Its commands go to OnPanelCommand.
            AppState.Session.PlayMusic(StringTable.arc(125150095));
            this.matchPanel.ResetState();

            this.matchPanel.TeamIndex = teamNos[0];
            if (screen == Screen2.リーグ結果)
            {
                this.matchPanel.IsFinal = true;
            }
            this.matchPanel.PlayMatchCommentary();
            this.matchPanel.Visible = true;
            this.matchPanel.Focus();
        }
        //ネット記録確認
        if (screen == Screen2.ネット記録)
        {
            // After a free, league or cup run, item 82 passes the totals to RunMatchSetup; either
            // choice then returns to the top menu.
            this.menuView.SetDataPath(StringTable.arc(125150095));
            this.menuView.SetHeadings(Program.CommentaryLibrary.DescribeAllDefault(80));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(81));
            this.menuView.AddItemFromArray(Program.CommentaryLibrary.DescribeAllDefault(82));
            this.menuView.Show();
        }
        //ネット対戦相手待ち
        if (screen == Screen2.ネット待ち)
        {
            // The waiting screen stays up because OnResultCommand ignores input here; it is left
            // only when ProcessNetResult switches to the game.
            this.resultPanel.AddEntry(Program.CommentaryLibrary.DescribeAllDefault(30));
            this.resultPanel.Visible = true;
            this.resultPanel.ShowLines();
            this.resultPanel.Focus();
        }
        // The screen is recorded last, so OnMenuChosen and the other handlers dispatch on the
        // screen now shown; the recursive call for a bad team choice records its own and returns.
        this.currentScreen = screen;

    }
    /// <summary>
    /// Mode 1 starts a new league GameData. Any other mode loads slot 0; if that load returns null,
    /// SaveLeague(0) places a GameData into the session and the load is tried again. The player's
    /// team is then read from the loaded game.
    /// </summary>
    private void PrepareLeague(int mode)
    {

        if (mode == 1)
        {
            Program.Session.CreateGameData();
        }
        else
        {
            if (Program.Session.LoadGame(0) == null)
            {
                this.SaveLeague(0);
                Program.Session.LoadGame(0);
            }
            this.teamNos[0] = Program.Session.Game.teamNo;

        }
    }
    /// <summary>
    /// Creates cup standings for the chosen team; ShowScreen(ゲーム) later reads them.
    /// </summary>
    private void StartCup(int teamNo)
    {
        Program.Session.CreateStandings(teamNo);

    }
    /// <summary>
    /// Loads cup standings from slot 0 for a continued cup.
    /// </summary>
    private void LoadCup()
    {
        Program.Session.LoadStandings(0);
    }


    //メニュー操作
    private void OnMenuChosen(int choice)
    {
        if (this.IsRecentClick()) return;

        this.menuView.Visible = false;
        //トップメニュー
        if (this.currentScreen == Screen2.TOPメニュー)
        {
            // Free match goes to the continue screen when a save exists for its mode, and to team
            // selection otherwise.
            if (choice == 2)
            {
                this.playMode = MainForm.PlayMode.その他;
                if (Program.Session.SaveFileExists((int)this.playMode))
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム続き);
                    return;
                }
                else
                {
                    this.ShowScreen(MainForm.Screen2.チーム選択);

                }
            }
            // The league is continued when its mode save exists or CountSaves reports any save.
            // Otherwise fresh GameData is created before the team is picked.
            if (choice == 3)
            {
                this.playMode = MainForm.PlayMode.リーグ戦;
                if (Program.Session.SaveFileExists((int)this.playMode) || Program.Session.CountSaves() > 0)
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム続き);

                }
                else
                {
                    this.PrepareLeague(1);

                    this.ShowScreen(MainForm.Screen2.チーム選択);

                }
                return;
            }
            // Same as the league, but the cup checks CountGameFiles instead of CountSaves.
            if (choice == 8)
            {
                this.playMode = MainForm.PlayMode.チャンピオンズカップ;
                if (Program.Session.SaveFileExists((int)this.playMode) || Program.Session.CountGameFiles() > 0)
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム続き);

                }
                else
                {
                    this.ShowScreen(MainForm.Screen2.チーム選択);

                }
                return;
            }
            if (choice == 9)
            {
                this.ShowScreen(MainForm.Screen2.ネット参照);
                return;
            }
            // The items from here on run a handler without changing screen, so the menu is shown
            // again first.
            if (choice == 110)
            {
                this.menuView.Visible = true;
                this.LaunchViewer(Program.Session.DataFolder);
                return;
            }
            if (choice == 400)
            {
                this.ShowScreen(MainForm.Screen2.システム設定);
                return;
            }
            if (choice == 501)
            {
                this.menuView.Visible = true;
                this.OpenLatestReplay();
                return;
            }
            if (choice == 4)
            {
                this.menuView.Visible = true;
                this.OnPlayFromStartClick(null, null);
                return;
            }
            if (choice == 402)
            {
                this.menuView.Visible = true;
                this.OnOpenSavedClick(null, null);
                return;
            }
            if (choice == 6)
            {
                this.menuView.Visible = true;
                this.OnStartGameClick(null, null);
                return;
            }
            // 7 or a cancel closes the form; any other unmatched choice leaves the top menu in
            // place with focus.
            if (choice == 7 || choice == -1)
            {
                this.Close();
            }
            else
            {
                this.menuView.Visible = true;
                this.menuView.Focus();
            }
            return;
        }
        //ゲーム続き
        if (this.currentScreen == Screen2.ゲーム続き)
        {
            if (choice == 41)
            {
                // Saved games are played from the first side; a network match may have left 1.
                this.teamSide = 0;
                // Reads both team numbers from the first line of the save before the mode-specific
                // load. For the free mode those are the teams used; ShowScreen(ゲーム) then applies
                // the rest of the save through RestoreSaved(1).
                this.RestoreSaved(0);
                if (this.playMode == MainForm.PlayMode.リーグ戦)
                {
                    this.PrepareLeague(0);
                    // A league whose game phase is 4 goes straight to the match; any other phase
                    // first shows the league table.
                    if (Program.GetGamePhase() == 4)
                    {
                        this.ShowScreen(MainForm.Screen2.ゲーム);
                    }
                    else
                    {
                        this.ShowScreen(MainForm.Screen2.リーグ);
                    }
                }
                if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                {
                    this.LoadCup();
                    this.ShowScreen(MainForm.Screen2.ゲーム);
                }
                if (this.playMode == MainForm.PlayMode.その他)
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム);

                }
                return;
            }
            // Deletes this mode's save and starts again from team selection.
            if (choice == 42)
            {
                Program.Session.DeleteSaveFile((int)this.playMode);
                this.ShowScreen(MainForm.Screen2.チーム選択);
                return;
            }
            if (choice == 100 || choice == -1)
            {
                this.ShowScreen(MainForm.Screen2.TOPメニュー);

            }
            return;
        }
        //参加チーム
        if (this.currentScreen == Screen2.チーム選択)
        {
            // The menu stays visible online while the pick is exchanged.
            this.menuView.Visible = true;

            if (NetFlags.Online)
            {
                // The pick is sent to the peer as a one-element Single event. ProcessNetResult
                // records the local slot 0; until the peer's pick is recorded through
                // OnRecordEvent, the waiting screen is shown.
                int[] data = new int[1];
                data[0] = choice;
                if (NetFlags.Host)
                {
                    this.teamNos[0] = choice;
                    this.teamSide = 0;
                }
                else
                {
                    this.teamNos[1] = choice;
                    this.teamSide = 1;
                }
                this.ForwardEvent(0, ViewModes.Single, data);
                if (!this.ProcessNetResult(0, ViewModes.Single))
                {
                    this.ShowScreen(MainForm.Screen2.ネット待ち);
                }
            }
            else
            {
                if (choice == 100 || choice == -1)
                {
                    this.ShowScreen(MainForm.Screen2.TOPメニュー);

                }
                else
                {
                    // Offline the pick is always the player's team on side 0. The next screen
                    // depends on the mode: league setup, the cup's first game, opponent choice for
                    // a free match, or a direct game when no mode was set.
                    this.teamNos[0] = choice;
                    this.teamSide = 0;
                    if (this.playMode == MainForm.PlayMode.リーグ戦)
                    {
                        this.PrepareLeague(1);
                        this.ShowScreen(MainForm.Screen2.リーグ);

                    }
                    else if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                    {
                        this.StartCup(this.teamNos[0]);
                        this.ShowScreen(MainForm.Screen2.ゲーム);

                    }
                    else if (this.playMode == MainForm.PlayMode.その他)
                    {
                        this.ShowScreen(MainForm.Screen2.対戦相手選択);
                    }
                    else
                    {
                        this.ShowScreen(MainForm.Screen2.ゲーム);

                    }

                }

            }
            return;
        }
        //対戦相手
        if (this.currentScreen == Screen2.対戦相手選択)
        {
            // Back returns to team selection. Keyboard mode goes on to choose a match time; other
            // input modes start at once with MinDelayMs as the length.
            if (choice == 100 || choice == -1)
            {
                this.ShowScreen(MainForm.Screen2.チーム選択);
            }
            else
            {
                this.teamNos[1] = choice;
                if (AppState.CurrentInputMode == InputMode.Keyboard)
                {
                    this.ShowScreen(MainForm.Screen2.時間選択);
                }
                else
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム);
                }
            }
            return;
        }
        //対戦時間選択
        if (this.currentScreen == Screen2.時間選択)
        {
            // Any choice on the time screen sets secondHalf.
            this.secondHalf = true;
            if (NetFlags.Online && NetFlags.Host)
            {
                // A cancel (-1) from the host takes the first item, so the time is still one of
                // the nine and is still sent to the peer.
                if (choice < 0) choice = 61;
                // For example choice 63 gives (63 - 60) * 3000 = 9000. The time and a 1 flag are
                // sent as a Septem event, which the guest's OnRecordEvent copies into matchTime
                // and secondHalf, and the host then picks its team.
                this.matchTime = (choice - 60) * 5 * 60 * 10;

                int[] data = new int[2];
                data[0] = this.matchTime;
                data[1] = 1;
                this.ForwardEvent(0, ViewModes.Septem, data);

                this.ShowScreen(MainForm.Screen2.チーム選択);

            }else
            if (choice == 100 || choice == -1)
            {
                this.ShowScreen(MainForm.Screen2.対戦相手選択);

            }
            else
            {
                // Offline, the same formula is used and the match starts directly.
                this.matchTime = (choice - 60) * 5 * 60 * 10;
                this.ShowScreen(MainForm.Screen2.ゲーム);
            }
            return;
        }
        //ネット参照
        if (this.currentScreen == Screen2.ネット参照)
        {
            // The menu is shown again because the network mode handlers do not change screen.
            this.menuView.Visible = true;
            if (choice == 91)
            {
                this.OnModeTwoClick(null, null);

            }

            if (choice == 92)
            {
                this.OnModeOneClick(null, null);

            }
            if (choice == 93)
            {
                this.OnSpecialModeClick(null, null);


            }
            if (choice == 94)
            {
                this.OnAltModeClick(null, null);
            }

            if (choice == 100 || choice == -1)
            {
                this.ShowScreen(MainForm.Screen2.TOPメニュー);
            }
            return;
        }

        //システム設定
        if (this.currentScreen == Screen2.システム設定)
        {
            // The menu is shown again; each id runs its settings handler and only 100 or -1 leaves
            // the screen.
            this.menuView.Visible = true;
            if (choice == 402)
            {
                this.OnOpenSavedClick(null, null);

            }
            if (choice == 403)
            {
                this.OnInfoClick(null, null);

            }
            if (choice == 404)
            {
                this.OnPresetTwoClick(null, null);

            }
            if (choice == 405)
            {
                this.OnToggleFlagClick(null, null);

            }
            if (choice == 406)
            {
                this.OnChooseSlotClick(null, null);

            }
            if (choice == 407)
            {
                this.OnResumeClick(null, null);


            }
            if (choice == 408)
            {
                this.OnPresetOneClick(null, null);
            }
            if (choice == 100 || choice == -1)
            {
                this.ShowScreen(MainForm.Screen2.TOPメニュー);
            }
            return;
        }
        if (this.currentScreen == Screen2.記録)
        {
            // For the league, 21 saves the game data, and for the cup it saves the standings,
            // before continuing. 22 continues without saving. 100 abandons the run.
            if (choice == 21)
            {
                if (this.playMode == MainForm.PlayMode.リーグ戦)
                {
                    this.SaveLeague(1);
                    this.ShowScreen(MainForm.Screen2.リーグ);
                }
                if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                {
                    this.UpdateCup(1, 0, 0);
                    this.ShowScreen(MainForm.Screen2.ゲーム);
                }
            }
            if (choice == 22)
            {
                if (this.playMode == MainForm.PlayMode.リーグ戦)
                {
                    this.ShowScreen(MainForm.Screen2.リーグ);
                }
                else if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                {
                    this.ShowScreen(MainForm.Screen2.ゲーム);
                }
            }
            if (choice == 100)
            {
                this.ShowScreen(MainForm.Screen2.TOPメニュー);
            }
        }
        if (this.currentScreen == Screen2.ネット記録)
        {
            if (choice == 82)
            {
                // The match screen's scores are the base values. League and cup runs add the
                // totals for the whole run, and RunMatchSetup gets a mode code: 1 for free, 2 for
                // league, 3 for cup.
                int scored = this.matchScreen.GetAttackingScore();
                int conceded = this.matchScreen.GetDefendingScore();
                if (this.playMode == MainForm.PlayMode.その他)
                {
                    this.RunMatchSetup(1, 1, 1, 1, scored - conceded, scored, conceded, this.matchScreen.GetAttackingTeamNo(),
                        this.matchScreen.GetDefendingTeamNo(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
                if (this.playMode == MainForm.PlayMode.リーグ戦)
                {
                    int tenkin = 0;
                    int sikakin = 0;
                    this.GetLeagueTotals(ref tenkin, ref sikakin);
                    scored += tenkin;
                    conceded += sikakin;
                    this.RunMatchSetup(2, 1, 1, 1, scored - conceded, scored,
                        conceded, this.matchScreen.GetAttackingTeamNo(), this.matchScreen.GetDefendingTeamNo(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
                if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
                {
                    int tenkin = 0;
                    int sikakin = 0;
                    this.GetCupTotals(ref tenkin, ref sikakin);
                    scored += tenkin;
                    conceded += sikakin;
                    this.RunMatchSetup(3, 1, 1, 1, scored - conceded, scored,
                        conceded, this.matchScreen.GetAttackingTeamNo(), this.matchScreen.GetDefendingTeamNo(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
            this.ShowScreen(MainForm.Screen2.TOPメニュー);
        }

    }
    /// <summary>
    /// Runs when a network session starts. The data folder is set under the BGM config folder, and
    /// SaveAll writes the data when a marker file is missing. Teams and keyed texts are loaded,
    /// then the host chooses the time and the guest chooses a team.
    /// </summary>
    public override void OnSessionBegun()
    {
        Program.Session.DataFolder = AppState.BgmConfigFolder + StringTable.arc(125150143);
        if (!File.Exists(Program.Session.DataFolder + StringTable.arc(125150135)))
        {
            Program.Session.SaveAll();
        }

        Program.Session.LoadTeams();

        Program.TeamCommentary.LoadSuffixedKeys(StringTable.arc(125150143));
        Program.CommentaryLibrary.LoadSuffixedKeys(StringTable.arc(125150143));

        if (NetFlags.Host)
        {
            this.ShowScreen(MainForm.Screen2.時間選択);
        }
        else
        {
            this.ShowScreen(MainForm.Screen2.チーム選択);
        }
    }
    /// <summary>
    /// Command 2 saves the serialized match state under this mode, and 3 leaves to the top menu.
    /// Any other command ends the match: the mode's save is deleted, the session is reset and the
    /// next screen is chosen from the result.
    /// </summary>
    private void OnMatchCommand(int command)
    {
        if (command == 2)
        {
            Program.Session.WriteTextFile((int)this.playMode, this.matchScreen.SerializeState());
            return;
        }
        if (command == 3)
        {
            this.ShowScreen(MainForm.Screen2.TOPメニュー);
            return;
        }

        Program.Session.DeleteSaveFile((int)this.playMode);
        this.ResetSession();

        this.UpdateHalfFlag();
        if (AppState.CurrentInputMode == InputMode.Keyboard)
        {
            this.matchScreen.IsSecondHalf = true;
        }
        else
        {
            this.matchScreen.IsSecondHalf = false;
        }
        // Free or unset mode goes to the net record screen when HasLeadChanged is true, and to the
        // top menu otherwise.
        if (this.playMode == MainForm.PlayMode.その他 || this.playMode == MainForm.PlayMode.未設定)
        {
            if (this.matchScreen.HasLeadChanged())
            {
                this.ShowScreen(MainForm.Screen2.ネット記録);


            }
            else
            {
                this.ShowScreen(MainForm.Screen2.TOPメニュー);


            }
        }
        else if (this.playMode == MainForm.PlayMode.チャンピオンズカップ)
        {
            // In the cup, a false HasLeadChanged ends the run. Once GameCnt is past 29 the run is
            // won. Otherwise the score pair is appended to the standings and the record screen
            // offers a save.
            if (!this.matchScreen.HasLeadChanged())
            {
                this.ShowScreen(MainForm.Screen2.ゲームオーバー);
            }
            else if (Program.Session.Standings.GameCnt > 29)
            {
                this.ShowScreen(MainForm.Screen2.優勝);
            }
            else
            {
                this.UpdateCup(0, this.matchScreen.GetAttackingScore(), this.matchScreen.GetDefendingScore());
                this.ShowScreen(MainForm.Screen2.記録);
            }
        }
        else
        {
            // In the league, a game count past 5 means the final stage, decided by HasLeadChanged.
            // Earlier games record the player's result, simulate the other fixtures and show the
            // updated table.
            if (Program.Session.Game.GameCnt > 5)
            {
                if (this.matchScreen.HasLeadChanged())
                {

                    this.ShowScreen(MainForm.Screen2.優勝);
                }
                else
                {
                    this.ShowScreen(MainForm.Screen2.ゲームオーバー);
                }

            }
            else
            {
                this.RecordPlayerMatch();
                this.SimulateOtherMatches();
                this.ShowScreen(MainForm.Screen2.リーグ結果);
           }

        }
    }

    /// <summary>
    /// Handles an event from the peer. A Single event carries the peer's team pick, which fills the
    /// other entry of teamNos and is recorded in slot 1. Triple, Quint and Quad are ignored. A
    /// Septem event sets the match time and half flag and then, like any other mode, reaches the
    /// match screen if a game is showing.
    /// </summary>
    public override void OnRecordEvent(int slot, int mode, int[] data)
    {
        if (mode == ViewModes.Single)
        {
            if (NetFlags.Host)
            {
                this.teamNos[1] = data[0];
                this.teamSide = 0;
            }
            else
            {
                this.teamNos[0] = data[0];
                this.teamSide = 1;
            }
            this.ProcessNetResult(1, mode);
            return;
        }
        if (mode == ViewModes.Unlimited)
        {
            MessageBox.Show(AppState.Messages.GetText(2, 4));
            return;
        }
        if (mode == ViewModes.Triple)
        {
            return;
        }
        if (mode == ViewModes.Quint)
        {
            return;
        }
        if (mode == ViewModes.Quad)
        {
            return;
        }
        if (mode == ViewModes.Septem)
        {
            this.matchTime = data[0];
            this.secondHalf = false;
            if (data[1] == 1)
            {
                this.secondHalf = true;
            }
        }

        if (this.currentScreen == Screen2.ゲーム)
        {
            this.matchScreen.ApplyRemoteCommand(slot, mode, data);
        }

    }
    /// <summary>
    /// Records that the given slot has reported this mode. When the record call returns true for a
    /// Single event, the game starts. The return value tells the caller whether it must show the
    /// waiting screen.
    /// </summary>
    public bool ProcessNetResult(int slot, int mode)
    {

        if (this.Log.Record(slot, mode))
        {
            if (mode == ViewModes.Single)
            {
                this.ShowScreen(MainForm.Screen2.ゲーム);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only while a game is showing, any change captured by the match screen is forwarded to the
    /// peer before each poll.
    /// </summary>
    public override void OnBeforePoll()
    {
        int slot = 0;
        int mode = 0;
        int[] data = null;

        if (this.currentScreen == MainForm.Screen2.ゲーム)
        {
            if (this.matchScreen.CaptureSnapshotIfChanged(ref slot, ref mode, ref data))
            {
                this.ForwardEvent(slot, mode, data);
            }
        }
    }
    #endregion
    #region イベントハンドラ
    /// <summary>
    /// The menu strip items reuse top-menu choice numbers. OnMenuChosen reads them by
    /// currentScreen, so they act as top-menu picks only while the top menu is showing.
    /// </summary>
    void OnLeagueMenuClick(object sender, EventArgs e)
    {
        this.OnMenuChosen(3);
    }

    void OnFreeMatchMenuClick(object sender, EventArgs e)
    {
        this.OnMenuChosen(2);
    }

    void OnCupMenuClick(object sender, EventArgs e)
    {
        this.OnMenuChosen(8);
    }

    void OnExitMenuClick(object sender, EventArgs e)
    {
        this.Close();
    }
    #endregion
    #region protectedメソッド
    /// <summary>
    /// Events raised by the match screen are passed straight to the peer.
    /// </summary>
    private void OnMatchEvent(int slot, int mode, int[] data)
    {
        this.ForwardEvent(slot, mode, data);
    }

    /// <summary>
    /// From the pre-match table the next game starts. From the result table the in-memory league
    /// data is updated and GetStageResult picks the screen: 1 game over, 2 champion, 3 and 4 stage
    /// cleared, 0 the save prompt.
    /// </summary>
    private void OnPanelCommand(int command)
    {
        if (this.IsRecentClick()) return;
        if (this.currentScreen == Screen2.リーグ)
        {
            this.ShowScreen(Screen2.ゲーム);
            return;
        }
        this.SaveLeague(0);
        int result = this.GetStageResult();
        if (result == 1)
        {
            this.ShowScreen(MainForm.Screen2.ゲームオーバー);
            return;
        }
        if (result == 2)
        {
            this.ShowScreen(MainForm.Screen2.優勝);
            return;
        }
        if (result == 3)
        {
            this.ShowScreen(MainForm.Screen2.予選突破);
            return;
        }
        if (result == 4)
        {
            this.ShowScreen(MainForm.Screen2.決勝突破);
            return;
        }
        this.ShowScreen(MainForm.Screen2.記録);
    }
    /// <summary>
    /// Mode 0 only updates the session's GameData in memory, creating one if needed and stamping it
    /// with this player's team. Any other mode writes the current game to disk.
    /// </summary>
    private void SaveLeague(int mode)
    {
        GameDataFactory factory = new GameDataFactory();

        if (mode == 0)
        {
            GameData gameData = Program.Session.Game;
            if (gameData == null)
            {
                gameData = factory.CreateGameData();
            }
            gameData.teamNo = this.teamNos[this.teamSide];
            Program.Session.SetGame(gameData);

        }
        else
        {
            Program.Session.SaveGame();
        }
    }
    /// <summary>
    /// Mode 0 writes the scores at index GameCnt and advances the count; for example GameCnt 3
    /// fills slot 3 and becomes 4. Mode 1 writes the standings to disk.
    /// </summary>
    private void UpdateCup(int mode, int score, int enemyScore)
    {

        if (mode == 0)
        {
            KatinukiData katinukiData = Program.Session.Standings;
            katinukiData.tokuten[katinukiData.GameCnt] = score;
            katinukiData.tokuten_enemy[katinukiData.GameCnt] = enemyScore;
            katinukiData.GameCnt++;
            Program.Session.SetStandings(katinukiData);
        }
        if (mode == 1)
        {
            Program.Session.SaveStandings();
        }
    }
    /// <summary>
    /// Adds the three recorded results of the player's row in the first-stage table (32 rows) and
    /// in the second-stage table (8 rows). Null rows are skipped, and only the first matching row
    /// in each table counts.
    /// </summary>
    private void GetLeagueTotals(ref int scored, ref int conceded)
    {
        GameData gameData = Program.Session.Game;
        scored = (conceded = 0);
        for (int i = 0; i < 32; i++)
        {
            if (gameData.LeagData[i] != null && gameData.LeagData[i].teamno == gameData.teamNo)
            {
                scored += gameData.LeagData[i].tokuten1;
                conceded += gameData.LeagData[i].sitten1;
                scored += gameData.LeagData[i].tokuten2;
                conceded += gameData.LeagData[i].sitten2;
                scored += gameData.LeagData[i].tokuten3;
                conceded += gameData.LeagData[i].sitten3;
                break;
            }
        }
        for (int i = 0; i < 8; i++)
        {
            if (gameData.LeagData2[i] != null && gameData.LeagData2[i].teamno == gameData.teamNo)
            {
                scored += gameData.LeagData2[i].tokuten1;
                conceded += gameData.LeagData2[i].sitten1;
                scored += gameData.LeagData2[i].tokuten2;
                conceded += gameData.LeagData2[i].sitten2;
                scored += gameData.LeagData2[i].tokuten3;
                conceded += gameData.LeagData2[i].sitten3;
                break;
            }
        }

    }
    /// <summary>
    /// Adds the first GameCnt entries of both score arrays, which are the games UpdateCup has
    /// filled.
    /// </summary>
    private void GetCupTotals(ref int scored, ref int conceded)
    {
        scored = (conceded = 0);
        KatinukiData katinukiData = Program.Session.Standings;
        for (int i = 0; i < katinukiData.GameCnt; i++)
        {
            scored += katinukiData.tokuten[i];
            conceded += katinukiData.tokuten_enemy[i];
        }
    }

    /// <summary>
    /// Enters the player's match into the league table. The second-stage table is used once GameCnt
    /// is past 2. Where the updated table is stored depends on GetGamePhase instead.
    /// </summary>
    private void RecordPlayerMatch()
    {
        bool secondStage = false;
        LeagData[] table = null;
        int gameCnt = Program.Session.Game.GameCnt;
        if (Program.GetGamePhase() > 0)
        {
            secondStage = true;
        }
        if (gameCnt > 2)
        {
            table = Program.Session.Game.LeagData2;
        }
        else
        {
            table = Program.Session.Game.LeagData;
        }

        int attackingIndex = FindTeamIndex(table, matchScreen.GetAttackingTeamNo());
        int defendingIndex = FindTeamIndex(table, matchScreen.GetDefendingTeamNo());
        table = ApplyResult(attackingIndex, defendingIndex, matchScreen.GetAttackingScore(), matchScreen.GetDefendingScore(), table);
        if (secondStage)
        {
            Program.Session.Game.LeagData2 = table;
            return;
        }
        Program.Session.Game.LeagData = table;
    }
    /// <summary>
    /// Returns the first row whose team number matches, or -1 when none does.
    /// </summary>
    int FindTeamIndex(LeagData[] table, int teamNo)
    {
        for (int i = 0; i < table.Length; i++)
        {
            if (table[i].teamno == teamNo)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Plays the rest of the round at random. Stage one has 8 groups of 4 in LeagData. Stage two
    /// has 2 groups in LeagData2, with gameCnt reduced by 3 so rounds count 0 to 2 there too. done
    /// flags are cleared first, and in round 2 FindOpponent picks a rival team for the player.
    /// </summary>
    private void SimulateOtherMatches()
    {
        LeagData[] table = null;
        int gameCnt = Program.Session.Game.GameCnt;
        int teamNo = Program.Session.Game.teamNo;
        int gNo = Program.Session.Game.GoupNo;
        int groupCount;
        if (gameCnt > 2)
        {
            groupCount = 2;
            table = Program.Session.Game.LeagData2;
            gameCnt -= 3;
        }
        else
        {
            groupCount = 8;
            table = Program.Session.Game.LeagData;
        }
        for (int i = 0; i < table.Length; i++)
        {
            table[i].done = false;
        }
        int rivalTeam = -1;
        if (gameCnt == 2)
        {
            rivalTeam = Program.Session.FindOpponent(table, gNo, teamNo);

        }
        for (int group = 0; group < groupCount; group++)
        {
            for (int k = 0; k < 2; k++)
            {
                // Each group has two fixtures. For k = 0, slot group * 4 meets the opponent given
                // by the scheduler. For k = 1, the two teams in the group not yet marked done meet
                // each other; for group 3 the rows scanned are 12 to 15.
                int slot = k + group * 4;
                int opponent = this.scheduler.ChooseOpponent(group, table[slot].teamno, gameCnt);
                int team = table[slot].teamno;
                if (k == 1)
                {
                    opponent = -1;
                    team = -1;
                    for (int l = 0; l < 4; l++)
                    {
                        if (!table[l + group * 4].done)
                        {
                            if (opponent < 0)
                            {
                                opponent = table[l + group * 4].teamno;
                            }
                            else
                            {
                                team = table[l + group * 4].teamno;
                            }
                        }
                    }
                }
                // A fixture that includes either team in teamNos is only marked done, because
                // RecordPlayerMatch has already entered that result.
                if (team == this.teamNos[0] || team == this.teamNos[1] || opponent == this.teamNos[0] || opponent == this.teamNos[1])
                {
                    for (int m = 0; m < table.Length; m++)
                    {
                        if (table[m].teamno == team)
                        {
                            table[m].done = true;
                        }
                        if (table[m].teamno == opponent)
                        {
                            table[m].done = true;
                        }
                    }
                }
                else
                {
                    int teamIndex = this.FindTeamIndex(table, team);
                    int opponentIndex = this.FindTeamIndex(table, opponent);
                    // Lower team numbers get higher simulated scores: the base is (32 - team) * r
                    // / 10 + r with r from Geometry.Random(2); team 2 with r = 1 scores 30 / 10 + 1 =
                    // 4, while team 31 scores 1 / 10 + 1 = 1 in integer division.
                    int teamScore = (32 - team) * Geometry.Random(2) / 10 + Geometry.Random(2);
                    int opponentScore = (32 - opponent) * Geometry.Random(2) / 10 + Geometry.Random(2);
                    // When the rival plays, a roll from 0 to 9 shapes the result. Below 3 the
                    // rival loses to nil. From 3 to 6 it is a goalless draw. From 7 up the random
                    // scores stand.
                    if (rivalTeam != this.teamNos[0] && rivalTeam != this.teamNos[1] && (rivalTeam == team || rivalTeam == opponent))
                    {
                        int roll = Geometry.Random(10);
                        if (roll < 3)
                        {
                            teamScore = 0;
                            opponentScore = 0;
                            if (rivalTeam == team)
                            {
                                opponentScore = Geometry.Random(2) + 1;
                            }
                            if (rivalTeam == opponent)
                            {
                                teamScore = Geometry.Random(2) + 1;
                            }
                        }
                        else if (roll < 7)
                        {
                            teamScore = 0;
                            opponentScore = 0;
                        }
                    }
                    table = this.ApplyResult(teamIndex, opponentIndex, teamScore, opponentScore, table);
                }
            }
        }

        // Stores the table, then builds the second stage after round 2 and the final stage after
        // round 5, before advancing the game count.
        Program.Session.SetLeague(table);
        if (Program.Session.Game.GameCnt == 2)
        {
            LeagueScheduler stageScheduler = new LeagueScheduler();
            Program.Session.Game.LeagData2 = stageScheduler.CreateSecondStage();
        }
        if (Program.Session.Game.GameCnt == 5)
        {
            LeagueScheduler stageScheduler = new LeagueScheduler();
            Program.Session.Game.LeagData3 = stageScheduler.CreateFinalStage();
        }
        Program.Session.Game.GameCnt++;

    }
    /// <summary>
    /// Records one result in both rows. The home row's new leagcnt (1, 2 or 3) picks which score,
    /// conceded and enemy fields are written for both teams. A win gives 3 points and a draw 1
    /// each. For example 2-1 gives home win +1, katiten +3, sa +1 and away lose +1, sa -1. The same
    /// array is returned.
    /// </summary>
    private LeagData[] ApplyResult(int home, int away, int homeScore, int awayScore, LeagData[] table)
    {
        table[home].done = true;
        table[away].done = true;
        table[home].leagcnt++;
        table[away].leagcnt++;
        if (table[home].leagcnt == 1)
        {
            table[home].tokuten1 = homeScore;
            table[away].tokuten1 = awayScore;
            table[home].sitten1 = awayScore;
            table[away].sitten1 = homeScore;
            table[home].enemy1 = table[away].teamno;
            table[away].enemy1 = table[home].teamno;
        }
        if (table[home].leagcnt == 2)
        {
            table[home].tokuten2 = homeScore;
            table[away].tokuten2 = awayScore;
            table[home].sitten2 = awayScore;
            table[away].sitten2 = homeScore;
            table[home].enemy2 = table[away].teamno;
            table[away].enemy2 = table[home].teamno;
        }
        if (table[home].leagcnt == 3)
        {
            table[home].tokuten3 = homeScore;
            table[away].tokuten3 = awayScore;
            table[home].sitten3 = awayScore;
            table[away].sitten3 = homeScore;
            table[home].enemy3 = table[away].teamno;
            table[away].enemy3 = table[home].teamno;
        }
        if (homeScore == awayScore)
        {
            table[home].draw++;
            table[away].draw++;
            table[home].katiten++;
            table[away].katiten++;
        }
        else if (homeScore > awayScore)
        {
            table[home].win++;
            table[away].lose++;
            table[home].katiten += 3;
        }
        else if (homeScore < awayScore)
        {
            table[away].win++;
            table[home].lose++;
            table[away].katiten += 3;
        }
        table[home].sa = table[home].sa + homeScore - awayScore;
        table[away].sa = table[away].sa + awayScore - homeScore;
        return table;
    }
    /// <summary>
    /// Runs after SimulateOtherMatches has advanced GameCnt, so 3, 6 and 7 mark the end of a stage
    /// (1, 2, 3) and any other count returns 0. A nonzero rank from GetTeamRank gives 1, out.
    /// Otherwise the result is 3 after stage one, 4 after stage two and 2 after the final.
    /// </summary>
    public int GetStageResult()
    {
        int result = 0;
        LeagueScheduler stageScheduler = new LeagueScheduler();
        int stage = 0;
        if (Program.Session.Game.GameCnt == 3)
        {
            stage = 1;
        }
        if (Program.Session.Game.GameCnt == 6)
        {
            stage = 2;
        }
        if (Program.Session.Game.GameCnt == 7)
        {
            stage = 3;
        }
        if (stage == 0)
        {
            return 0;
        }
        if (stageScheduler.GetTeamRank(Program.Session.Game.teamNo, stage) != 0)
        {
            result = 1;
        }
        else
        {
            if (Program.Session.Game.GameCnt == 7)
            {
                result = 2;
            }
            if (Program.Session.Game.GameCnt == 3)
            {
                result = 3;
            }
            if (Program.Session.Game.GameCnt == 6)
            {
                result = 4;
            }
        }
        return result;
    }
    /// <summary>
    /// Champion goes on to the net record screen and a cleared stage returns to the league table.
    /// Input is ignored while waiting for the peer, and every other result screen returns to the
    /// top menu.
    /// </summary>
    private void OnResultCommand(int command)
    {
        if (this.IsRecentClick()) return;
        if (this.currentScreen == MainForm.Screen2.優勝)
        {
            this.ShowScreen(MainForm.Screen2.ネット記録);
            return;
        }
        if (this.currentScreen == MainForm.Screen2.予選突破 || this.currentScreen == MainForm.Screen2.決勝突破)
        {
            this.ShowScreen(MainForm.Screen2.リーグ);
            return;
        }
        if (currentScreen == MainForm.Screen2.ネット待ち)
        {
            return;
        }
        this.ShowScreen(MainForm.Screen2.TOPメニュー);
    }
    /// <summary>
    /// Indexes follow the drop-down order set in InitializeComponent: free match, league, cup,
    /// exit. The cup item takes text (101, 4) and exit takes (101, 3).
    /// </summary>
    private void ApplyMenuTexts(MenuStrip menu)
    {
        ToolStripMenuItem fileMenu = (ToolStripMenuItem)menu.Items[0];
        fileMenu.Text = AppState.Messages.GetText(100, 1);
        fileMenu.DropDownItems[0].Text = AppState.Messages.GetText(101, 1);
        fileMenu.DropDownItems[1].Text = AppState.Messages.GetText(101, 2);
        fileMenu.DropDownItems[2].Text = AppState.Messages.GetText(101, 4);
        fileMenu.DropDownItems[3].Text = AppState.Messages.GetText(101, 3);
    }

    /// <summary>
    /// Keyboard input mode sets the match screen's half flag and every other mode clears it.
    /// </summary>
    private void UpdateHalfFlag()
    {
        if (AppState.CurrentInputMode == InputMode.Keyboard)
        {
            this.matchScreen.IsSecondHalf = true;
        }
        else
        {
            this.matchScreen.IsSecondHalf = false;
        }
    }

    /// <summary>
    /// Reads this mode's save text and does nothing when it is empty. Mode 0 takes the first line,
    /// up to '\r', splits it on commas and reads the first two fields as teams, so "5,12,..." gives
    /// teams 5 and 12. Any other mode hands the whole text to the match screen.
    /// </summary>
    private void RestoreSaved(int mode)
    {
        string text = Program.Session.ReadTextFile((int)this.playMode);
        if (text == string.Empty)
        {
            return;
        }
        if (mode == 0)
        {
            string[] teamFields = text.Split(new char[]
				{
					'\r'
				})[0].Split(new char[]
				{
					','
				});
            this.teamNos[0] = Geometry.ParseInt(teamFields[0]);
            this.teamNos[1] = Geometry.ParseInt(teamFields[1]);
        }
        else
        {
            this.matchScreen.ApplyNetworkState(text);
        }
    }
    #endregion
    #region protected methods
    /// <summary>
    /// Disposes the component container when there is one, then lets the base form clean up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region private methods
    /// <summary>
    /// Creates four views of the same size that fill the client area below the menu strip, and
    /// connects their callbacks. Match commands and events go to OnMatchCommand and OnMatchEvent,
    /// menu picks to OnMenuChosen, panel commands to OnPanelCommand and result commands to
    /// OnResultCommand. It also adds the four file menu items and hooks Load to MainForm_Load.
    /// </summary>
    private void InitializeComponent()
    {

        this.matchScreen = new MatchScreen();
        this.menuView = new LyricsView();
        this.matchPanel = new MatchPanel();
        this.menuStrip = new MenuStrip();
        this.fileMenuItem = new ToolStripMenuItem();
        this.freeMatchMenuItem = new ToolStripMenuItem();
        this.leagueMenuItem = new ToolStripMenuItem();
        this.exitMenuItem = new ToolStripMenuItem();
        this.resultPanel = new ResultPanel();
        this.cupMenuItem = new ToolStripMenuItem();
        this.menuStrip.SuspendLayout();
        base.SuspendLayout();
        this.matchScreen.BackColor = Color.Black;
        this.matchScreen.Dock = DockStyle.Fill;
        this.matchScreen.Location = new Point(0, 24);
        this.matchScreen.Name = StringTable.arc(125150151);
        this.matchScreen.Size = new Size(735, 554);
        this.matchScreen.TabIndex = 6;
        this.matchScreen.TabStop = false;
        this.matchScreen.AddCommandHandler(new CommandHandler(this.OnMatchCommand));
        this.matchScreen.AddMatchEventHandler(new MatchEventHandler(this.OnMatchEvent));
        this.menuView.BackColor = Color.Black;
        this.menuView.Dock = DockStyle.Fill;
        this.menuView.Location = new Point(0, 24);
        this.menuView.Name = StringTable.arc(125150160);
        this.menuView.Size = new Size(735, 554);
        this.menuView.TabIndex = 1;
        this.menuView.SubscribeChosen(new ChoiceHandler(this.OnMenuChosen));
        this.matchPanel.Dock = DockStyle.Fill;
        this.matchPanel.Location = new Point(0, 24);
        this.matchPanel.Name = StringTable.arc(125150188);
        this.matchPanel.Size = new Size(735, 554);
        this.matchPanel.TabIndex = 7;
        this.matchPanel.AddCommandHandler(new CommandHandler(this.OnPanelCommand));
        this.menuStrip.Items.AddRange(new ToolStripItem[]
			{
				this.fileMenuItem
			});
        this.menuStrip.Location = new Point(0, 0);
        this.menuStrip.Name = StringTable.arc(125150205);
        this.menuStrip.Size = new Size(735, 24);
        this.menuStrip.TabIndex = 8;
        this.menuStrip.Text = StringTable.arc(125150205);
        this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				this.freeMatchMenuItem,
				this.leagueMenuItem,
                this.cupMenuItem,
				this.exitMenuItem
			});
        this.fileMenuItem.Name = StringTable.arc(125149964);
        this.fileMenuItem.Size = new Size(47, 20);
        this.fileMenuItem.Text = StringTable.arc(125150013);
        this.freeMatchMenuItem.Name = StringTable.arc(125150024);
        this.freeMatchMenuItem.Size = new Size(152, 22);
        this.freeMatchMenuItem.Text = StringTable.arc(125150077);
        this.freeMatchMenuItem.Click += new EventHandler(this.OnFreeMatchMenuClick);
        this.leagueMenuItem.Name = StringTable.arc(125149838);
        this.leagueMenuItem.Size = new Size(152, 22);
        this.leagueMenuItem.Text = StringTable.arc(125149885);
        this.leagueMenuItem.Click += new EventHandler(this.OnLeagueMenuClick);
        this.exitMenuItem.Name = StringTable.arc(125149902);
        this.exitMenuItem.Size = new Size(152, 22);
        this.exitMenuItem.Text = StringTable.arc(125149945);
        this.exitMenuItem.Click += new EventHandler(this.OnExitMenuClick);
        this.resultPanel.BackColor = Color.Black;
        this.resultPanel.Dock = DockStyle.Fill;
        this.resultPanel.Location = new Point(0, 24);
        this.resultPanel.Name = StringTable.arc(125149942);
        this.resultPanel.Size = new Size(735, 554);
        this.resultPanel.TabIndex = 9;
        this.resultPanel.AddCommandHandler(new CommandHandler(this.OnResultCommand));
        this.cupMenuItem.Name = StringTable.arc(125149703);
        this.cupMenuItem.Size = new Size(152, 22);
        this.cupMenuItem.Text = StringTable.arc(125149748); 
        this.cupMenuItem.Click += new EventHandler(this.OnCupMenuClick);
        base.AutoScaleDimensions = new SizeF(6f, 12f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(735, 578);
        base.Controls.Add(this.resultPanel);
        base.Controls.Add(this.matchPanel);
        base.Controls.Add(this.matchScreen);
        base.Controls.Add(this.menuView);
        base.Controls.Add(this.menuStrip);
        base.MainMenuStrip = this.menuStrip;
        base.Name = StringTable.arc(125149787);
        this.Text = StringTable.arc(125149780);
        base.WindowState = FormWindowState.Maximized;
        base.Load += new EventHandler(this.MainForm_Load);
        this.menuStrip.ResumeLayout(false);
        this.menuStrip.PerformLayout();
        base.ResumeLayout(false);
        base.PerformLayout();
    }
    #endregion


}
