/*
 * Runs a MatchScreen through whole or partial matches without waiting on real time. Start builds
 * the screen inside a shown form, gives the two sides session teams 0 and 7 with players from
 * FixtureBuilder, links them as opponents and readies the view. Tick then advances one timer step
 * with queued cues and the commentary hold cleared, and Kickoff repeats Tick until play has
 * settled in the first half. Private fields are read and written through the Ui helpers.
 * Program.Ball, Program.Session and the other statics are shared, which is why these tests sit in
 * the "program" collection that xUnit runs one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BariBariFutsal;
using Xunit;

[Collection("program")]
public class MatchTests
{
    /// <summary>
    /// MatchScreen.StartMatch without its LoadPlayers call (player files are read back by hidden
    /// markers): the same steps, with players built from FixtureBuilder's data.
    /// </summary>
    internal static MatchScreen Start(Form form, int ticks, List<int> commands)
    {
        // Rebuilds Program's statics (ball, session, commentary libraries), so nothing from an
        // earlier test carries into this match.
        TestWorld.Start();
        MatchScreen screen = new MatchScreen();
        // MainForm hands in its command and match-event handlers.
        screen.AddCommandHandler(command => commands.Add(command));
        screen.AddMatchEventHandler((slot, mode, data) => { });
        // A fixed size gives the drawing test known coordinates, and its sampling grid is worked
        // out from 1200 by 800.
        screen.Size = new Size(1200, 800);
        form.Controls.Add(screen);
        form.Show();
        screen.ResetMatchState();
        // ticks sets the match length before ResetTimer runs. The full-match test passes 600 and
        // the others pass 3000.
        screen.ElapsedTicks = ticks;
        Ui.Call(screen, "ResetTimer");
        Team[] teams = Teams(screen);
        FixtureBuilder builder = new FixtureBuilder();
        for (int i = 0; i < 2; i++)
        {
            // i * 7 picks session teams 0 and 7, so Program.Session.Teams must hold at least eight
            // entries.
            TeamData data = Program.Session.Teams[i * 7];
            // The first side gets tactic index 0 and the second gets 1.
            teams[i].tacticIndex = i;
            teams[i].SetData(data);
            // TestWorld.Players stamps each player with the team's no before wrapping it in a
            // FutsalPlayerAi.
            teams[i].AssignPlayers(TestWorld.Players(builder, data));
        }
        // Only the first side is marked home. The opponent links run both ways, so each team can
        // reach the other.
        teams[0].isHome = true;
        teams[0].opponent = teams[1];
        teams[1].opponent = teams[0];
        MatchView view = View(screen);
        view.Initialize(screen);
        view.IsActive = true;
        view.ResetMatchState();
        // The opening announcement is queued last, once both teams and the view are in place.
        Ui.Call(screen, "AnnounceOpening");
        return screen;
    }

    /// <summary>
    /// Reads the screen's private phase field by name through Ui.Get, and the next two helpers read
    /// teams and view the same way.
    /// </summary>
    internal static MatchPhase Phase(MatchScreen screen)
    {
        return Ui.Get<MatchPhase>(screen, "phase");
    }

    internal static Team[] Teams(MatchScreen screen)
    {
        return Ui.Get<Team[]>(screen, "teams");
    }

    internal static MatchView View(MatchScreen screen)
    {
        return Ui.Get<MatchView>(screen, "view");
    }

    internal static void Key(MatchScreen screen, Keys key)
    {
        // The throttle is switched off before every press, since the tests press keys back to back
        // with no time passing between them.
        screen.ThrottleEnabled = false;
        screen.OnKeyPressed(key);
    }

    /// <summary>
    /// One timer tick with every queued cue due at once and no commentary hold (both wait on the
    /// wall clock); an open command menu is answered with its first entry.
    /// </summary>
    internal static void Tick(MatchScreen screen)
    {
        // Stopping playback and zeroing commentaryHoldUntil clear both waits before OnTick, so one
        // call is one full step of the match.
        screen.StopPlayback();
        Ui.Set(screen, "commentaryHoldUntil", 0);
        screen.OnTick(null, EventArgs.Empty);
        // A menu opened by this tick is answered at once with Right then Return, which keeps the
        // test loops moving.
        if (View(screen).GetMenuCount() > 0)
        {
            Key(screen, Keys.Right);
            Key(screen, Keys.Return);
        }
    }

    /// <summary>
    /// Ticks until the first half is under way with no menu open and no pass or shot in flight.
    /// </summary>
    internal static void Kickoff(MatchScreen screen)
    {
        // Stops at the first tick where all four conditions hold: first half, no menu, isBusy
        // clear, and the ball neither passing nor shooting. After 40 ticks it gives up, and only
        // the phase is then asserted.
        for (int i = 0; i < 40 && !(Phase(screen) == MatchPhase.FirstHalf && View(screen).GetMenuCount() == 0 && !Ui.Get<bool>(screen, "isBusy") && !InFlight()); i++)
        {
            Tick(screen);
        }
        Assert.Equal(MatchPhase.FirstHalf, Phase(screen));
    }

    private static bool InFlight()
    {
        return Program.Ball.State == Mover.MoveState.Passing || Program.Ball.State == Mover.MoveState.Shooting;
    }

    [Fact]
    public void AMatchRunsThroughBothHalvesAndHandsOnItsResult()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 600, commands);
            var phases = new List<MatchPhase>();
            bool ballMoved = false;
            int lowestFirstHalfClock = int.MaxValue;
            // At most 600 ticks, the same as the match length. The loop ends as soon as the phase
            // reaches Finished.
            for (int i = 0; i < 600 && Phase(screen) != MatchPhase.Finished; i++)
            {
                Tick(screen);
                // phases keeps each phase once, in the order it was first seen, so comparing
                // indexes checks that the first half came before the second.
                if (!phases.Contains(Phase(screen)))
                {
                    phases.Add(Phase(screen));
                }
                if (Phase(screen) == MatchPhase.FirstHalf)
                {
                    // The smallest clock value seen in the first half shows that the clock counted
                    // down from its start.
                    lowestFirstHalfClock = Math.Min(lowestFirstHalfClock, screen.RemainingTicks);
                }
                ballMoved |= Program.Ball.PosX != 0f;
            }
            Assert.Equal(MatchPhase.Finished, Phase(screen));
            Assert.True(phases.IndexOf(MatchPhase.FirstHalf) < phases.IndexOf(MatchPhase.SecondHalf));
            Assert.True(lowestFirstHalfClock < 600);
            Assert.True(ballMoved);
            Team[] teams = Teams(screen);
            // HasLeadChanged must be true exactly when the first side's tokuten ends above the
            // second's, and false on a draw or when the second side is ahead.
            Assert.Equal(teams[0].data.tokuten > teams[1].data.tokuten, screen.HasLeadChanged());
            // Nothing is handed on while the match plays. Only the Return after Finished raises
            // command 1.
            Assert.Empty(commands);
            Key(screen, Keys.Return);
            Assert.Equal(new[] { 1 }, commands.ToArray());
        }
    }

    [Fact]
    public void ABallOverTheGoalLineOnTargetScoresAndAWideOneDoesNot()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 3000, commands);
            Kickoff(screen);
            Team[] teams = Teams(screen);
            // The first side's position-4 player takes the shot, and its position-0 player
            // supplies the goal line's x.
            FutsalPlayerAi shooter = teams[0].FindByPosition(4);
            float goalLine = teams[0].FindByPosition(0).Data.GoalX;

            // Wide of the posts: a goal kick or corner, no goal.
            Program.Ball.Assign(shooter);
            Program.Ball.Approach(null);
            // The ball is aimed past the line at twice its x, then placed on it. With the third
            // coordinate at 8, ResolveAction gives 2 and no goal; the later placement at 1 counts
            // as between the posts.
            Program.Ball.SetGoal(goalLine * 2, 0f, 8f, 60);
            Program.Ball.SetPosition(goalLine, 0f, 8f);
            Assert.Equal(2, teams[0].ResolveAction());
            Assert.Equal(0, teams[0].data.tokuten);

            // On the line between the posts, with the keeper beaten for sure (chances 10 forces
            // the shot in): FindReadyTeam, which UpdateFrame calls once the ball is out, scores it.
            teams[0].chances = 10;
            Program.Ball.SetPosition(goalLine, 0f, 1f);
            int side = -1;
            // FindReadyTeam returns 10 and sets side to 0, the first side, which is also the side
            // credited with the goal, 1 to 0.
            Assert.Equal(10, screen.FindReadyTeam(ref side));
            Assert.Equal(0, side);
            Assert.Equal(1, teams[0].data.tokuten);
            Assert.Equal(0, teams[1].data.tokuten);
        }
    }

    [Fact]
    public void KeysPauseTheClockAndEscapeSavesThenQuitsTheMatch()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 3000, commands);
            Kickoff(screen);
            // A toggles the pause: two ticks later the clock has not moved, and a second A lets it
            // run again.
            Key(screen, Keys.A);
            int clock = screen.RemainingTicks;
            Tick(screen);
            Tick(screen);
            Assert.Equal(clock, screen.RemainingTicks);
            Key(screen, Keys.A);
            // The clock gets up to 20 ticks, rather than one, before it must have dropped below
            // the paused value.
            for (int i = 0; i < 20 && screen.RemainingTicks == clock; i++)
            {
                Tick(screen);
            }
            Assert.True(screen.RemainingTicks < clock);

            // Kickoff runs again, so play has settled before Escape is pressed.
            Kickoff(screen);
            // Every dialog that Escape raises is answered Yes. Both the save question and the quit
            // question must appear, and commands 2 then 3 are raised in that order.
            var asked = Ui.AnswerDialogs(form, string.Empty, DialogResult.Yes, () => Key(screen, Keys.Escape));
            Assert.Equal(new[] { 2, 3 }, commands.ToArray());
            Assert.Contains(asked, text => text.Contains("試合を中断して保存しますか？"));
            Assert.Contains(asked, text => text.Contains("試合をやめますか？"));
        }
    }

    [Fact]
    public void NearestSearchesPickTheClosestPlayer()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 3000, commands);
            Kickoff(screen);
            Team[] teams = Teams(screen);
            FutsalPlayerAi own = teams[0].players[1];
            own.Data.x = 0f;
            own.Data.z = 0f;
            float goal = own.Data.GoalX;
            // fromGoal[k] and fromBall[k] place player k + 1 of each side. The smallest values,
            // 0.5 and 1, belong to teams[1].players[2] and teams[0].players[1].
            float[] fromGoal = { 1.5f, 0.5f, 1f, 9f };
            float[] fromBall = { 1f, 5f, 3f, 9f };
            Program.Ball.PosX = 0f;
            Program.Ball.PosZ = 0f;
            for (int i = 1; i < 5; i++)
            {
                // Teammates is the other side and Opponents this side (Team.LinkPlayers).
                teams[1].players[i].Data.x = goal - Math.Sign(goal) * fromGoal[i - 1];
                teams[1].players[i].Data.z = 0f;
                // This loop also moves own, which is teams[0].players[1], from x = 0 to x = 1.
                teams[0].players[i].Data.x = fromBall[i - 1];
                teams[0].players[i].Data.z = 0f;
            }
            // The player nearest to GoalX, from anywhere on the pitch.
            Assert.Same(teams[1].players[2], own.FindNearestTeammate());
            // The one closest to the ball, not one closer than the player before it.
            Assert.Same(teams[0].players[1], teams[0].players[0].FindNearestOpponent());
        }
    }

    [Fact]
    public void ARecordingImportsOneEventALine()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 3000, commands);
            // Events end in \r and fields are split on commas. The trailing \r yields no third
            // event, so two are queued.
            Assert.True(screen.ImportRecording("1,2,3,4,5\r6,7\r"));
            Assert.Equal(2, screen.Secondary.GetCount());
            CueKind kind = CueKind.なし;
            int first = 0, second = 0, third = 0, fourth = 0;
            bool immediate = false;
            Assert.True(screen.Secondary.TryDequeue(ref kind, ref first, ref second, ref third, ref fourth, ref immediate));
            // The first field becomes the cue kind as an int, and the next four fill first to
            // fourth in order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new[] { (int)kind, first, second, third, fourth });
            Assert.True(screen.Secondary.TryDequeue(ref kind, ref first, ref second, ref third, ref fourth, ref immediate));
            // A short line leaves its missing fields at 0.
            Assert.Equal(new[] { 6, 7, 0, 0, 0 }, new[] { (int)kind, first, second, third, fourth });
        }
    }

    [Fact]
    public void TheViewDrawsThePitchIntoItsBuffer()
    {
        var commands = new List<int>();
        using (Form form = new Form())
        {
            MatchScreen screen = Start(form, 3000, commands);
            Kickoff(screen);
            MatchView view = View(screen);
            view.Teams = Teams(screen);
            view.Ball = Program.Ball;
            // DrawFrame renders into the view's own Buffer, which is then copied onto a bitmap the
            // size of the screen.
            Assert.True(view.DrawFrame());
            using (Bitmap frame = new Bitmap(screen.Width, screen.Height))
            {
                using (Graphics graphics = Graphics.FromImage(frame))
                {
                    view.Buffer.Render(graphics);
                }
                // The pitch, filled with the view's pitch brush: the middle two thirds across, below
                // the clock.
                int pitch = ((SolidBrush)view.PitchBrush).Color.ToArgb();
                int green = 0;
                int all = 0;
                // At 1200 by 800 the grid samples x from 205 to 597 and y from 400 to 526 in steps
                // of 7. That is 57 by 19 points, 1083 in all, so more than 541 must match the
                // pitch colour.
                for (int x = screen.Width / 6 + 5; x < screen.Width / 2; x += 7)
                {
                    for (int y = screen.Height / 2; y < screen.Height * 2 / 3 - 5; y += 7)
                    {
                        all++;
                        if (frame.GetPixel(x, y).ToArgb() == pitch)
                        {
                            green++;
                        }
                    }
                }
                Assert.True(green > all / 2);
            }
        }
    }
}
