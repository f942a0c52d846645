/*
 * Entry point that exits unless the launcher check passes, then creates the shared commentary
 * libraries, ball and save store as static fields. It writes a fresh save set when save0.txt is
 * missing, loads the teams, sets the start flag, runs the main form and saves settings after the
 * form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BariBariFutsal;


static class Program
{
  public static Mover Ball;
  public static TextKeyBuilder CommentaryLibrary;
  public static TeamCommentaryLibrary TeamCommentary;
  public static SaveDataStore Session;

  [STAThread]
  private static void Main()
  {
    Application.EnableVisualStyles();
    Application.SetCompatibleTextRenderingDefault(false);

    Launcher launcher = new Launcher();
    if (launcher.TryStart(2) == false) return;

    TeamCommentary = new TeamCommentaryLibrary();
    TeamCommentary.SetKeyPrefix(AppState.TeamVoice.KeyPrefix);

    CommentaryLibrary = new TextKeyBuilder();
    CommentaryLibrary.SetKeyPrefix(AppState.Navigation.KeyPrefix);

    Ball = new Mover();

    Session = new SaveDataStore();

    Session.DataFolder = AppState.DataPath;
    if (File.Exists(AppState.DataPath + "save0.txt") == false)
    {
      Session.SaveAll();
    }
    Session.LoadTeams();

    launcher.RefreshSlots();

    if (AppState.StartOption == 1)
    {
      AppState.StartFlag = true;

    }
    // Either the start option or a positive LastStatus setting sets the start flag.
    if (AppState.Settings.LastStatus > 0)
    {
      AppState.StartFlag = true;
    }

    Application.Run(new MainForm());
    AppState.Settings.SaveSettings();

  }
  /// <summary>
  /// Maps the game count to a phase: no game or a count below 2 gives 0, 2 gives 1, 3 or 4 gives 2,
  /// and 5 or more gives 3.
  /// </summary>
  public static int GetGamePhase()
  {
    int phase=0;
    if (Session.Game == null) return 0;

    if (Session.Game.GameCnt > 5)
    {
      phase= 3;
    }
    else if (Session.Game.GameCnt == 5)
    {
      phase = 3;
    }
    else if (Session.Game.GameCnt == 2)
    {
      phase = 1;
    }
    else if (Session.Game.GameCnt > 2)
    {
      phase = 2;
    }

    return phase;
  }
}
