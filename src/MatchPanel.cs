/*
 * Drives a match-results screen that reads out group standings as a timed chain of commentary
 * cues. ResetState creates the display and the scheduler and must run before PlayMatchCommentary.
 * PlayMatchCommentary picks a stage from the game count, shows an opening line and queues the
 * readout for the first group. PlayNextCue pulls one cue per tick, then shows and speaks its text.
 * The last cue of each readout simulates a Right key, so OnKeyPressed moves to the next group and
 * queues its readout. Confirm keys and mouse clicks send command C_UPDATE_START to the subscribed
 * handlers.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using BariBariFutsal;

public sealed partial class MatchPanel : MatchControl
{
  private CommandHandler HandlerEvent;

  private CommentaryView dprop;
  private LeagueScheduler bres;

  /// <summary>
  /// Index of the group being read out; OnKeyPressed clamps it to 0–7 in stage 1, 0–1 in stage 2
  /// and 0 in stage 3.
  /// </summary>
  private int memberpos;

  private TeamData[] tdata;
  private LeagData[] ldata;

  public bool IsFinal;
  private string sbuf;

  /// <summary>
  /// Sent to handlers as the command value, and also passed to clickUpdate as a zero delay, which
  /// makes it rewind before queuing.
  /// </summary>
  private const int C_UPDATE_START = 0;
  public int TeamIndex;
  /// <summary>
  /// Stage 1–3 chosen by PlayMatchCommentary; stays -1 until then.
  /// </summary>
  private int tnitem = -1;


  public MatchPanel()
  {
    InitializeComponent();
  }
  /// <summary>
  /// Lock-free add: the compare-exchange is retried until no other thread has changed the delegate
  /// between the read and the swap.
  /// </summary>
  public void AddCommandHandler(CommandHandler c)
  {
    CommandHandler tmp = HandlerEvent;
    CommandHandler events;
    do
    {
      events = tmp;
      CommandHandler composition = (CommandHandler)Delegate.Combine(events, c);
      tmp = Interlocked.CompareExchange(ref HandlerEvent, composition, events);
    }
    while (tmp != events);
  }
  /// <summary>
  /// Same retry loop as AddCommandHandler, but using Delegate.Remove.
  /// </summary>
  public void RemoveCommandHandler(CommandHandler c)
  {
    CommandHandler tmp = HandlerEvent;
    CommandHandler events;
    do
    {
      events = tmp;
      CommandHandler composition = (CommandHandler)Delegate.Remove(events, c);
      tmp = Interlocked.CompareExchange(ref HandlerEvent, composition, events);
    }
    while (tmp != events);
  }

  private void propload(object sender, EventArgs e)
  {
  }
  public void ResetState()
  {
    StartSession();
    dprop = new CommentaryView();
    bres = new LeagueScheduler();
    tdata = Program.Session.Teams;

    memberpos = 0;
    IsFinal = false;
    sbuf = string.Empty;
  }
  /// <summary>
  /// Example: GameCnt 3 gives stage 2 outside the final but stage 1 in the final, because the final
  /// uses inclusive limits.
  /// </summary>
  public void PlayMatchCommentary()
  {
    int vc = 0;
    int propno = -1;

    if (IsFinal == false)
    {
      if (Program.Session.Game.GameCnt < 3) propno = 1;
      else if (Program.Session.Game.GameCnt < 6) propno = 2;
      else propno = 3;
    }
    else
    {
      if (Program.Session.Game.GameCnt <= 3) propno = 1;
      else if (Program.Session.Game.GameCnt <= 6) propno = 2;
      else propno = 3;
    }

    tnitem = propno;

    dprop.InitDisp(this);
    dprop.flagScore = true;
    dprop.nPRCnt = tnitem;
    dprop.InitOP();

    string propstr = string.Empty;
    string conno = Program.CommentaryLibrary.DescribeDefault(propno, ref propstr);
    Rewind();

    if (propstr != string.Empty)
    {
      dprop.ShowText(propstr);
      AppState.TeamVoice.SpeakQueued(propstr, conno);
    }

    memberpos = bres.GetTeamGroup(TeamIndex);

    if (memberpos < 0)
    {
      memberpos=0;
    }

    // Stages 1 and 2 queue an extra cue 4 first and push every later cue 6000 later.
    if (tnitem < 3)
    {
      Play(CueKind.実況, 4, 0, 0, vc);
      vc += 6000;
    }

    dprop.flagTournament = IsFinal;
    if (IsFinal == true)
    {
      dprop.UpdateGraph(bres.GetGroupTeamsNamed(memberpos, tdata, propno));
      Play(CueKind.実況, propno, 0, 0, vc);
    }
    else
    {
      Play(CueKind.実況, propno, 0, 0, vc);
      dprop.UpdateGraph(bres.GetGroupTeamsNamed(memberpos, tdata, propno));
    }

    vc += TimingConstants.MinDelayMs;
    // In stages 1 and 2, vc is at least 6000 here, so clickUpdate does not rewind and the group
    // readout plays after the cues above.
    clickUpdate(vc);
  }


  private void propupdate(object sender, EventArgs e)
  {
    if (dprop != null) dprop.InitDisp(this);
  }
  /// <summary>
  /// Paint handler; draws nothing while the panel is hidden or before ResetState has created dprop.
  /// </summary>
  private void propload(object sender, PaintEventArgs e)
  {
    if (Visible == false) return;
    if (dprop != null) dprop.dispmenu();
  }
  /// <summary>
  /// A confirm key still falls through to the clamp and replay below. Left and Right move between
  /// groups, and the readout for the resulting group is rewound and queued again.
  /// </summary>
  public override void OnKeyPressed(Keys key)
  {
    if (Geometry.IsConfirmKey(key))
    {
      if (HandlerEvent != null) HandlerEvent(C_UPDATE_START);
    }

    if (key == Keys.Left) memberpos--;
    if (key == Keys.Right) memberpos++;

    if (tnitem == 1)
    {
      if (memberpos>7) memberpos = 7;
    }
    else if (tnitem == 2)
    {
      if (memberpos>1) memberpos = 1;
    }
    else
    {
      memberpos = 0;
    }

    if (memberpos < 0) memberpos = 0;

    dprop.UpdateGraph(bres.GetGroupTeamsNamed(memberpos, tdata, tnitem));
    hyper();
    Refresh();
  }
  private void propclick(object sender, MouseEventArgs e)
  {
    if (HandlerEvent != null) HandlerEvent(C_UPDATE_START);
  }
  private void hyper()
  {
    clickUpdate(C_UPDATE_START);
  }
  /// <summary>
  /// A msg of 0 rewinds the queued cues first; any other value is used as the start delay. Stage 3
  /// reads up to two teams and other stages up to four, skipping null entries, so ldata needs at
  /// least that many slots. Outside the final, each team queues its name, cue 30 + katiten and cue
  /// 200 + sa, which takes 2×MinDelayMs + 2000. The final adds a 50 + position cue and 1000 more
  /// per team.
  /// </summary>
  private void clickUpdate(int msg)
  {
    int tim_start ;
    int ntx = 0;
    int leadteam = 0;

    ldata = bres.GetGroupTeamsNamed(memberpos, tdata, tnitem);

    tim_start = msg;

    if (msg == 0) Rewind();

    if (tnitem == 3)
    {
      Play(CueKind.実況, 3, 0, 0, tim_start);
      tim_start += TimingConstants.MinDelayMs;
      Program.CommentaryLibrary.DescribeDefault(3, ref sbuf);
      dprop.sPropRes = sbuf;

      for (ntx = 0; ntx < 2; ntx++)
      {
        if (ldata[ntx] != null)
        {
          // leadteam stays 0 when the first slot is null.
          if (ntx == 0) leadteam = ldata[ntx].teamno;
          Play(CueKind.実況2, ldata[ntx].teamno, 0, 0, tim_start);
          tim_start += TimingConstants.MinDelayMs;
        }
      }
    }
    else
    {
      Play(CueKind.実況, 10 + memberpos, 0, 0, tim_start);
      tim_start += TimingConstants.MinDelayMs;
      Program.CommentaryLibrary.DescribeDefault(10 + memberpos, ref sbuf);
      dprop.sPropRes = sbuf;
      for (ntx = 0; ntx < 4; ntx++)
      {
        if (ldata[ntx] != null)
        {
          if (ntx == 0) leadteam = ldata[ntx].teamno;
          if (IsFinal == true) { Play(CueKind.実況, 50 + ntx, 0, 0, tim_start); tim_start += 1000; }
          Play(CueKind.実況2, ldata[ntx].teamno, 0, 0, tim_start);
          tim_start += TimingConstants.MinDelayMs;
          Play(CueKind.実況, 30 + ldata[ntx].katiten, 0, 0, tim_start);
          tim_start += 2000;
          Play(CueKind.実況, 200 + ldata[ntx].sa, 0, 0, tim_start);
          tim_start += TimingConstants.MinDelayMs;
        }
      }
    }

    // In the final, stages 1 and 2 name the lead team with different extra arguments; stage 3 only
    // adds the delay.
    if (IsFinal == true)
    {
      if (tnitem == 1)
      {
        Play(CueKind.実況チーム, leadteam, 4, 2, tim_start);
      }
      else if (tnitem == 2)
      {
        Play(CueKind.実況チーム, leadteam, 4, 4, tim_start);
      }
      tim_start += TimingConstants.MinDelayMs;
    }

    // PlayNextCue turns this cue into a Right key press, which chains to the next group. At the
    // upper clamp the same group repeats; for example, stage 2 at group 1 replays group 1.
    Play(CueKind.システム, 1, 1, 1, tim_start);
  }
  public override void OnTick(object sender, EventArgs e)
  {
    PlayNextCue();
  }
  /// <summary>
  /// Each cue kind maps to one action: clearing the text, showing default or category text spoken
  /// by the navigation voice, or showing team text spoken by the team voice. Empty text is neither
  /// shown nor spoken.
  /// </summary>
  public void PlayNextCue()
  {
    CueKind c = CueKind.なし;
    int tno = 0;
    int wx = 0;
    int wy = 0;
    int wz = 0;
    string rcode = string.Empty;
    string rdesc = string.Empty;
    bool flagNouse = false;
    bool flagRes = false;


    flagRes = TryPlay(ref c, ref tno, ref wx, ref wy, ref wz, ref flagNouse);

    if (flagRes == true)
    {
      if (c == CueKind.クリア) dprop.ShowText(string.Empty);

      if (c == CueKind.実況)
      {
        rcode = Program.CommentaryLibrary.DescribeDefault(tno, ref rdesc);
        if (rdesc != string.Empty)
        {
          dprop.ShowText(rdesc);
          AppState.Navigation.SpeakQueued(rdesc, rcode);
        }
      }

      if (c == CueKind.実況2)
      {
        rcode = Program.CommentaryLibrary.DescribeCategoryFourText(tno, ref rdesc);
        if (rdesc != string.Empty)
        {
          dprop.ShowText(rdesc);
          AppState.Navigation.SpeakQueued(rdesc, rcode);
        }
      }

      if (c == CueKind.実況チーム)
      {
        rcode = Program.TeamCommentary.DescribeTeam(tno, wx, wy, ref rdesc);
        if (rdesc != string.Empty)
        {
          dprop.ShowText(rdesc);
          AppState.TeamVoice.SpeakQueued(rdesc, rcode);
        }
      }

      if (c == CueKind.システム && tno == 1)
      {
        OnKeyPressed(Keys.Right);
      }
    }
  }
}
