/*
 * Runs one futsal match screen. On each timer tick, DispatchCues first drains the cues queued
 * earlier through Play: speech, sound and animation, plus システム cues that drive restarts, menus and
 * phase changes. UpdateFrame then advances the simulation, the clock and the idle commentary. Key
 * input goes through HandleKey, which turns menu picks, direction keys and typed order sequences
 * into commands, pairs each with a reply from ChooseAiCommand or from the online partner, and
 * queues the cues that play out the result. The teams array, ownSide/otherSide, phase, attackPlan
 * and the isBusy/isMenuOpen flags are shared by all of these. Online, the host reports cues,
 * positions, clock and scores through matchEventHandler, ApplyRemoteCommand applies them on the
 * other end, and ResetMatchState must run before StartMatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BariBariFutsal;

public sealed partial class MatchScreen : MatchControl
{
    /// <summary>
    /// Invoked with 1 when a finished match is confirmed, 2 and 3 from the leave/quit confirmation
    /// dialogs; it is called without a null check, so a handler must be attached before those paths
    /// run.
    /// </summary>
    private CommandHandler commandHandler;
    private MatchEventHandler matchEventHandler;
    private KeySequence keySequence;
    private KeySequence[] playerSequences;
    /// <summary>
    /// Holds exactly two teams. SwapSides exchanges the entries, so a team's index is not fixed for
    /// the match; code reaches the user's team through teams[ownSide] and the opponent through
    /// teams[otherSide].
    /// </summary>
    private Team[] teams;
    private MatchView view;
    private bool isBusy;
    /// <summary>
    /// Index into teams for the locally controlled side. It is always kept as the complement of
    /// otherSide (StartMatch, SwapSides), so changing one without the other breaks every
    /// teams[ownSide]/teams[otherSide] lookup.
    /// </summary>
    private int ownSide;
    /// <summary>
    /// Set by BeginActionChoice when an attack/defence menu is offered and cleared once HandleKey
    /// or PlayClash resolves the choice; while true, the attack branch in HandleKey plays the full
    /// animation and duel lines instead of acting at once.
    /// </summary>
    private bool actionPending;
    public bool IsSecondHalf;
    public bool IsOnline;
    public bool IsHost;
    /// <summary>
    /// Drives most gating. UpdateFrame runs the simulation only in FirstHalf or SecondHalf,
    /// HandleKey accepts play commands only in those halves or Shootout, and Finished/NotStarted
    /// change what the confirm key does.
    /// </summary>
    private MatchPhase phase;
    /// <summary>
    /// Phase to return to after a set piece. システム code 5 stores the current phase here before
    /// switching to SetPiece; a クリア cue or the kickoff/set-piece branch of HandleKey restores it.
    /// </summary>
    private MatchPhase savedPhase;
    private SelectionMode selectionMode;
    /// <summary>
    /// Whose duel the next confirm resolves. Attack maps direction keys to 27/28/12/14 and takes a
    /// defensive AI reply; Defend maps them to 25/23/22/26 and takes an attacking reply. Kickoff
    /// routes the confirm to the kickoff branch; Stopped halts UpdateFrame.
    /// </summary>
    private AttackPlan attackPlan;
    /// <summary>
    /// Environment.TickCount of the most recent commentary. UpdateFrame and CommentOnPlay wait
    /// until 5000 ticks have passed before adding idle commentary; 0 means none yet.
    /// </summary>
    private int lastCommentTick;
    private int lastCrowdTick;
    private int crowdZone;
    /// <summary>
    /// Side (0 or 1) taking the next shootout kick; ResolveShootoutKick flips it after each kick,
    /// and the keeper is always the other side.
    /// </summary>
    private int shootoutTurn;
    /// <summary>
    /// Count of completed shootout rounds. ResolveShootoutKick increments it only after side 1
    /// kicks, so both sides share a round number within a pair of kicks.
    /// </summary>
    private int shootoutRound;
    /// <summary>
    /// Last active, pass-target and ball-holder numbers sent as event 15; UpdateFrame compares
    /// against them so the event goes out only when one of the three changes.
    /// </summary>
    private int lastActiveNo;
    private int lastPassNo;
    private int lastTargetNo;
    /// <summary>
    /// Two-slot command store for online pairing: slot 0 takes the host's own command and slot 1
    /// the guest's (ApplyRemoteCommand code 17). RecordWithTag reports whether both halves of a
    /// pair are present.
    /// </summary>
    private SlotTracker slotTracker;
    /// <summary>
    /// True while the host expects the partner's command next. It lets a lone remote command
    /// proceed in ApplyRemoteCommand and chooses between events 17 and 18 when the guest sends.
    /// </summary>
    private bool awaitingRemote;
    /// <summary>
    /// Copy of the last position packet sent by CaptureSnapshotIfChanged; its 32 entries match the
    /// packet size, and the packet is reported only when some entry differs.
    /// </summary>
    private int[] lastSnapshot;
    private bool goalMusicPlaying;
    private int countdown;
    private bool isMenuOpen;
    private bool isRestored;
    /// <summary>
    /// Starting value for the clock rather than a running count: ResetTimer copies it into
    /// RemainingTicks, and AnnounceResume and the time commentary read minutes from it.
    /// </summary>
    public int ElapsedTicks;
    private int lastAnnouncedMinute;
    private bool ownTeamWon;
    private bool shootoutBusy;
    private int elapsedPlayTicks;
    /// <summary>
    /// When set, UpdateFrame returns early until Environment.TickCount passes this value, which
    /// gives a queued idle comment time to play before the simulation moves on.
    /// </summary>
    private int commentaryHoldUntil;
    private bool isResuming;
    private bool kickoffSynced;
    private bool isPaused;
    private IContainer components;
    /// <summary>
    /// Play clock, lowered by 10 per simulated frame while it is at least 10; dividing by 600 gives
    /// the minute value used in commentary. Reaching 0 ends the half in UpdateFrame.
    /// </summary>
    public int RemainingTicks = TimingConstants.MaxDelayMs;
    private int otherSide = 1;
    /// <summary>
    /// Sound handle saved from effect cue 13; UpdateCrowd sets its volume to 0 whenever the crowd
    /// zone changes. It starts at 1, so the first zone change already calls SetVolume on it.
    /// </summary>
    private int cheerHandle = 1;
    public bool ShowOverlay = true;
    /// <summary>
    /// Written to and read from saved state; when KickoffState is 1, the opening uses LastPickIndex
    /// + 1 as the second argument of its first announcement.
    /// </summary>
    public int LastPickIndex = -1;
    /// <summary>
    /// Added to the 0–9 luck roll in ChooseAiCommand when positive, which makes the AI's
    /// special-move candidates (which need luck above 8) more likely; -1 disables it.
    /// </summary>
    public int SkillBonus = -1;
    /// <summary>
    /// Chooses the opening line: negative gives announcement (3, 1), 1 gives (4, LastPickIndex +
    /// 1), and any other value gives (6, 1).
    /// </summary>
    public int KickoffState = -1;
    /// <summary>
    /// Holds 12 or 52 between the two confirms of a pass: the first confirm stores it and opens the
    /// receiver list, and the second turns the chosen player into linkedPlayer and resolves the
    /// pass. -1 means no pass is waiting.
    /// </summary>
    public int PendingAction = -1;
    private int lastBgmSide = -1;
    /// <summary>
    /// Set by AnnounceShootoutTurn and read by ResolveShootoutKick: 1 means a goal on this kick
    /// ends the shootout, 2 means a miss or save ends it, 0 means neither outcome is forecast to
    /// decide it.
    /// </summary>
    private int shootoutPrediction = -1;
    /// <summary>
    /// True while the next resolved command is a kickoff, so HandleKey takes the short kickoff
    /// branch instead of the duel resolution.
    /// </summary>
    private bool isKickoff = true;

    public MatchScreen()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Adds a handler without locking. The loop reads the field, builds the combined delegate and
    /// installs it with CompareExchange only if the field still holds the value that was read; if
    /// another thread changed it in between, the loop retries with the newer value.
    /// </summary>
    public void AddCommandHandler(CommandHandler handler)
    {
        // Snapshot of the field; every attempt combines against this value, never against a value
        // read later.
        CommandHandler current = commandHandler;
        CommandHandler previous;
        do
        {
            previous = current;
            // Delegate.Combine returns a new invocation list and leaves previous untouched, so a
            // failed exchange discards only this local result.
            CommandHandler combined = (CommandHandler)Delegate.Combine(previous, handler);
            // CompareExchange returns what the field held before the call; that equals previous
            // only when the swap happened, which ends the loop.
            current = Interlocked.CompareExchange(ref commandHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Removes a handler with the same compare-and-retry loop as AddCommandHandler, using
    /// Delegate.Remove; removing a handler that is not attached leaves the list unchanged.
    /// </summary>
    public void RemoveCommandHandler(CommandHandler handler)
    {
        CommandHandler current = commandHandler;
        CommandHandler previous;
        do
        {
            previous = current;
            CommandHandler removed = (CommandHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref commandHandler, removed, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Same compare-and-retry addition for matchEventHandler, the channel used for every outgoing
    /// online event and for notifications such as RaiseEvent.
    /// </summary>
    public void AddMatchEventHandler(MatchEventHandler handler)
    {
        MatchEventHandler current = matchEventHandler;
        MatchEventHandler previous;
        do
        {
            previous = current;
            MatchEventHandler combined = (MatchEventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref matchEventHandler, combined, previous);
        } while (current != previous);
    }

    /// <summary>
    /// Compare-and-retry removal for matchEventHandler; once it drops to null, callers that check
    /// for null skip sending, but RaiseEvent does not check.
    /// </summary>
    public void RemoveMatchEventHandler(MatchEventHandler handler)
    {
        MatchEventHandler current = matchEventHandler;
        MatchEventHandler previous;
        do
        {
            previous = current;
            MatchEventHandler removed = (MatchEventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref matchEventHandler, removed, previous);
        } while (current != previous);
    }

    private void MatchScreen_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Builds fresh per-match objects and resets the flags; StartMatch indexes teams and calls view
    /// methods, so this has to run first. ApplyNetworkState calls it before rebuilding a saved
    /// match.
    /// </summary>
    public void ResetMatchState()
    {
        slotTracker = new SlotTracker();
        // Two slots: HandleKey records the host's command under slot 0 and ApplyRemoteCommand
        // records the guest's under slot 1.
        slotTracker.Initialize(2);
        // Same length as the packet CaptureSnapshotIfChanged builds; its comparison loop reads
        // exactly 32 entries.
        lastSnapshot = new int[32];
        RemainingTicks = TimingConstants.MaxDelayMs;
        StartSession();
        teams = new Team[2];
        for (int i = 0; i < 2; i++)
        {
            teams[i] = new Team();
        }
        view = new MatchView();
        keySequence = new KeySequence();
        playerSequences = new KeySequence[5];
        for (int i = 0; i < 5; i++)
        {
            playerSequences[i] = new KeySequence();
        }
        phase = MatchPhase.NotStarted;
        attackPlan = AttackPlan.None;
        selectionMode = SelectionMode.None;
        IsOnline = false;
        IsHost = false;
        lastActiveNo = -1;
        lastPassNo = -1;
        lastTargetNo = -1;
        shootoutTurn = 0;
        // Initial input throttle; HandleKey later raises it to 2000 after a confirmed command and
        // lowers it to 100 while the menu selection moves.
        ThrottleInterval = 500;
        shootoutPrediction = -1;
        shootoutRound = 0;
        isKickoff = true;
        ownTeamWon = false;
        isResuming = false;
    }

    /// <summary>
    /// Sets up both teams from Program.Session.Teams and links them as opponents; side chooses
    /// which index the local user controls. Both team numbers must exist in the session list: a
    /// missing one leaves data null, and data.no then throws.
    /// </summary>
    public void StartMatch(int firstTeamNo, int secondTeamNo, int side)
    {
        // Copies ElapsedTicks into RemainingTicks, so the caller sets ElapsedTicks beforehand to
        // choose the half's length.
        ResetTimer();
        ownSide = side;
        otherSide = 1;
        if (ownSide == 1)
        {
            otherSide = 0;
        }
        // Team records are matched by their no field below, not by array position.
        BariBariFutsal.TeamData[] allTeams = Program.Session.Teams;
        int[] teamNos = new int[2];
        teamNos[0] = firstTeamNo;
        teamNos[1] = secondTeamNo;
        // teams[0] is marked home whenever the screen is not read-only; teams[1] is also marked
        // home when hosting online, so both can be home at once.
        if (!IsReadOnly)
        {
            teams[0].isHome = true;
        }
        if (IsHostOnline())
        {
            teams[1].isHome = true;
        }
        for (int i = 0; i < 2; i++)
        {
            BariBariFutsal.TeamData data = null;
            // Linear search that stops at the first team whose number matches.
            for (int j = 0; j < allTeams.Length; j++)
            {
                if (allTeams[j].no == teamNos[i])
                {
                    data = allTeams[j];
                    break;
                }
            }
            teams[i].tacticIndex = i;
            teams[i].SetData(data);
            FutsalPlayerAi[] players = Program.Session.LoadPlayers(data.no);
            teams[i].AssignPlayers(players);
        }
        // Both links are set here; UpdateFrame renews them every frame through SetOpponent and
        // again when the AI runs.
        teams[0].opponent = teams[1];
        teams[1].opponent = teams[0];
        view.Initialize(this);
        view.IsActive = true;
        view.ResetMatchState();
        phase = MatchPhase.NotStarted;
        // ApplyNetworkState sets isResuming before calling this and then queues AnnounceResume
        // itself, so the full opening is skipped for a restored match.
        if (!isResuming)
        {
            AnnounceOpening();
        }
    }

    /// <summary>
    /// Builds the on-screen caption and queues the spoken opening. Each Play call gets a running
    /// delay, so the parts play one after another: fixture, match time, then for each side a team
    /// line followed by two lines per player. The sequence ends with a システム code 10 cue, which
    /// DispatchCues turns into the first kickoff.
    /// </summary>
    private void AnnounceOpening()
    {
        if (IsReadOnly)
        {
            return;
        }
        // Running start offset; every cue below is scheduled at the current value before it is
        // increased, which spaces the announcements.
        int delay = 0;
        // Worked example: RemainingTicks 6000 gives 6000 / 600 = 10, then 10 / 5 = 2, then 2 + 60
        // = 62, the category value passed to DescribeCategoryZeroFallback for the caption and to
        // the spoken time cue.
        int minutes = RemainingTicks / 600 / 5 + 60;
        string caption = teams[0].data.name + StringTable.Get(125149811);
        caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(200) + StringTable.Get(125149811);
        caption = caption + teams[1].data.name + StringTable.Get(125149811);
        // Same category value 60 plus the minute value as the spoken cue with code 3 below, so
        // caption and speech agree.
        caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(60) + Program.CommentaryLibrary.DescribeCategoryZeroFallback(minutes) + StringTable.Get(125149811);
        if (IsSecondHalf)
        {
            caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(70) + StringTable.Get(125149811);
        }
        else
        {
            caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(71) + StringTable.Get(125149811);
        }
        view.SetCaption(caption);
        // Online, only the host queues the opening; the guest keeps only the caption and receives
        // the host's cues through OnPlay and ApplyRemoteCommand code 11.
        if (IsOnline)
        {
            if (!IsHost)
            {
                return;
            }
            Play(CueKind.オープニング, 1, 3, 2, delay);
        }
        else if (KickoffState < 0)
        {
            Play(CueKind.オープニング, 1, 3, 1, delay);
        }
        else if (KickoffState == 1)
        {
            Play(CueKind.オープニング, 1, 4, LastPickIndex + 1, delay);
        }
        else
        {
            Play(CueKind.オープニング, 1, 6, 1, delay);
        }
        delay += TimingConstants.MinDelayMs;
        Play(CueKind.オープニング, 2, teams[0].data.no, teams[1].data.no, delay);
        delay += 4000;
        int half = 0;
        if (IsSecondHalf)
        {
            half = 1;
        }
        Play(CueKind.オープニング, 3, minutes, half, delay);
        delay += 4000;
        for (int side = 0; side < 2; side++)
        {
            Play(CueKind.オープニング, 11, teams[side].data.no, -1, delay);
            delay += TimingConstants.MinDelayMs;
            for (int i = 0; i < teams[side].players.Length; i++)
            {
                // Folds the stored position into three line groups for the announcement: 0 gives
                // 1, 1 and 2 give 2, 3 and 4 give 3; any other value passes through unchanged.
                int line = teams[side].players[i].Data.position;
                if (line == 0)
                {
                    line = 1;
                }
                else if (line == 1 || line == 2)
                {
                    line = 2;
                }
                else if (line == 3 || line == 4)
                {
                    line = 3;
                }
                // Two cues per player (codes 12 and 13 carrying the same line group and player
                // number), 2000 apart, then a MinDelayMs gap before the next player.
                Play(CueKind.オープニング, 12, 1, line, teams[side].players[i].Data.no, delay);
                delay += 2000;
                Play(CueKind.オープニング, 13, 1, line, teams[side].players[i].Data.no, delay);
                delay += TimingConstants.MinDelayMs;
            }
        }
        delay += TimingConstants.MinDelayMs;
        // Handled in DispatchCues only while phase is still NotStarted, so it starts the match
        // once, after the last introduction.
        Play(CueKind.システム, 10, 0, 1, delay);
    }

    /// <summary>
    /// Shorter opening for a restored match: the same caption and fixture/time lines as
    /// AnnounceOpening, no player introductions, then the current minute through AnnounceMinute.
    /// Unlike AnnounceOpening it has no online host/guest split.
    /// </summary>
    private void AnnounceResume()
    {
        if (IsReadOnly)
        {
            return;
        }
        string caption = string.Empty;
        int delay = 0;
        // Uses ElapsedTicks rather than RemainingTicks; ApplyNetworkState restores both fields
        // before calling this.
        int minutes = ElapsedTicks / 600 / 5 + 60;
        caption = teams[0].data.name + StringTable.Get(125149811);
        caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(200) + StringTable.Get(125149811);
        caption = caption + teams[1].data.name + StringTable.Get(125149811);
        caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(60) + Program.CommentaryLibrary.DescribeCategoryZeroFallback(minutes) + StringTable.Get(125149811);
        if (IsSecondHalf)
        {
            caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(70) + StringTable.Get(125149811);
        }
        else
        {
            caption = caption + Program.CommentaryLibrary.DescribeCategoryZeroFallback(71) + StringTable.Get(125149811);
        }
        view.SetCaption(caption);
        if (KickoffState < 0)
        {
            Play(CueKind.オープニング, 1, 3, 1, delay);
        }
        else if (KickoffState == 1)
        {
            Play(CueKind.オープニング, 1, 4, LastPickIndex + 1, delay);
        }
        else
        {
            Play(CueKind.オープニング, 1, 6, 1, delay);
        }
        delay += TimingConstants.MinDelayMs;
        Play(CueKind.オープニング, 2, teams[0].data.no, teams[1].data.no, delay);
        delay += 4000;
        int half = 0;
        if (IsSecondHalf)
        {
            half = 1;
        }
        Play(CueKind.オープニング, 3, minutes, half, delay);
        delay += 4000;
        // AnnounceMinute queues a line only if the minute differs from lastAnnouncedMinute.
        AnnounceMinute(delay);
    }

    private void ClearTexts(int unused)
    {
        if (IsReadOnly)
        {
            return;
        }
        view.SetScoreText(string.Empty);
        view.SetCaption(string.Empty);
    }

    /// <summary>
    /// Enters the shootout after a drawn second half. SwapSides runs on both online ends so the
    /// side indices stay in step, but only the host or an offline game queues the intro cues, which
    /// finish by opening menu 20 (kick or dive choice).
    /// </summary>
    private void StartShootoutIntro()
    {
        phase = MatchPhase.Shootout;
        view.ShowScoreTotals = true;
        // After the swap, teams[ownSide] still refers to the user's team, but shootoutTurn values
        // now index the swapped array.
        SwapSides();
        int delay = 500;
        // The keeper always comes from the side not taking the kick.
        int keeperSide = 0;
        if (shootoutTurn == 0)
        {
            keeperSide = 1;
        }
        // The guest returns after the state change; the host's cues reach it through OnPlay.
        if (IsGuestOnline())
        {
            return;
        }
        Play(CueKind.クリア, 0, 100);
        Play(CueKind.実況, 2, 6, 1, delay);
        Play(CueKind.アニメ, 10, delay);
        delay += TimingConstants.MinDelayMs;
        Play(CueKind.実況, 21, 3, 1, teams[shootoutTurn].GetNextPlayer().Data.no, delay);
        delay += 4000;
        Play(CueKind.実況, 21, 4, 1, teams[keeperSide].FindByPosition(0).Data.no, delay);
        delay += 4000;
        // システム code 2 with argument 20 calls ShowCommandMenu(20), the shootout menu.
        Play(CueKind.システム, 2, 20, 1, delay);
    }

    /// <summary>
    /// Announces the next shootout kick and forecasts whether it can decide the shootout. The
    /// forecast compares the running totals from SumValues and is stored in shootoutPrediction for
    /// ResolveShootoutKick to apply after the kick.
    /// </summary>
    private void AnnounceShootoutTurn()
    {
        int delay = 1000;
        phase = MatchPhase.Shootout;
        int keeperSide = 0;
        if (shootoutTurn == 0)
        {
            keeperSide = 1;
        }
        ClearTexts(0);
        if (IsGuestOnline())
        {
            return;
        }
        Play(CueKind.クリア, 0, 0);
        Play(CueKind.BGM, 6, delay);
        view.AddMessage(teams[shootoutTurn].GetNextPlayer().Data.name);
        // The round line is spoken only before side 0's kick, once per round; rounds after the
        // fifth all use round value 6.
        if (shootoutTurn == 0)
        {
            if (shootoutRound < 5)
            {
                Play(CueKind.実況, 21, 2, shootoutRound + 1, delay);
            }
            else
            {
                Play(CueKind.実況, 21, 2, 6, delay);
            }
            delay += 4000;
        }
        Play(CueKind.実況, 21, 3, 1, teams[shootoutTurn].GetNextPlayer().Data.no, delay);
        Play(CueKind.アニメ, 10, delay);
        delay += 4000;
        Play(CueKind.実況, 21, 4, 1, teams[keeperSide].FindByPosition(0).Data.no, delay);
        delay += 4000;
        // Result: 0 no forecast, 1 a goal decides, 2 a failure decides. For side 0's kick the
        // check is from side 0's view and for side 1's kick from side 1's view, with thresholds
        // that depend on how many kicks each side has left.
        int prediction = 0;
        // Forecasts run for rounds 2 to 4 in regulation; round 0 and 1 kicks never decide.
        // Example: round 3, side 0 kicking, totals 3–1, so 3 - 1 = 2 > 1 and prediction becomes 1.
        if (shootoutRound < 5 && shootoutRound > 1)
        {
            if (shootoutTurn == 0)
            {
                if (shootoutRound == 3)
                {
                    if (teams[0].SumValues() - teams[1].SumValues() > 1)
                    {
                        prediction = 1;
                    }
                    if (teams[1].SumValues() - teams[0].SumValues() > 1)
                    {
                        prediction = 2;
                    }
                }
                if (shootoutRound == 4)
                {
                    if (teams[0].SumValues() - teams[1].SumValues() > 0)
                    {
                        prediction = 1;
                    }
                    if (teams[1].SumValues() - teams[0].SumValues() > 0)
                    {
                        prediction = 2;
                    }
                }
            }
            else
            {
                if (shootoutRound == 2)
                {
                    if (teams[1].SumValues() - teams[0].SumValues() > 1)
                    {
                        prediction = 1;
                    }
                    if (teams[0].SumValues() - teams[1].SumValues() > 2)
                    {
                        prediction = 2;
                    }
                }
                if (shootoutRound == 3)
                {
                    if (teams[1].SumValues() - teams[0].SumValues() > 0)
                    {
                        prediction = 1;
                    }
                    if (teams[0].SumValues() - teams[1].SumValues() > 1)
                    {
                        prediction = 2;
                    }
                }
                if (shootoutRound == 4)
                {
                    if (teams[1].SumValues() - teams[0].SumValues() == 0)
                    {
                        prediction = 1;
                    }
                    if (teams[0].SumValues() - teams[1].SumValues() > 0)
                    {
                        prediction = 2;
                    }
                }
            }
        }
        else if (shootoutRound >= 5 && shootoutTurn == 1)
        {
            if (teams[1].SumValues() == teams[0].SumValues())
            {
                prediction = 1;
            }
            else
            {
                prediction = 2;
            }
        }
        if (prediction == 1)
        {
            Play(CueKind.実況, 21, 1, 1, delay);
            delay += 4000;
        }
        if (prediction == 2)
        {
            Play(CueKind.実況, 21, 1, 2, delay);
            delay += 4000;
        }
        // Kept even when it is 0, so a forecast from an earlier kick does not carry over.
        shootoutPrediction = prediction;
        delay += 4000;
        Play(CueKind.システム, 2, 20, 1, delay);
        awaitingRemote = false;
    }

    /// <summary>
    /// Resolves one shootout kick and returns whether the shootout is now decided. The first
    /// argument is the local user's choice and the second the other choice (HandleKey passes them
    /// in that order), so a match of the two numbers means the keeper guessed the direction. The
    /// method records the result in the kicking team's totals, advances turn and round, and queues
    /// either the end of the match or the next turn.
    /// </summary>
    private bool ResolveShootoutKick(int kickDirection, int diveDirection)
    {
        // Wraps 0 to 1 and 1 to 0, the side not kicking.
        int keeperSide = shootoutTurn + 1;
        if (keeperSide > 1)
        {
            keeperSide = 0;
        }
        bool saved = false;
        bool decided = false;
        int delay = 1000;
        int scored = 0;
        bool missed = false;
        // Drops pending cues so leftover menu or music cues do not play over the kick.
        StopCues();
        // Guest: only releases shootoutBusy (システム code 17); the host's result arrives as event 20.
        if (IsGuestOnline())
        {
            Play(CueKind.システム, 17, 0, 0, 100);
            return false;
        }
        Play(CueKind.クリア, 0, 0);
        Play(CueKind.効果音, 12, 0);
        FutsalPlayerAi kicker = teams[shootoutTurn].GetNextPlayer();
        FutsalPlayerAi keeper = teams[keeperSide].FindByPosition(0);
        // Same direction: saved unless a 0–9 roll is above 8 and the kicker's shoot plus a 0–4
        // roll beats the keeper's teqnic plus a 0–4 roll.
        if (kickDirection == diveDirection)
        {
            saved = true;
            // Example: Roll(10) gives 9, shoot 12 + 3 = 15 against teqnic 13 + 1 = 14, so the
            // saved flag is cleared and the kick goes on to the goal/no-goal roll.
            if (Roll(10) > 8 && kicker.Data.shoot + Roll(5) > keeper.Data.teqnic + Roll(5))
            {
                saved = false;
            }
        }
        else if (Roll(10) > 7 && kicker.Data.shoot + Roll(5) < keeper.Data.teqnic + Roll(5))
        {
            missed = true;
        }
        // Code 11 always carries the kicker's direction and code 10 the keeper's: when the user is
        // the keeper, the arguments swap to keep that.
        if (shootoutTurn == ownSide)
        {
            Play(CueKind.実況, 6, 11, kickDirection, delay);
            Play(CueKind.アニメ, 5, delay);
            delay += 4000;
            Play(CueKind.実況, 6, 10, diveDirection, delay);
            Play(CueKind.アニメ, 4, delay);
            delay += 4000;
        }
        else
        {
            Play(CueKind.実況, 6, 11, diveDirection, delay);
            Play(CueKind.アニメ, 5, delay);
            delay += 4000;
            Play(CueKind.実況, 6, 10, kickDirection, delay);
            Play(CueKind.アニメ, 4, delay);
            delay += 4000;
        }
        // Every branch records 0 or 1 in the kicking team's totals before the decision checks
        // below read SumValues.
        if (missed)
        {
            teams[shootoutTurn].RecordValue(0);
            delay = PlayGoalSequence(0, delay, shootoutTurn);
            if (shootoutPrediction == 2)
            {
                decided = true;
            }
            Play(CueKind.システム, 3, delay);
        }
        else if (saved)
        {
            teams[shootoutTurn].RecordValue(0);
            Play(CueKind.効果音, 3, delay);
            delay += 200;
            if (kickDirection == diveDirection)
            {
                Play(CueKind.実況, 6, 12, 1, delay);
            }
            else
            {
                Play(CueKind.実況, 6, 12, 2, delay);
            }
            delay += 4000;
            Play(CueKind.実況, 20, 100, 1, delay);
            if (shootoutPrediction == 2)
            {
                decided = true;
            }
        }
        else
        {
            // Even an unsaved kick in the other direction fails on a roll below 3
            // (PlayGoalSequence kind 3); otherwise it is the only path that records 1.
            if (Roll(10) < 3)
            {
                teams[shootoutTurn].RecordValue(0);
                delay = PlayGoalSequence(3, delay, shootoutTurn);
                if (shootoutPrediction == 2)
                {
                    decided = true;
                }
            }
            else
            {
                scored = 1;
                teams[shootoutTurn].RecordValue(1);
                delay = PlayGoalSequence(2, delay, shootoutTurn);
                if (shootoutPrediction == 1)
                {
                    decided = true;
                }
            }
            Play(CueKind.システム, 3, delay);
        }
        // Decision checks by kick count: after side 0's kick the round has not advanced yet; after
        // side 1's kick it has.
        delay += 4000;
        // After side 0's kick: at round 4 a gap above 2, or at round 5 a gap above 1, cannot be
        // caught.
        if (shootoutTurn == 0)
        {
            int difference = Math.Abs(teams[0].SumValues() - teams[1].SumValues());
            if (shootoutRound == 4 && difference > 2)
            {
                decided = true;
            }
            if (shootoutRound == 5 && difference > 1)
            {
                decided = true;
            }
        }
        else
        {
            // A round is complete only once side 1 has kicked. Example: after side 1's fifth kick
            // the round becomes 5, and totals 4–3 give a gap of 1, above 0, so the shootout is
            // decided.
            shootoutRound++;
            int difference = Math.Abs(teams[0].SumValues() - teams[1].SumValues());
            // Rounds up to 5 need gaps of more than 2, 1 and 0 at rounds 3, 4 and 5; after that,
            // any gap at the end of a round decides.
            if (shootoutRound <= 5)
            {
                if (shootoutRound == 3 && difference > 2)
                {
                    decided = true;
                }
                if (shootoutRound == 4 && difference > 1)
                {
                    decided = true;
                }
                if (shootoutRound == 5 && difference > 0)
                {
                    decided = true;
                }
            }
            else if (difference > 0)
            {
                decided = true;
            }
        }
        // Saved before the turn flips because event 20 reports which side just kicked.
        int kickedSide = shootoutTurn;
        shootoutTurn++;
        if (shootoutTurn > 1)
        {
            shootoutTurn = 0;
        }
        // Event 20 carries the side that kicked, the round, 1 for a goal, and the next turn;
        // ApplyRemoteCommand code 20 applies the same values on the guest.
        if (IsHostOnline())
        {
            int[] args = new int[4];
            args[0] = kickedSide;
            args[1] = shootoutRound;
            args[2] = scored;
            args[3] = shootoutTurn;
            if (matchEventHandler != null)
            {
                matchEventHandler(0, 20, args);
            }
        }
        // システム code 14 calls EndMatch(1, 0), which compares shootout totals; otherwise code 9
        // announces the next kick through AnnounceShootoutTurn.
        if (decided)
        {
            if (teams[ownSide].SumValues() > teams[otherSide].SumValues())
            {
                ownTeamWon = true;
            }
            Play(CueKind.システム, 14, 1, 0, delay);
        }
        else
        {
            Play(CueKind.システム, 9, 1, 1, delay);
        }
        // Queued at the same delay so the confirm key stays blocked (shootoutBusy) until the
        // result has played.
        Play(CueKind.システム, 17, 0, 0, delay);
        return decided;
    }

    /// <summary>
    /// Restarts play after a stoppage, chosen by restartType. 0 is a kickoff (detail 2 for the
    /// second half), 1 hands the ball to a pivot and opens the kickoff menu, 2 a sideline restart,
    /// 3 a keeper restart, 4 a restart after a goal, and 5 or 6 a set piece by the position-2
    /// player. The other paths in this file reach it through システム code 1 and code 6 cues.
    /// </summary>
    private void HandleRestart(int restartType, int detail)
    {
        // The restarting side defaults to 0 and becomes 1 when the ball's route team is teams[0],
        // so the restart goes to the side opposite the recorded team.
        int kickingSide = 0;
        view.SetScoreText(string.Empty);
        lastBgmSide = -1;
        // The route is read once and then cleared, so a later restart does not reuse it.
        Team route = Program.Ball.GetRoute();
        if (route != null)
        {
            if (route.data.no == teams[kickingSide].data.no)
            {
                kickingSide = 1;
            }
            Program.Ball.SetRoute(null);
        }
        // Type 0 queues a type 1 restart 4000 later with the same detail, so detail 1 ends with
        // the user's pivot on the ball and any other detail with the opponent's pivot.
        if (restartType == 0)
        {
            // Second-half kickoff: sides swap and the other side's pivot (position 4) takes the
            // ball, all before the clock is reset from ElapsedTicks.
            if (detail == 2)
            {
                HoldPlay();
                SwapSides();
                // Read after SwapSides, so otherSide already refers to the post-swap index.
                FutsalPlayerAi pivot = teams[otherSide].FindByPosition(4);
                Program.Ball.Assign(pivot);
                for (int i = 0; i < 2; i++)
                {
                    teams[i].SetFieldPositions(i);
                }
                Program.Ball.SetPosition(pivot.Data.x, pivot.Data.y, pivot.Data.z);
                phase = MatchPhase.SecondHalf;
                isKickoff = true;
                ResetTimer();
                // The host sends event 15 and records a placeholder in its own slot so the kickoff
                // pairing does not wait on the host's own command.
                if (IsHostOnline())
                {
                    int[] args = new int[4];
                    args[0] = ownSide;
                    args[1] = otherSide;
                    args[2] = Program.Ball.GetTargetNo();
                    args[3] = (int)attackPlan;
                    if (matchEventHandler != null)
                    {
                        matchEventHandler(0, 15, args);
                    }
                    awaitingRemote = false;
                    slotTracker.RecordWithTag(0, 17, 0);
                    kickoffSynced = true;
                }
            }
            // The guest gets these cues from the host.
            if (!IsGuestOnline())
            {
                Play(CueKind.効果音, 6, 0, 0, 100);
                Play(CueKind.実況, 2, detail, 1, 1000);
                Play(CueKind.システム, 1, 1, detail, 4000);
            }
            // Kickoff handling applies only when the user's side has the ball.
            isKickoff = false;
            if (GetControllingSide() == 1)
            {
                isKickoff = true;
            }
        }
        // Places the pivot and both teams for the half that detail names, then, if the restart
        // side is the user's, opens kickoff menu 0 and holds play until the menu is answered.
        if (restartType == 1)
        {
            if (detail == 1)
            {
                Program.Ball.Assign(teams[ownSide].FindByPosition(4));
                phase = MatchPhase.FirstHalf;
            }
            else
            {
                Play(CueKind.BGM, 2, 100);
                Program.Ball.Assign(teams[otherSide].FindByPosition(4));
                phase = MatchPhase.SecondHalf;
            }
            for (int i = 0; i < 2; i++)
            {
                teams[i].SetFieldPositions(i);
                teams[i].SetDefensiveZones(i);
            }
            isBusy = false;
            // Read-only screens stop after the state change: no menu and no drawing.
            if (IsReadOnly)
            {
                return;
            }
            // Opens the kickoff menu only when the restart goes to the user's side.
            if (kickingSide == ownSide)
            {
                ShowCommandMenu(0);
                HoldPlay();
            }
            view.DrawFrame();
        }
        // Types 2 to 6 run only on the host or offline.
        if (IsGuestOnline())
        {
            return;
        }
        // Sideline restart: the nearest regular of the restarting side stands on the clamped ball
        // position and gets the ball with a pass pending; teams are clamped with mode 0.
        if (restartType == 2)
        {
            FutsalPlayerAi taker = teams[kickingSide].FindNearestRegular();
            Program.Ball.Clamp(1);
            taker.SetPosition(Program.Ball.PosX, Program.Ball.PosY, Program.Ball.PosZ);
            Program.Ball.Assign(taker);
            teams[0].ClampPositions(0);
            teams[1].ClampPositions(0);
            taker.PendingPass = true;
            isBusy = false;
        }
        // Keeper restart: keeper and ball return to the keeper's starting coordinates, and teams
        // are clamped with mode 1.
        if (restartType == 3)
        {
            FutsalPlayerAi keeper = teams[kickingSide].FindByPosition(0);
            Program.Ball.Clamp(1);
            keeper.SetPosition(keeper.Data.x0, keeper.Data.y0, keeper.Data.z0);
            Program.Ball.SetPosition(keeper.Data.x0, keeper.Data.y0, keeper.Data.z0);
            Program.Ball.Assign(keeper);
            teams[0].ClampPositions(1);
            teams[1].ClampPositions(1);
            keeper.PendingPass = true;
            isBusy = false;
        }
        // After a goal: the pivot of the team that last held the ball restarts, and UpdateMusic(1)
        // fades out the goal music.
        if (restartType == 4)
        {
            Team restartTeam = Program.Ball.GetPreviousOrCurrent().Teammates;
            Program.Ball.Assign(restartTeam.FindByPosition(4));
            for (int i = 0; i < 2; i++)
            {
                teams[i].SetFieldPositions(i);
            }
            isBusy = false;
            UpdateMusic(1);
        }
        // Set piece: the position-2 player stands at home with the ball, and menu 1 is queued 2000
        // later.
        if (restartType == 5 || restartType == 6)
        {
            FutsalPlayerAi taker = teams[kickingSide].FindByPosition(2);
            Program.Ball.Clamp(1);
            taker.SetPosition(taker.Data.x0, taker.Data.y0, taker.Data.z0);
            Program.Ball.SetPosition(taker.Data.x0, taker.Data.y0, taker.Data.z0);
            Program.Ball.Assign(taker);
            // Menu 1 shows the attack choice, which returns false without opening the menu when
            // either active player or pass target is missing.
            PlayLogged(CueKind.システム, 2, 1, 0, 0, 2000);
        }
    }

    /// <summary>
    /// A paused match neither dispatches cues nor advances play, so queued cues wait until the
    /// pause ends.
    /// </summary>
    public override void OnTick(object sender, EventArgs e)
    {
        if (isPaused)
        {
            return;
        }
        DispatchCues();
        UpdateFrame();
    }

    /// <summary>
    /// Drains every cue that TryPlay hands back on this tick and acts on it by kind: view changes,
    /// spoken commentary, music, sound effects, or システム codes that change match state. The システム
    /// codes are the control path used by delayed steps throughout this file.
    /// </summary>
    public void DispatchCues()
    {
        CueKind kind = CueKind.なし;
        int code = 0;
        int arg1 = 0;
        int arg2 = 0;
        int arg3 = 0;
        bool skipped = false;
        string voice = string.Empty;
        string text = string.Empty;
        string playerText = string.Empty;
        // TryPlay fills the ref values with the next due cue; skipped marks a cue that should not
        // be performed, and most kinds drop such cues.
        while (TryPlay(ref kind, ref code, ref arg1, ref arg2, ref arg3, ref skipped))
        {
            // Read-only screens still process システム cues, so their state follows the match while
            // sound and speech stay silent.
            if (IsReadOnly && kind != CueKind.システム)
            {
                continue;
            }
            if (kind == CueKind.アニメ)
            {
                if (skipped)
                {
                    continue;
                }
                view.SetMode(code);
                view.DrawFrame();
            }
            if (kind == CueKind.クリア)
            {
                view.ClearMenu();
                view.SetSubtitle(string.Empty);
                // Clearing the menu also ends a set piece: the saved phase returns and the music
                // restarts.
                if (phase == MatchPhase.SetPiece)
                {
                    phase = savedPhase;
                    UpdateMusic(1);
                }
                isMenuOpen = false;
                this.Refresh();
            }
            if (kind == CueKind.実況)
            {
                if (skipped)
                {
                    continue;
                }
                // Returns the voice while filling text through ref; an empty text means nothing is
                // shown or spoken.
                voice = Program.TeamCommentary.GetLine(code, arg1, arg2, ref text);
                if (text != string.Empty)
                {
                    bool nameFirst = true;
                    string playerVoice = string.Empty;
                    // A positive arg3 is a player number whose line fills the placeholder in the
                    // template.
                    if (arg3 > 0)
                    {
                        playerVoice = Program.TeamCommentary.GetPlayerLine(arg3, ref playerText);
                        // The placeholder's position decides the voice order: if the template
                        // opens with it, the player's voice comes first, otherwise after the line.
                        if (!text.Trim().StartsWith(StringTable.Get(125149578)))
                        {
                            nameFirst = false;
                        }
                        text = text.Replace(StringTable.Get(125149578), playerText);
                    }
                    // Removes any placeholder left over, for example when arg3 is not positive.
                    text = text.Replace(StringTable.Get(125149578), string.Empty);
                    // With a player voice, the two parts are spoken in order; without one, the
                    // single voice is used.
                    if (playerVoice != string.Empty)
                    {
                        string[] parts = new string[2];
                        if (nameFirst)
                        {
                            parts[0] = playerVoice;
                            parts[1] = voice;
                        }
                        else
                        {
                            parts[0] = voice;
                            parts[1] = playerVoice;
                        }
                        view.SetSubtitle(text);
                        AppState.Commentator.SpeakParts(text, parts, true);
                    }
                    else
                    {
                        view.SetSubtitle(text);
                        AppState.Commentator.Speak(text, voice);
                    }
                    lastCommentTick = Environment.TickCount;
                }
            }
            if (kind == CueKind.実況2)
            {
                voice = Program.CommentaryLibrary.DescribeRangeWithText(code, arg1, ref text);
                view.SetSubtitle(text);
                AppState.Navigation.Speak(text, voice);
            }
            if (kind == CueKind.実況チーム)
            {
                if (skipped)
                {
                    continue;
                }
                voice = Program.TeamCommentary.GetTeamLine(code, arg1, arg2, ref text);
                if (text != string.Empty)
                {
                    view.SetSubtitle(text);
                    AppState.Commentator.Speak(text, voice);
                    lastCommentTick = Environment.TickCount;
                }
            }
            if (kind == CueKind.オープニング)
            {
                if (skipped)
                {
                    continue;
                }
                if (code == 1)
                {
                    voice = Program.CommentaryLibrary.DescribeRangeWithText(arg1, arg2, ref text);
                    view.SetSubtitle(text);
                    AppState.Navigation.Speak(text, voice);
                }
                if (code == 2)
                {
                    string[] parts = new string[3];
                    string part = string.Empty;
                    string joined = string.Empty;
                    parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(arg1, ref part);
                    joined += part;
                    parts[1] = Program.CommentaryLibrary.DescribeCategoryZeroText(200, ref part);
                    joined += part;
                    parts[2] = Program.CommentaryLibrary.DescribeCategoryFiveText(arg2, ref part);
                    joined += part;
                    AppState.Navigation.SpeakParts(joined, parts);
                }
                if (code == 3)
                {
                    string[] parts = new string[3];
                    string part = string.Empty;
                    string joined = string.Empty;
                    parts[0] = Program.CommentaryLibrary.DescribeCategoryZeroText(60, ref part);
                    joined += part;
                    parts[1] = Program.CommentaryLibrary.DescribeCategoryZeroText(arg1, ref part);
                    joined += part;
                    if (arg2 != 0)
                    {
                        parts[2] = Program.CommentaryLibrary.DescribeCategoryZeroText(70, ref part);
                    }
                    else
                    {
                        parts[2] = Program.CommentaryLibrary.DescribeCategoryZeroText(71, ref part);
                    }
                    joined += part;
                    AppState.Navigation.SpeakParts(joined, parts);
                }
                if (code == 11)
                {
                    voice = Program.CommentaryLibrary.DescribeCategoryFiveText(arg1, ref text);
                    view.SetSubtitle(text);
                    AppState.Navigation.Speak(text, voice);
                }
                if (code == 12)
                {
                    voice = Program.CommentaryLibrary.DescribeRangeWithText(arg1, arg2, ref text);
                    if (text != string.Empty)
                    {
                        view.SetSubtitle(text);
                        AppState.Navigation.Speak(text, voice);
                    }
                }
                if (code == 13)
                {
                    if (arg3 > 0)
                    {
                        voice = Program.CommentaryLibrary.DescribeCategoryFiveText(arg3, ref text);
                    }
                    if (text != string.Empty)
                    {
                        view.SetSubtitle(text);
                        AppState.Navigation.Speak(text, voice);
                    }
                }
                // Stamped even when the cue produced no text, which still pushes back idle
                // commentary.
                lastCommentTick = Environment.TickCount;
            }
            // Music stops first even for a skipped BGM cue, so a skipped cue still silences the
            // music; code 0 only stops it.
            if (kind == CueKind.BGM)
            {
                AppState.Session.Stop();
                // Skipped cues end here after the stop; the second Stop below runs for non-skipped
                // cues.
                if (skipped)
                {
                    continue;
                }
                AppState.Session.Stop();
                if (code == 1)
                {
                    AppState.Session.PlayLoop(StringTable.Get(125149574));
                }
                if (code == 2)
                {
                    AppState.Session.PlayLoop(StringTable.Get(125149589));
                }
                if (code == 3)
                {
                    AppState.Session.PlayOnce(StringTable.Get(125149627));
                }
                if (code == 4)
                {
                    AppState.Session.PlayOnce(StringTable.Get(125149622));
                }
                if (code == 5)
                {
                    AppState.Session.PlayOnce(StringTable.Get(125149636));
                }
                if (code == 6)
                {
                    AppState.Session.PlayOnce(StringTable.Get(125149653));
                }
            }
            // Each code plays one sound; only code 13 keeps its handle, which UpdateCrowd later
            // mutes.
            if (kind == CueKind.効果音)
            {
                if (skipped)
                {
                    continue;
                }
                if (code == 1)
                {
                    PlaySound(StringTable.Get(125149664));
                }
                if (code == 2)
                {
                    PlaySound(StringTable.Get(125149686));
                }
                if (code == 3)
                {
                    PlaySound(StringTable.Get(125149447));
                }
                if (code == 4)
                {
                    PlaySound(StringTable.Get(125149483));
                }
                if (code == 5)
                {
                    PlaySound(StringTable.Get(125149496));
                }
                if (code == 6)
                {
                    PlaySound(StringTable.Get(125149517));
                }
                if (code == 7)
                {
                    PlaySound(StringTable.Get(125149526));
                }
                if (code == 8)
                {
                    PlaySound(StringTable.Get(125149561));
                }
                if (code == 9)
                {
                    PlaySound(StringTable.Get(125149321));
                }
                if (code == 10)
                {
                    PlaySound(StringTable.Get(125149338));
                }
                if (code == 11)
                {
                    PlaySound(StringTable.Get(125149352));
                }
                if (code == 12)
                {
                    PlaySound(StringTable.Get(125149374));
                }
                if (code == 13)
                {
                    cheerHandle = PlaySound(StringTable.Get(125149390));
                }
            }
            // PlaySecondary receives every システム cue before the code dispatch below.
            if (kind == CueKind.システム)
            {
                // The code chain below is the control path for delayed steps: restarts (1, 6),
                // menus (2), releasing play (3), scores (4), set pieces (5, 12), shootout (7, 8,
                // 9), kickoff (10), ending (14), and info menus (24–26).
                PlaySecondary(kind, code, arg1, arg2, arg3);
                if (code == 0)
                {
                    ClearTexts(arg1);
                }
                if (code == 1)
                {
                    HandleRestart(arg1, arg2);
                }
                if (code == 2)
                {
                    ShowCommandMenu(arg1);
                }
                if (code == 3)
                {
                    isBusy = false;
                }
                // Outside the shootout the score comes from data.tokuten; during it, from the
                // shootout totals.
                if (code == 4)
                {
                    string scoreText = string.Empty;
                    if (phase == MatchPhase.Shootout)
                    {
                        scoreText = teams[0].SumValues().ToString() + StringTable.Get(125149405) + teams[1].SumValues().ToString();
                        voice = Program.CommentaryLibrary.DescribeCategoryThreeRange(teams[0].SumValues(), teams[1].SumValues(), ref scoreText);
                    }
                    else
                    {
                        scoreText = teams[0].data.tokuten.ToString() + StringTable.Get(125149405) + teams[1].data.tokuten.ToString();
                        voice = Program.CommentaryLibrary.DescribeCategoryThreeRange(teams[0].data.tokuten, teams[1].data.tokuten, ref scoreText);
                    }
                    view.SetScoreText(scoreText);
                    if (!skipped)
                    {
                        AppState.Navigation.Speak(scoreText, voice);
                    }
                }
                // Set piece after a foul: arg1 is the fouling side, arg2 the fouler, arg3 the
                // taker. The ball goes to the taker's spot and the fouler back to his starting
                // point; if the user's side fouled, the taker acts on his own (Decide) and the set
                // piece clears after 2000, otherwise the user gets free-kick menu 30.
                if (code == 5)
                {
                    FutsalPlayerAi fouler = FindPlayer(arg2);
                    FutsalPlayerAi taker = FindPlayer(arg3);
                    Program.Ball.SetPosition(taker.Data.x, taker.Data.y, taker.Data.z);
                    Program.Ball.Clamp(1);
                    fouler.SetPosition(fouler.Data.x0, fouler.Data.y0, fouler.Data.z0);
                    savedPhase = phase;
                    phase = MatchPhase.SetPiece;
                    // Both FindPlayer results are used without null checks, so both numbers must
                    // belong to players in the match.
                    if (arg1 == ownSide)
                    {
                        taker.Decide();
                        PlayLogged(CueKind.クリア, 0, 0, 0, 0, 2000);
                    }
                    else
                    {
                        PlayLogged(CueKind.システム, 2, 30, 0, 0, 2000);
                    }
                }
                if (code == 6)
                {
                    HandleRestart(5, arg2);
                }
                if (code == 7)
                {
                    StartShootoutIntro();
                }
                if (code == 9)
                {
                    AnnounceShootoutTurn();
                }
                if (code == 8)
                {
                    ResolveShootoutKick(arg1, arg2);
                }
                // Runs only while NotStarted: it moves phase to Opening, so a later code 10 does
                // nothing; it then queues a kickoff restart (type 0, detail 1) 2000 later.
                if (code == 10 && phase == MatchPhase.NotStarted)
                {
                    view.SetCaption(string.Empty);
                    StopCues();
                    AppState.Navigation.Cancel();
                    Play(CueKind.システム, 0, 0, 0, 100);
                    Play(CueKind.システム, 1, 0, 1, 2000);
                    view.SetMode(9);
                    awaitingRemote = true;
                    phase = MatchPhase.Opening;
                }
                if (code == 11)
                {
                    UpdateMusic(1);
                }
                // Arranges both teams for a set piece: arg1 is the side with the ball (offset mode
                // 0) and the other side defends (mode 1); menu 31 follows.
                if (code == 12)
                {
                    int defendingSide = 0;
                    if (arg1 == 0)
                    {
                        defendingSide = 1;
                    }
                    teams[arg1].SetSetPieceOffsets(0);
                    teams[defendingSide].SetSetPieceOffsets(1);
                    PlayLogged(CueKind.システム, 2, 31, 0, 0, 2000);
                }
                // Uses the player at position arg2 of team arg1.
                if (code == 13)
                {
                    CooldownPlayer(teams[arg1].FindByPosition(arg2));
                }
                // arg1 is the scoring mode passed on to EndMatch (0 goals, 1 shootout totals).
                if (code == 14)
                {
                    EndMatch(arg1, 0);
                }
                if (code == 15)
                {
                    AppState.Session.FadeOut();
                }
                if (code == 16)
                {
                    MessageBox.Show(AppState.Messages.GetText(arg1, arg2));
                }
                if (code == 17)
                {
                    shootoutBusy = false;
                }
                if (code == 20)
                {
                    CommentOnPlay();
                }
                if (code == 21)
                {
                    AppState.Navigation.Cancel();
                }
                // The ball goes to team arg1's keeper at the keeper's x and z, with a pass
                // pending.
                if (code == 22)
                {
                    FutsalPlayerAi keeper = teams[arg1].FindByPosition(0);
                    Program.Ball.Assign(keeper);
                    Program.Ball.PosX = keeper.Data.x;
                    Program.Ball.PosZ = keeper.Data.z;
                    teams[arg1].FindByPosition(0).PendingPass = true;
                }
                // The ball is left loose at four fifths of team arg1's keeper x, with Frames reset
                // to 0.
                if (code == 23)
                {
                    FutsalPlayerAi keeper = teams[arg1].FindByPosition(0);
                    Program.Ball.PosX = keeper.Data.x / 5f * 4f;
                    Program.Ball.Frames = 0;
                    Program.Ball.Assign(null);
                }
                // Codes 24–26 open the own player list, the opponent list and the formation list.
                // Each sets isBusy and isMenuOpen so UpdateFrame pauses until the menu is closed
                // in HandleKey.
                if (code == 24)
                {
                    isBusy = true;
                    view.ClearMessages();
                    AppState.Session.FadeOut();
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideText(301), Program.CommentaryLibrary.GetGuideVoice(301));
                    ShowPlayerList(0);
                    selectionMode = SelectionMode.PlayerInfo;
                    isMenuOpen = true;
                }
                if (code == 25)
                {
                    isBusy = true;
                    view.ClearMessages();
                    AppState.Session.FadeOut();
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideText(302), Program.CommentaryLibrary.GetGuideVoice(302));
                    ShowPlayerList(1);
                    selectionMode = SelectionMode.PlayerInfo;
                    isMenuOpen = true;
                }
                if (code == 26)
                {
                    isBusy = true;
                    view.ClearMessages();
                    AppState.Session.FadeOut();
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideText(401), Program.CommentaryLibrary.GetGuideVoice(401));
                    selectionMode = SelectionMode.Formation;
                    ShowPlayerList(3);
                    isMenuOpen = true;
                }
            }
        }
    }

    /// <summary>
    /// Who has the ball: 0 loose, 1 a player of the user's team (matched by team number), 2 any
    /// other holder.
    /// </summary>
    public int GetControllingSide()
    {
        if (Program.Ball.Target == null)
        {
            return 0;
        }
        if (Program.Ball.Target.Data.team == teams[ownSide].data.no)
        {
            return 1;
        }
        return 2;
    }

    /// <summary>
    /// Zone of the ball from the user's point of view: 5 inside ±5 of the centre, 3 beyond 15 on
    /// the user's own-goal side, 4 beyond 15 on the far side, 1 the user's half between, 2 the far
    /// half between.
    /// </summary>
    public int GetBallZone()
    {
        // Checked first, so positions from -5 to 5 never reach the half checks.
        if (Program.Ball.PosX < 5f && Program.Ball.PosX > -5f)
        {
            return 5;
        }
        // Example with the user's goal at negative x: ball at -18 gives 3, at 18 gives 4, at -8
        // gives 1, at 8 gives 2; with the goal at positive x each pair is mirrored.
        if (teams[ownSide].players[0].Data.MyGoalX < 0f)
        {
            if (Program.Ball.PosX < -15f)
            {
                return 3;
            }
            if (Program.Ball.PosX > 15f)
            {
                return 4;
            }
            if (Program.Ball.PosX < 0f)
            {
                return 1;
            }
            return 2;
        }
        if (Program.Ball.PosX < -15f)
        {
            return 4;
        }
        if (Program.Ball.PosX > 15f)
        {
            return 3;
        }
        if (Program.Ball.PosX < 0f)
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// One simulation step. After the online and phase gates it runs, in order: the AI's
    /// attack/defence choice, ready duels, team AI, ball movement, stoppages, clock and idle
    /// commentary. Any step that queues a stoppage or a menu returns at once, so at most one such
    /// event starts per frame.
    /// </summary>
    public void UpdateFrame()
    {
        int delay = 100;
        // Holds the simulation while a queued idle comment plays; commentaryHoldUntil is cleared
        // once the hold has passed.
        if (commentaryHoldUntil > 0 && commentaryHoldUntil > Environment.TickCount)
        {
            return;
        }
        commentaryHoldUntil = 0;
        teams[0].SetOpponent(teams[1]);
        teams[1].SetOpponent(teams[0]);
        teams[0].DecayChances();
        teams[1].DecayChances();
        // The guest only repaints and updates the crowd; positions and events come from the host.
        if (IsOnline)
        {
            if (!IsHost)
            {
                this.Refresh();
                UpdateCrowd();
                return;
            }
            // The host waits while its own command sits in the slot tracker and no partner command
            // is expected.
            if (!awaitingRemote && slotTracker.HasAnyValue())
            {
                return;
            }
        }
        if (phase == MatchPhase.Finished)
        {
            view.SetMode(9);
            return;
        }
        // Shootouts are driven entirely by cues and key presses, never by frames.
        if (phase == MatchPhase.Shootout || attackPlan == AttackPlan.Stopped)
        {
            view.SetMode(9);
            return;
        }
        if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
        {
            // isBusy (HoldPlay) and an open menu both stop play until the cue or the key that
            // clears them.
            if (isBusy)
            {
                return;
            }
            if (!IsReadOnly)
            {
                if (view.GetMenuCount() > 0)
                {
                    return;
                }
                if (isMenuOpen)
                {
                    return;
                }
            }
            // Controlling side 0 (loose ball) leaves attackPlan as it was.
            if (GetControllingSide() == 1)
            {
                attackPlan = AttackPlan.Attack;
            }
            if (GetControllingSide() == 2)
            {
                attackPlan = AttackPlan.Defend;
            }
            // A value above -1 means the AI offers a choice; BeginActionChoice shows the matching
            // menu and holds play.
            int passChoice = teams[ownSide].ChoosePassTarget();
            int activeNo = -1;
            int passNo = -1;
            if (teams[ownSide].activePlayer != null)
            {
                activeNo = teams[ownSide].activePlayer.Data.no;
            }
            if (teams[ownSide].passTarget != null)
            {
                passNo = teams[ownSide].passTarget.Data.no;
            }
            // Event 15 goes out only when the active player, pass target or ball holder changes,
            // to limit traffic.
            if (IsHostOnline())
            {
                if (lastActiveNo != activeNo || lastPassNo != passNo || lastTargetNo != Program.Ball.GetTargetNo())
                {
                    int[] args = new int[4];
                    args[0] = activeNo;
                    args[1] = passNo;
                    args[2] = Program.Ball.GetTargetNo();
                    args[3] = (int)attackPlan;
                    if (matchEventHandler != null)
                    {
                        matchEventHandler(0, 15, args);
                    }
                }
                lastActiveNo = activeNo;
                lastPassNo = passNo;
                lastTargetNo = Program.Ball.GetTargetNo();
            }
            // The host sends event 14 before acting; the guest mirrors the choice (1 becomes 2,
            // anything else 1) and swaps the two player numbers.
            if (passChoice > -1)
            {
                if (IsHostOnline())
                {
                    int[] args = new int[3];
                    args[0] = passChoice;
                    args[1] = activeNo;
                    args[2] = passNo;
                    if (matchEventHandler != null)
                    {
                        matchEventHandler(0, 14, args);
                    }
                }
                BeginActionChoice(passChoice, activeNo, passNo);
                return;
            }
            // Only the first team with a ready player is handled; the frame ends after its cues
            // and a release (code 3) 4000 later.
            for (int side = 0; side < 2; side++)
            {
                if (teams[side].AnyPlayerReady())
                {
                    StopCues();
                    if (Program.Ball.GetTargetPosition() == 0)
                    {
                        Play(CueKind.アニメ, 4, 100);
                        Play(CueKind.効果音, 3, 100);
                        Play(CueKind.実況, 6, 1, 1, 500);
                    }
                    else
                    {
                        Play(CueKind.アニメ, 6, 100);
                        Play(CueKind.実況, 4, 1, 3, Program.Ball.GetTargetNo(), 100);
                    }
                    lastCommentTick = Environment.TickCount;
                    ScheduleSystem(4000, 3);
                    return;
                }
            }
            // Each team's opponent is reset before its AI runs.
            for (int side = 0; side < 2; side++)
            {
                if (teams[side] != null)
                {
                    Team opponent = teams[0];
                    if (side == 0)
                    {
                        opponent = teams[1];
                    }
                    teams[side].opponent = opponent;
                    teams[side].UpdatePlayerStates();
                    teams[side].ExecuteRegularActions();
                }
            }
            UpdateMusic(0);
            // Sends event 70 every frame; ApplyRemoteCommand code 70 runs UpdateMusic(0) on the
            // guest. RaiseEvent does not check for a missing handler.
            RaiseEvent(0, 70);
            Program.Ball.Advance();
            // A ball leaving the field is checked before the sideline and shot cases.
            if (Program.Ball.CheckOutOfBounds())
            {
                Play(CueKind.BGM, 0, 100);
                StopCues();
                int readySide = 0;
                bool stopped = false;
                // A result of 10 is a goal (FindReadyTeam has already added it); any other result
                // is a ball out of play.
                if (FindReadyTeam(ref readySide) == 10)
                {
                    int concedingSide = 0;
                    if (readySide == 0)
                    {
                        concedingSide = 1;
                    }
                    // pendingCount of the team that conceded grows with each goal against it;
                    // PlayGoalSequence reads it.
                    teams[concedingSide].pendingCount++;
                    delay = PlayGoalSequence(1, delay, readySide, ref stopped);
                    Play(CueKind.実況, 2, 4, 1, delay);
                    delay += 4000;
                    Play(CueKind.効果音, 6, 0, 0, delay);
                    Play(CueKind.実況チーム, teams[concedingSide].data.no, 1, 6, delay);
                    delay += 4000;
                    // When PlayGoalSequence has queued its own restart (stopped), the usual one is
                    // skipped; otherwise a type 4 restart follows.
                    if (!stopped)
                    {
                        ScheduleSystem(delay, 1, 4);
                    }
                }
                else
                {
                    delay = PlayGoalSequence(0, delay, readySide, ref stopped);
                    if (!stopped)
                    {
                        ScheduleSystem(delay, 3);
                    }
                }
                Play(CueKind.システム, 3, delay);
                lastCommentTick = Environment.TickCount;
                return;
            }
            // Ball over the sideline: a type 2 restart at 2000, then a type 3 restart through
            // ScheduleSystem at the same delay.
            if (Program.Ball.IsOutsideZ())
            {
                Play(CueKind.BGM, 0, 100);
                Play(CueKind.システム, 1, 2, 1, 2000);
                ScheduleSystem(2000, 1, 3);
                return;
            }
            // Step 2 of a shot: commentary by distance, 3 under 3, 2 over 12, otherwise 1.
            if (Program.Ball.State == Mover.MoveState.Shooting && Program.Ball.Step == 2)
            {
                Play(CueKind.アニメ, 5, 100);
                int quality = 1;
                if (Program.Ball.GetDistance() < 3)
                {
                    quality = 3;
                }
                if (Program.Ball.GetDistance() > 12)
                {
                    quality = 2;
                }
                Play(CueKind.実況, 13, quality, 1, Program.Ball.GetPreviousNo(), 100);
                Play(CueKind.効果音, 12, 0);
                ScheduleSystem(2000, 3);
                return;
            }
            // Step 2 of a pass: the line depends on whether the passer was the keeper, in range,
            // passing backwards (further from his own goal than the ball's target) or over 12
            // away.
            if (Program.Ball.State == Mover.MoveState.Passing && Program.Ball.Step == 2)
            {
                Play(CueKind.アニメ, 2, 100);
                int passerPosition = -1;
                if (Program.Ball.PreviousTarget != null)
                {
                    passerPosition = Program.Ball.PreviousTarget.Data.position;
                }
                // When PreviousTarget is null, passerPosition stays -1 and the range and direction
                // checks below run; the direction check reads PreviousTarget and needs it set.
                if (passerPosition == 0)
                {
                    Play(CueKind.実況, 6, 2, 1, 100);
                }
                else if (Program.Ball.IsPreviousInRange())
                {
                    Play(CueKind.実況, 8, 1, 1, Program.Ball.GetPreviousNo(), 100);
                }
                else if (Math.Abs(Program.Ball.PreviousTarget.Data.x - Program.Ball.PreviousTarget.Data.MyGoalX) > Math.Abs(Program.Ball.GoalX - Program.Ball.PreviousTarget.Data.MyGoalX))
                {
                    Play(CueKind.実況, 8, 1, 3, Program.Ball.GetPreviousNo(), 100);
                }
                else if (Program.Ball.GetDistance() > 12)
                {
                    Play(CueKind.実況, 8, 1, 2, Program.Ball.GetPreviousNo(), 100);
                }
                else
                {
                    Play(CueKind.実況, 5, 12, 1, Program.Ball.GetPreviousNo(), 100);
                }
                Play(CueKind.効果音, 12, 0);
                lastCommentTick = Environment.TickCount;
                ScheduleSystem(2000, 3);
                return;
            }
            // At 0 the half ends: the first half becomes HalfTime, whose whistle and restart are
            // queued further down in this same frame, and the second half calls EndMatch with goal
            // scoring.
            if (RemainingTicks <= 0)
            {
                Play(CueKind.システム, 15, 100);
                if (!IsReadOnly)
                {
                    HoldPlay();
                }
                // Because this runs before the HalfTime block below, the whistle and second-half
                // restart are queued in the same frame.
                if (phase == MatchPhase.FirstHalf)
                {
                    phase = MatchPhase.HalfTime;
                }
                if (phase == MatchPhase.SecondHalf)
                {
                    EndMatch(0, 0);
                }
            }
            else if (lastCommentTick > 0 && Environment.TickCount > lastCommentTick + 5000)
            {
                // Idle commentary after 5000 quiet ticks: when IsTargetAway holds, a step count
                // above 10 gives one line and otherwise the user's nearest regular is named; when
                // it does not hold, システム code 20 runs CommentOnPlay.
                if (Program.Ball.IsTargetAway())
                {
                    if (Program.Ball.Step > 10)
                    {
                        Play(CueKind.実況, 12, 1, 1, 100);
                        lastCommentTick = Environment.TickCount;
                        commentaryHoldUntil = lastCommentTick + TimingConstants.MinDelayMs;
                    }
                    else
                    {
                        FutsalPlayerAi freePlayer = teams[ownSide].FindNearestRegular();
                        if (freePlayer != null)
                        {
                            Play(CueKind.実況, 12, 3, 1, freePlayer.Data.no, 100);
                            lastCommentTick = Environment.TickCount;
                            commentaryHoldUntil = lastCommentTick + TimingConstants.MinDelayMs;
                        }
                    }
                }
                else
                {
                    Play(CueKind.システム, 20, 100);
                }
                Play(CueKind.効果音, 13, 0);
            }
            // Ten units per frame, so with 600 units per minute a minute lasts 60 frames; the
            // clock stops at the last value below 10.
            if (RemainingTicks >= 10)
            {
                RemainingTicks -= 10;
                elapsedPlayTicks += 10;
            }
            if (countdown >= 0)
            {
                countdown--;
            }
            UpdateCrowd();
            // Event 12 carries the clock. Because the clock moves in steps of 10, it goes out
            // every third frame when the clock is a multiple of 10; the guest overwrites its clock
            // with the value.
            if (IsHostOnline() && RemainingTicks % 30 == 0)
            {
                SendEvent(0, 12, RemainingTicks);
            }
            if (phase == MatchPhase.HalfTime)
            {
                StopCues();
                Play(CueKind.効果音, 7, 0, 0, 100);
                PlaySound(StringTable.Get(125149517));
                Play(CueKind.実況, 2, 5, 1, 1000);
                Play(CueKind.システム, 4, 1, 1, 4000);
                // Restart type 0 with detail 2, the second-half kickoff, 6000 later.
                ScheduleSystem(6000, 1, 0, 2);
            }
        }
        else if (!IsReadOnly)
        {
            HoldPlay();
        }
        this.Refresh();
    }

    /// <summary>
    /// Picks one comment about the current play from random rolls, the ball zone and who is near
    /// the holder, and queues it through PlayLogged. If no branch fits, it falls back to a general
    /// topic and then to a score summary, which is queued only when a new minute was announced.
    /// Program.Ball.Target must be set: the holder is used without a null check.
    /// </summary>
    private void CommentOnPlay()
    {
        // Returns within 5000 ticks of the last comment, the same spacing UpdateFrame uses.
        if (lastCommentTick > 0 && Environment.TickCount < lastCommentTick + 5000)
        {
            return;
        }
        bool pending = true;
        // The nearest and farthest candidates are all computed up front even though each branch
        // uses only some.
        FutsalPlayerAi holder = Program.Ball.Target;
        int roll = Geometry.Random(10);
        int marking = holder.GetMarkingState();
        FutsalPlayerAi nearOpen = holder.FindOpenTeammate(3f);
        FutsalPlayerAi farOpen = holder.FindOpenTeammate(5f);
        FutsalPlayerAi nearDefender = teams[otherSide].FindOutfieldWithinRangeAlt(7f);
        FutsalPlayerAi nearAttacker = teams[ownSide].FindOutfieldWithinRange(7f);
        FutsalPlayerAi nearSupport = teams[ownSide].FindOutfieldWithinRangeAlt(7f);
        // A roll of 0–1 talks about the zone, 2–6 about who is near the holder, and 7 and above
        // about the zone again with different lines.
        if (roll < 2)
        {
            int zone = GetBallZone();
            if (zone > 0)
            {
                PlayLogged(CueKind.実況, 12, 2, zone, 100);
                pending = false;
            }
        }
        else if (roll < 7)
        {
            // With the ball on the user's side, the checks go from most specific to the fallback,
            // and exactly one line is queued.
            if (GetControllingSide() == 1)
            {
                if (marking > 0 && roll < 2)
                {
                    PlayLogged(CueKind.実況, 14, 1, marking, holder.Data.no, 100);
                }
                else if (nearAttacker == holder && nearDefender == null)
                {
                    PlayLogged(CueKind.実況, 15, 3, 1, 100);
                }
                else if (nearOpen != null)
                {
                    PlayLogged(CueKind.実況, 14, 2, 1, nearOpen.Data.no, 100);
                }
                else if (farOpen != null)
                {
                    PlayLogged(CueKind.実況, 14, 2, 2, farOpen.Data.no, 100);
                }
                else if (nearAttacker != null && nearAttacker != holder && nearDefender == null)
                {
                    PlayLogged(CueKind.実況, 15, 3, 5, nearAttacker.Data.no, 100);
                }
                else if (nearDefender == null)
                {
                    PlayLogged(CueKind.実況, 15, 1, 1, 100);
                }
                else if (nearAttacker != null && nearAttacker != holder)
                {
                    PlayLogged(CueKind.実況, 15, 3, 4, nearAttacker.Data.no, 100);
                }
                else
                {
                    int teamRoll = Geometry.Random(10);
                    if (marking > 0 && teamRoll < 4)
                    {
                        if (GetScore(ownSide) - GetScore(otherSide) > 1)
                        {
                            PlayLogged(CueKind.実況チーム, GetTeamNo(ownSide), 1, 4, 100);
                        }
                        else
                        {
                            PlayLogged(CueKind.実況チーム, GetTeamNo(ownSide), 1, 2, 100);
                        }
                    }
                    else
                    {
                        PlayLogged(CueKind.実況, 14, 5, 1, holder.Data.no, 100);
                    }
                }
                pending = false;
            }
            else
            {
                // Narrows the search to 2 around the user's outfield players when defending.
                nearDefender = teams[ownSide].FindOutfieldWithinRangeAlt(2f);
                if (marking > 0 && roll < 2)
                {
                    PlayLogged(CueKind.実況, 14, 3, marking, holder.Data.no, 100);
                    pending = false;
                }
                else if (marking > 0 && roll < 6)
                {
                    if (GetScore(otherSide) - GetScore(ownSide) > 1)
                    {
                        PlayLogged(CueKind.実況チーム, GetTeamNo(ownSide), 1, 5, 100);
                    }
                    else
                    {
                        PlayLogged(CueKind.実況チーム, GetTeamNo(ownSide), 1, 3, 100);
                    }
                    pending = false;
                }
                else if (nearOpen != null)
                {
                    PlayLogged(CueKind.実況, 14, 4, 1, nearOpen.Data.no, 100);
                    pending = false;
                }
            }
        }
        else
        {
            // Zones 1, 3 and 4 always produce a line; zone 2 only for the user's side; zone 5
            // produces none and falls through to the fallback.
            int zone = GetBallZone();
            if (zone == 1)
            {
                if (GetControllingSide() == 1)
                {
                    PlayLogged(CueKind.実況, 11, 1, 1, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 14, 3, 5, 100);
                }
                pending = false;
            }
            if (zone == 2 && GetControllingSide() == 1)
            {
                PlayLogged(CueKind.実況, 14, 1, 5, 100);
                pending = false;
            }
            if (zone == 3)
            {
                if (GetControllingSide() == 1)
                {
                    if (nearSupport == null)
                    {
                        PlayLogged(CueKind.実況, 9, 1, 1, 100);
                    }
                    else
                    {
                        PlayLogged(CueKind.実況, 14, 3, 5, 100);
                    }
                }
                else if (nearSupport == null)
                {
                    PlayLogged(CueKind.実況, 15, 2, 1, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 14, 3, 3, 100);
                }
                pending = false;
            }
            if (zone == 4)
            {
                if (GetControllingSide() == 1)
                {
                    if (nearDefender == null)
                    {
                        PlayLogged(CueKind.実況, 15, 1, 1, 100);
                    }
                    else
                    {
                        PlayLogged(CueKind.実況, 14, 1, 3, 100);
                    }
                }
                else if (nearDefender == null)
                {
                    PlayLogged(CueKind.実況, 9, 1, 2, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 14, 1, 5, 100);
                }
                pending = false;
            }
        }
        // General topic: early in the match (elapsedPlayTicks below 1800) always, later on rolls
        // below 7.
        if (pending)
        {
            roll = Geometry.Random(10);
            // A roll of 7 or more after that time leaves pending set, and the score summary below
            // may follow.
            if (elapsedPlayTicks < 1800 || roll < 7)
            {
                FutsalPlayerAi owner = Program.Ball.Target;
                if (owner != null)
                {
                    int topic = Geometry.Random(10);
                    if (topic < 2)
                    {
                        PlayLogged(CueKind.実況, 16, 1, 1, owner.Data.no, 100);
                    }
                    else if (topic < 4)
                    {
                        PlayLogged(CueKind.実況チーム, owner.Data.team, 1, 2, 100);
                    }
                    else if (topic < 6)
                    {
                        int lead = GetScore(ownSide) - GetScore(otherSide);
                        if (lead == 0)
                        {
                            PlayLogged(CueKind.実況, 17, 1, 1, 100);
                        }
                        else if (lead < 0)
                        {
                            PlayLogged(CueKind.実況, 17, 1, 2, 100);
                        }
                        else
                        {
                            PlayLogged(CueKind.実況, 17, 1, 3, 100);
                        }
                    }
                    else if (topic < 8)
                    {
                        int minutes = ElapsedTicks / 600;
                        PlayLogged(CueKind.実況, 150, minutes / 5, 1, 100);
                    }
                    else
                    {
                        // pick 0–4 names a user player at that position, 5–9 an opponent at pick -
                        // 5; the clamp keeps pick at most 9.
                        int pick = Geometry.Random(10);
                        if (pick > 9)
                        {
                            pick = 9;
                        }
                        if (pick < 5)
                        {
                            FutsalPlayerAi ownPlayer = teams[ownSide].FindByPosition(pick);
                            PlayLogged(CueKind.実況, 16, 2, 1, ownPlayer.Data.no, 100);
                        }
                        else
                        {
                            FutsalPlayerAi otherPlayer = teams[otherSide].FindByPosition(pick - 5);
                            PlayLogged(CueKind.実況, 16, 3, 1, otherPlayer.Data.no, 100);
                        }
                    }
                    pending = false;
                }
            }
        }
        // AnnounceMinute returns its argument unchanged when the minute has not changed, so the
        // score summary plays only alongside a new minute.
        if (pending && AnnounceMinute(100) != 100)
        {
            int lead = GetScore(ownSide) - GetScore(otherSide);
            int ownScore = GetScore(ownSide);
            if (lead == 0)
            {
                if (ownScore == 0)
                {
                    PlayLogged(CueKind.実況, 40, 1, 1, 100);
                }
                else if (ownScore == 1)
                {
                    PlayLogged(CueKind.実況, 40, 1, 2, 100);
                }
                else if (ownScore == 2)
                {
                    PlayLogged(CueKind.実況, 40, 1, 3, 100);
                }
                else if (ownScore == 3)
                {
                    PlayLogged(CueKind.実況, 40, 1, 4, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 40, 1, 5, 100);
                }
            }
            else if (lead > 0)
            {
                if (lead < 5)
                {
                    PlayLogged(CueKind.実況, 40, 2, lead, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 40, 2, 5, 100);
                }
            }
            else
            {
                lead = -lead;
                if (lead < 5)
                {
                    PlayLogged(CueKind.実況, 40, 3, lead, 100);
                }
                else
                {
                    PlayLogged(CueKind.実況, 40, 3, 5, 100);
                }
            }
        }
        // Stamped even when nothing was queued, so the next attempt waits another 5000 ticks.
        lastCommentTick = Environment.TickCount;
    }

    /// <summary>
    /// Ends regulation or a shootout: it compares scores (scoring 0 uses goals, 1 shootout totals),
    /// queues the final whistle and result lines starting at delay, and sets phase. A draw with
    /// IsSecondHalf set leads to a shootout instead of Finished.
    /// </summary>
    private void EndMatch(int scoring, int delay)
    {
        int result = 0;
        int time = delay;
        StopCues();
        // result 0 draw, 1 the user's side ahead, 2 the user's side behind.
        if (scoring == 0)
        {
            if (GetScore(ownSide) > GetScore(otherSide))
            {
                result = 1;
            }
            else if (GetScore(ownSide) < GetScore(otherSide))
            {
                result = 2;
            }
        }
        // Any other scoring value leaves result 0 and is treated as a draw.
        if (scoring == 1)
        {
            if (teams[ownSide].SumValues() > teams[otherSide].SumValues())
            {
                result = 1;
            }
            else if (teams[ownSide].SumValues() < teams[otherSide].SumValues())
            {
                result = 2;
            }
        }
        Play(CueKind.システム, 15, time);
        time += 1000;
        Play(CueKind.効果音, 7, 0, 0, time);
        time += 1000;
        Play(CueKind.実況, 2, 3, 1, time);
        time += 2000;
        phase = MatchPhase.Finished;
        // A draw in the second half turns into a shootout: StartShootoutIntro through システム code 7,
        // and phase Shootout so the finishing steps below are skipped.
        if (result == 0)
        {
            Play(CueKind.実況チーム, 100, 1, 1, time);
            time += 4000;
            // A draw when IsSecondHalf is false keeps phase Finished.
            if (IsSecondHalf)
            {
                Play(CueKind.システム, 7, 1, 1, time);
                phase = MatchPhase.Shootout;
            }
        }
        else if (result == 1)
        {
            Play(CueKind.実況チーム, GetTeamNo(ownSide), 3, 1, time);
            ownTeamWon = true;
        }
        else
        {
            Play(CueKind.実況チーム, GetTeamNo(otherSide), 3, 1, time);
        }
        if (phase == MatchPhase.Finished)
        {
            SendEvent(0, 40, 0);
            time += 6000;
            Play(CueKind.実況2, 5, 1, 0, time);
        }
    }

    /// <summary>
    /// Shorthand with arg1 and arg2 both 1.
    /// </summary>
    private void ScheduleSystem(int delay, int code)
    {
        ScheduleSystem(delay, code, 1);
    }

    private void ScheduleSystem(int delay, int code, int arg1)
    {
        ScheduleSystem(delay, code, arg1, 1);
    }

    /// <summary>
    /// Queues a システム cue at delay. Outside read-only mode, a クリア cue goes with it at the same
    /// delay, so the menu and subtitle clear at that moment, and lastCommentTick is stamped so idle
    /// commentary waits.
    /// </summary>
    private void ScheduleSystem(int delay, int code, int arg1, int arg2)
    {
        // The clear runs before the システム cue; Play order decides the order for cues due on the
        // same tick.
        if (!IsReadOnly)
        {
            lastCommentTick = Environment.TickCount;
            Play(CueKind.クリア, 0, delay);
        }
        Play(CueKind.システム, code, arg1, arg2, delay);
    }

    /// <summary>
    /// Pushes the current teams, ball and clock into the view before every redraw, so the view
    /// never draws from stale references after SwapSides.
    /// </summary>
    private void MatchScreen_Paint(object sender, PaintEventArgs e)
    {
        if (!IsInitialized)
        {
            return;
        }
        if (!this.Visible)
        {
            return;
        }
        // Assigns the array itself, so the view sees later swaps too.
        view.Teams = teams;
        view.Ball = Program.Ball;
        view.ElapsedSeconds = RemainingTicks;
        view.DrawFrame();
    }

    private void MatchScreen_Resize(object sender, EventArgs e)
    {
        if (!IsInitialized)
        {
            return;
        }
        view.Initialize(this);
    }

    /// <summary>
    /// Asks each side in turn (0 first) to resolve its pending action and returns the first
    /// non-zero result with that side in side; 0 means neither had one.
    /// </summary>
    public int FindReadyTeam(ref int side)
    {
        for (int i = 0; i < 2; i++)
        {
            // ResolveAction is called for side 1 only when side 0 returned 0.
            int result = teams[i].ResolveAction();
            if (result == 10)
            {
                teams[i].AddScore();
            }
            // The score is added here before the caller decides what to show, so callers must not
            // add it again.
            if (result > 0)
            {
                side = i;
                return result;
            }
        }
        return 0;
    }

    /// <summary>
    /// Picks the AI's command for a situation by building a candidate list and drawing one entry at
    /// random. Situation 1 gives attacking commands, 2 defensive ones, 10 free choices with or
    /// without the ball, 20 shootout directions (110–112), and 0, 3 and 30 fixed sets. Special
    /// moves join the list only on high luck. Any other situation leaves the list empty and
    /// indexing it fails.
    /// </summary>
    private int ChooseAiCommand(int situation)
    {
        List<int> candidates = new List<int>();
        int luck = Roll(10);
        // luck is a 0–9 roll; SkillBonus raises the chance of the special candidates that need
        // luck above 8.
        if (SkillBonus > 0)
        {
            luck += SkillBonus;
        }
        // Situations 0 and 30 yield the same two candidates.
        if (situation == 0)
        {
            candidates.Add(11);
            candidates.Add(12);
        }
        if (situation == 30)
        {
            candidates.Add(11);
            candidates.Add(12);
        }
        // Example: bonus 2 and luck 9 make the list 11, 52 and then 14 if the receiver can shoot;
        // with luck 8 it would be 11, 12, 14.
        if (situation == 1)
        {
            if (teams[ownSide].passTarget == null)
            {
                return 0;
            }
            FutsalPlayerAi receiver = teams[ownSide].passTarget;
            int bonus = receiver.GetHissatsuBonus();
            if (bonus == 1 && luck > 8)
            {
                candidates.Add(51);
            }
            else
            {
                candidates.Add(11);
            }
            if (bonus == 2 && luck > 8)
            {
                candidates.Add(52);
            }
            else
            {
                candidates.Add(12);
            }
            if (receiver.CanShoot())
            {
                if (bonus == 4 && luck > 8)
                {
                    candidates.Add(54);
                }
                else
                {
                    candidates.Add(14);
                }
            }
            if (receiver.Data.rahu > 15 && Roll(10) > 6)
            {
                candidates.Add(30);
            }
            if (receiver.IsStar() && luck > 8)
            {
                candidates.Add(40);
            }
            if (Roll(100) > 97)
            {
                candidates.Add(70);
            }
        }
        // Defensive candidates: always 15 and 16, plus 31, 41, 60 and 71 on their rolls, mirroring
        // menu 2.
        if (situation == 2)
        {
            if (teams[ownSide].passTarget == null)
            {
                return 0;
            }
            FutsalPlayerAi defender = teams[ownSide].passTarget;
            candidates.Add(15);
            candidates.Add(16);
            if (defender.Data.rahu > 15 && Roll(10) > 6)
            {
                candidates.Add(31);
            }
            if (defender.IsStar() && luck > 8)
            {
                candidates.Add(41);
            }
            if (defender.GetHissatsuBonus() > 2 && luck > 8)
            {
                candidates.Add(60);
            }
            if (Roll(100) > 97)
            {
                candidates.Add(71);
            }
        }
        if (situation == 3)
        {
            candidates.Add(11);
            candidates.Add(12);
            candidates.Add(14);
        }
        // Situation 10 returns 0 with no ball holder; otherwise it offers defensive moves when the
        // user's side lacks the ball and attacking ones when it has it.
        if (situation == 10)
        {
            if (Program.Ball.Target == null)
            {
                return 0;
            }
            if (GetControllingSide() != 1)
            {
                candidates.Add(21);
                candidates.Add(22);
                candidates.Add(25);
            }
            else
            {
                candidates.Add(150);
                candidates.Add(151);
                candidates.Add(12);
                FutsalPlayerAi shooter = teams[ownSide].passTarget;
                if (shooter == null)
                {
                    shooter = Program.Ball.Target;
                }
                int bonus = shooter.GetHissatsuBonus();
                if (shooter.CanShoot())
                {
                    if (bonus == 4 && luck > 8)
                    {
                        candidates.Add(54);
                    }
                    else
                    {
                        candidates.Add(14);
                    }
                }
                candidates.Add(23);
                candidates.Add(24);
            }
        }
        // The three shootout directions; HandleKey subtracts 109 to get 1–3.
        if (situation == 20)
        {
            candidates.Add(110);
            candidates.Add(111);
            candidates.Add(112);
        }
        // The index is clamped to the last entry in case the roll reaches the list size.
        int index = Roll(candidates.Count);
        if (index >= candidates.Count)
        {
            index = candidates.Count - 1;
        }
        return candidates[index];
    }

    /// <summary>
    /// Fills the view with one command menu and speaks it: 0 kickoff, 30 or 31 free kick, 1 attack,
    /// 2 defence, 3 a simple attack list, 20 shootout, 40 the pass-receiver list. Each menu also
    /// sets attackPlan, which tells HandleKey how to resolve the pick. Returns false only when menu
    /// 1 or 2 lacks an active player or a pass target.
    /// </summary>
    private bool ShowCommandMenu(int menu)
    {
        string text;
        string[] parts = null;
        string guideText = string.Empty;
        text = string.Empty;
        StopCues();
        view.ClearSelection();
        view.ClearMessages();
        view.ClearMenu();
        AppState.Session.Stop();
        // The loop flag is set, so this sound keeps playing while the menu is open; HandleKey
        // stops all sounds on confirm.
        PlaySound(StringTable.Get(125149419), true);
        // Menu 0 needs a ball holder; Program.Ball.Target is used without a null check.
        if (menu == 0)
        {
            string[] texts = new string[3];
            parts = new string[1];
            view.AddMessage(Program.Ball.Target.Data.name);
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(11));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(12));
            view.SetMode(0);
            parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(Program.Ball.Target.Data.no, ref texts[0]);
            text += texts[0];
            // Kickoff plan routes the next confirm into the kickoff branch of HandleKey.
            attackPlan = AttackPlan.Kickoff;
            // The host's kickoff confirm is then taken without waiting for the guest.
            awaitingRemote = true;
        }
        // Menu 30 offers pass and shot and menu 31 pass only; the holder's name appears only when
        // the ball has one.
        if (menu == 30 || menu == 31)
        {
            string[] texts = new string[3];
            parts = new string[1];
            if (Program.Ball.Target != null)
            {
                view.AddMessage(Program.Ball.Target.Data.name);
            }
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(12));
            if (menu == 30)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(14));
            }
            view.SetMode(0);
            if (Program.Ball.Target != null)
            {
                parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(Program.Ball.Target.Data.no, ref texts[0]);
                text += texts[0];
            }
        }
        // The attack menu shows active player and pass target with the active player's
        // coordinates, then the items. The numbers passed to DescribeCategoryZero are the same
        // command numbers that ChooseAiCommand draws and HandleKey resolves.
        if (menu == 1)
        {
            Play(CueKind.BGM, 3, 200);
            // BGM cue 3 is queued before the check, so it is queued even when the menu does not
            // open.
            if (teams[ownSide].activePlayer == null || teams[ownSide].passTarget == null)
            {
                return false;
            }
            FutsalPlayerAi active = teams[ownSide].activePlayer;
            parts = new string[5];
            string[] texts = new string[5];
            parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(active.Data.no, ref texts[0]);
            parts[1] = Program.CommentaryLibrary.DescribeRangeWithText(2, 1, ref texts[1]);
            parts[2] = Program.CommentaryLibrary.DescribeCategoryFiveText(teams[ownSide].passTarget.Data.no, ref texts[2]);
            text += texts[0];
            text += texts[1];
            text += texts[2];
            int xCount = 0;
            int xWord = 10;
            int zCount = 0;
            int zWord = 10;
            // Fills word and count pairs for x and z; see ToCoordinateWords.
            GetPlayerCoordinates(active, ref xWord, ref xCount, ref zWord, ref zCount);
            parts[3] = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref texts[3]);
            parts[4] = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref texts[4]);
            text += texts[3];
            text += texts[4];
            view.AddMessage(texts[0]);
            view.AddMessage(texts[1]);
            view.AddMessage(texts[2]);
            view.AddMessage(texts[3] + StringTable.Get(125149434) + texts[4]);
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(10));
            // One roll for all three special variants, so at most the variant matching the single
            // bonus value appears.
            int bonus = active.GetHissatsuBonus();
            int luck = Roll(10);
            if (bonus == 1 && luck > 8)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(51));
            }
            else
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(11));
            }
            if (bonus == 2 && luck > 8)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(52));
            }
            else
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(12));
            }
            if (active.CanShoot())
            {
                if (bonus == 4 && luck > 8)
                {
                    view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(54));
                }
                else
                {
                    view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(14));
                }
            }
            if (active.Data.rahu > 15 && Roll(10) > 6)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(30));
            }
            if (active.IsStar() && Roll(10) > 8)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(40));
            }
            if (Roll(100) > 97)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(70));
            }
            view.SetMode(0);
            attackPlan = AttackPlan.Attack;
        }
        // Defence menu: the names are the other way round (pass target first) and items 15 and 16
        // plus rolled specials.
        if (menu == 2)
        {
            Play(CueKind.BGM, 3, 200);
            if (teams[ownSide].activePlayer == null || teams[ownSide].passTarget == null)
            {
                return false;
            }
            FutsalPlayerAi active = teams[ownSide].activePlayer;
            string[] texts = new string[5];
            parts = new string[5];
            parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(teams[ownSide].passTarget.Data.no, ref texts[0]);
            parts[1] = Program.CommentaryLibrary.DescribeRangeWithText(2, 1, ref texts[1]);
            parts[2] = Program.CommentaryLibrary.DescribeCategoryFiveText(active.Data.no, ref texts[2]);
            text += texts[0];
            text += texts[1];
            text += texts[2];
            int xCount = 0;
            int xWord = 10;
            int zCount = 0;
            int zWord = 10;
            GetPlayerCoordinates(active, ref xWord, ref xCount, ref zWord, ref zCount);
            parts[3] = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref texts[3]);
            parts[4] = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref texts[4]);
            text += texts[3];
            text += texts[4];
            view.AddMessage(teams[ownSide].passTarget.Data.name);
            view.AddMessage(texts[1]);
            view.AddMessage(active.Data.name);
            view.AddMessage(texts[3] + StringTable.Get(125149434) + texts[4]);
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(10));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(15));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(16));
            if (active.Data.rahu > 15 && Roll(10) > 6)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(31));
            }
            if (active.IsStar() && Roll(10) > 8)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(41));
            }
            if (active.GetHissatsuBonus() > 2 && Roll(10) > 8)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(60));
            }
            if (Roll(100) > 97)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(71));
            }
            view.SetMode(0);
            attackPlan = AttackPlan.Defend;
        }
        // Needs an active player on the user's team: it is dereferenced without a check.
        if (menu == 3)
        {
            parts = new string[1];
            parts[0] = Program.CommentaryLibrary.DescribeCategoryFiveText(teams[ownSide].activePlayer.Data.no, ref guideText);
            text += guideText;
            view.AddMessage(teams[ownSide].activePlayer.Data.name);
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(10));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(11));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(12));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(14));
            view.SetMode(0);
            attackPlan = AttackPlan.Attack;
        }
        // The same three direction items for both roles; the spoken prompt names the kicker when
        // the user's side kicks and the user's keeper otherwise.
        if (menu == 20)
        {
            string roleText = string.Empty;
            parts = new string[3];
            parts[0] = Program.CommentaryLibrary.DescribeDefault(102, ref guideText);
            text += guideText;
            // The roleText prompt is also set as the subtitle.
            if (shootoutTurn == ownSide)
            {
                parts[1] = Program.CommentaryLibrary.DescribeCategoryFiveText(teams[shootoutTurn].GetNextPlayer().Data.no, ref guideText);
                parts[2] = Program.CommentaryLibrary.DescribeDefault(100, ref roleText);
                view.AddMessage(teams[shootoutTurn].GetNextPlayer().Data.name);
            }
            else
            {
                parts[1] = Program.CommentaryLibrary.DescribeCategoryFiveText(teams[ownSide].FindByPosition(0).Data.no, ref guideText);
                parts[2] = Program.CommentaryLibrary.DescribeDefault(101, ref roleText);
                view.AddMessage(teams[ownSide].FindByPosition(0).Data.name);
            }
            text += guideText;
            text += roleText;
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(110));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(111));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryZero(112));
            view.SetMode(0);
            view.SetSubtitle(roleText);
            attackPlan = AttackPlan.Kickoff;
        }
        // Lists possible receivers (player list mode 2) for the pass stored in PendingAction.
        if (menu == 40)
        {
            parts = new string[1];
            parts[0] = Program.CommentaryLibrary.DescribeDefault(300, ref guideText);
            text += guideText;
            ShowPlayerList(2);
        }
        // The guide part 1 is appended as the last spoken part after the menu's own parts.
        if (parts != null)
        {
            string[] allParts = new string[parts.Length + 1];
            for (int i = 0; i < parts.Length; i++)
            {
                allParts[i] = parts[i];
            }
            allParts[parts.Length] = Program.CommentaryLibrary.DescribeDefault(1, ref guideText);
            AppState.Navigation.SpeakParts(text + guideText, allParts);
        }
        else
        {
            Program.CommentaryLibrary.DescribeDefault(1, ref guideText);
            AppState.Navigation.Speak(guideText, Program.CommentaryLibrary.DescribeDefault(1, ref guideText));
        }
        // A read-only screen does not mark the menu open, so UpdateFrame is not held by it.
        if (IsReadOnly)
        {
            return true;
        }
        isMenuOpen = true;
        view.DrawFrame();
        return true;
    }

    /// <summary>
    /// Local keys go through HandleKey with no remote command or reply.
    /// </summary>
    public override void OnKeyPressed(Keys key)
    {
        HandleKey(key, false, -1, -1);
    }

    /// <summary>
    /// Handles one key, local or replayed from the online partner. The checks run in order: a
    /// restored match waiting for its first key, menu navigation, play keys (pause, menus, typed
    /// order sequences), leave and quit dialogs, info keys, direction keys turned into commands,
    /// and finally the confirm path that pairs the user's command with a reply and queues the cues
    /// for the result. Each handled case returns, so at most one of them acts per key.
    /// </summary>
    private void HandleKey(Keys key, bool isRemote, int remoteCommand, int remoteReply)
    {
        AppState.Logger.Write(StringTable.Get(125149426) + key.ToString() + StringTable.Get(125149405) + isRemote.ToString() + StringTable.Get(125149405) + remoteCommand.ToString() + StringTable.Get(125149405) + remoteReply.ToString());
        int command;
        int activeNo;
        int reply;
        int selected = -1;
        int passNo;
        bool useOpponent;
        bool mismatch;
        FutsalPlayerAi linkedPlayer;
        int activePosition;
        // Computed again from ownSide here instead of read from otherSide; both give the same
        // index.
        int opponentSide = 0;
        if (ownSide == 0)
        {
            opponentSide = 1;
        }
        int opponentTeamNo = teams[opponentSide].data.no;
        int ownTeamNo = teams[ownSide].data.no;
        int delay = 500;
        useOpponent = false;
        bool fromDirection = false;
        linkedPlayer = null;
        AppState.Navigation.Cancel();
        // After ApplyNetworkState the first key only rewinds and releases play; the key itself is
        // not used.
        if (isRestored)
        {
            Rewind();
            Play(CueKind.システム, 3, 1000);
            view.SetCaption(string.Empty);
            isRestored = false;
            return;
        }
        // Remote commands are ignored until the match has started.
        if (phase == MatchPhase.NotStarted)
        {
            if (isRemote)
            {
                return;
            }
        }
        // Menu navigation applies to local keys only; remote commands never move the local cursor.
        if (!isRemote)
        {
            if (isMenuOpen)
            {
                // Position editing: arrow keys move the chosen player's target cell (xm/zm) and
                // read the new coordinates aloud. The player comes from the number stored in
                // keySequence.AltFirstValue during formation selection.
                if (selectionMode == SelectionMode.MovePosition)
                {
                    FutsalPlayerAi mover = FindPlayer(keySequence.AltFirstValue);
                    if (mover == null)
                    {
                        return;
                    }
                    bool moved = false;
                    if (Geometry.IsDownKey(key))
                    {
                        mover.Data.zm = view.MoveCursorY(1);
                        moved = true;
                    }
                    if (Geometry.IsUpKey(key))
                    {
                        mover.Data.zm = view.MoveCursorY(-1);
                        moved = true;
                    }
                    if (Geometry.IsLeftKey(key))
                    {
                        mover.Data.xm = view.MoveCursorX(-1);
                        moved = true;
                    }
                    if (Geometry.IsRightKey(key))
                    {
                        mover.Data.xm = view.MoveCursorX(1);
                        moved = true;
                    }
                    // Written back every key, even when no arrow moved the cursor.
                    teams[ownSide].SetMoveByPosition(mover.Data.position, (int)mover.Data.xm, (int)mover.Data.zm);
                    if (moved)
                    {
                        view.ShowCursor((int)mover.Data.xm, (int)mover.Data.zm);
                        view.DrawFrame();
                        int xCount = 0;
                        int xWord = 10;
                        int zCount = 0;
                        int zWord = 10;
                        string xText = string.Empty;
                        string zText = string.Empty;
                        string[] parts = new string[2];
                        GetPlayerMoveCoordinates(mover, ref xWord, ref xCount, ref zWord, ref zCount);
                        parts[0] = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref xText);
                        parts[1] = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref zText);
                        view.SetSubtitle(xText + StringTable.Get(125149434) + zText);
                        AppState.Navigation.SpeakParts(xText + StringTable.Get(125149434) + zText, parts);
                        return;
                    }
                }
                // Left and right move the menu selection; the selected item is read aloud and the
                // throttle drops to 100 so stepping stays quick.
                if (Geometry.IsLeftKey(key))
                {
                    view.MoveSelection(1);
                    selected = view.GetSelectedIndex();
                }
                if (Geometry.IsRightKey(key))
                {
                    view.MoveSelection(0);
                    selected = view.GetSelectedIndex();
                }
                if (selected > -1)
                {
                    PlaySound(StringTable.Get(125149199));
                    ThrottleInterval = 100;
                    AppState.Navigation.Speak(view.GetSelectedText(), view.GetSelectedVoice());
                    return;
                }
                // Any info or position key closes whatever menu is open and releases play.
                if (Geometry.IsFirstInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149213)) || Geometry.IsSecondInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149205)) || Geometry.IsPositionKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149229)))
                {
                    view.ClearMessages();
                    view.ClearMenu();
                    view.ClearSelection();
                    isMenuOpen = false;
                    isBusy = false;
                    return;
                }
            }
            else
            {
                // With no menu open, any stale selection mode is reset so confirm does not act on
                // it.
                selectionMode = SelectionMode.None;
            }
        }
        // Play keys apply only during a half with no menu open.
        if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
        {
            if (!isMenuOpen)
            {
                // Pausing sets isPaused, which OnTick checks, and fades the music; unpausing
                // restarts it.
                if (Geometry.IsPauseKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149221)))
                {
                    if (isPaused)
                    {
                        UpdateMusic(0);
                        isPaused = false;
                    }
                    else
                    {
                        UpdateMusic(1);
                        isPaused = true;
                    }
                    PlaySound(StringTable.Get(125149338));
                    return;
                }
                // Opens the formation menu through システム code 26.
                if (Geometry.IsMenuKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149245)))
                {
                    Play(CueKind.システム, 26, 0, 0, 100);
                    PlaySound(StringTable.Get(125149338));
                    return;
                }
                // Starts a typed order sequence; the keys that follow go to keySequence until it
                // completes or fails.
                if (Geometry.IsCommandKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149237)))
                {
                    AppState.Logger.Write(StringTable.Get(125149261) + key.ToString());
                    PlaySound(StringTable.Get(125149338));
                    keySequence.Activate();
                    DisableThrottle();
                    return;
                }
                // Sequence results: クリア resets all the user's players to mode 0, 範囲外 rejects the
                // key and restarts the sequence, OK waits for more, 完了 applies the finished order.
                if (keySequence.IsActive())
                {
                    DisableThrottle();
                    KeySequence.InputResult result = keySequence.ProcessKey(key);
                    AppState.Logger.Write(StringTable.Get(125149276) + result.ToString() + StringTable.Get(125149434) + key.ToString());
                    if (result == KeySequence.InputResult.クリア)
                    {
                        teams[ownSide].SetAllMode(0);
                        string clearText = string.Empty;
                        string clearVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 7, ref clearText);
                        view.SetSubtitle(clearText);
                        AppState.Navigation.Enqueue(clearVoice);
                        // The guest sends event 60 for the reset.
                        if (IsGuestOnline())
                        {
                            SendEvent(0, 60, 0);
                        }
                        return;
                    }
                    if (result == KeySequence.InputResult.範囲外)
                    {
                        PlaySound(StringTable.Get(125149352));
                        keySequence.Reset();
                        return;
                    }
                    if (result == KeySequence.InputResult.OK)
                    {
                        return;
                    }
                    // A finished sequence gives order, row and column. Orders 6–9 act on the
                    // player at position row; orders 1–4 move the player at position order to the
                    // grid cell given by row and column.
                    if (result == KeySequence.InputResult.完了)
                    {
                        int order = 0;
                        int row = 0;
                        int column = 0;
                        string orderText = string.Empty;
                        string secondText = string.Empty;
                        int xCount = 0;
                        int xWord = 10;
                        int zCount = 0;
                        int zWord = 10;
                        keySequence.ReadAndReset(ref order, ref row, ref column);
                        // Used by orders 6–9; orders 1–4 look the player up by order instead.
                        FutsalPlayerAi chosen = teams[ownSide].FindByPosition(row);
                        AppState.Logger.Write(order.ToString() + StringTable.Get(125149434) + row.ToString() + StringTable.Get(125149434) + column.ToString());
                        // The guest sends the raw order, row and column as event 60, and the host
                        // applies them to its otherSide team.
                        if (IsGuestOnline())
                        {
                            int[] args = new int[3];
                            args[0] = order;
                            args[1] = row;
                            args[2] = column;
                            if (matchEventHandler != null)
                            {
                                matchEventHandler(0, 60, args);
                            }
                        }
                        string nameVoice;
                        string orderVoice;
                        // Order 5 means the current ball holder's position and is refused when the
                        // user's side does not have the ball.
                        if (order == 5)
                        {
                            if (GetControllingSide() != 1)
                            {
                                nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(chosen.Data.no);
                                orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 9, ref orderText);
                                view.SetSubtitle(chosen.Data.name + StringTable.Get(125149434) + orderText);
                                AppState.Navigation.Enqueue(nameVoice);
                                AppState.Navigation.Enqueue(orderVoice);
                                PlaySound(StringTable.Get(125149352));
                                return;
                            }
                            // Falls through to the position checks below with order set to the
                            // holder's position.
                            order = Program.Ball.GetTargetPosition();
                        }
                        // Order 6 sets the chosen player to mode 11 and links him to the opponent
                        // at position column.
                        if (order == 6)
                        {
                            FutsalPlayerAi marked = teams[otherSide].FindByPosition(column);
                            if (chosen != null && marked != null)
                            {
                                teams[ownSide].SetModeByNo(11, chosen.Data.no);
                                teams[ownSide].SetLinkedPlayer(chosen.Data.no, marked);
                                nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(chosen.Data.no);
                                string markedVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(marked.Data.no);
                                orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 6, ref orderText);
                                view.SetSubtitle(chosen.Data.name + StringTable.Get(125149434) + orderText + StringTable.Get(125149434) + marked.Data.name);
                                AppState.Navigation.Enqueue(nameVoice);
                                AppState.Navigation.Enqueue(orderVoice);
                                AppState.Navigation.Enqueue(markedVoice);
                            }
                            PlaySound(StringTable.Get(125149338));
                            return;
                        }
                        // Order 7 applies mode 5 only when the user's side does not have the ball;
                        // with the ball it plays the refusal sound and the other line.
                        if (order == 7)
                        {
                            if (chosen != null)
                            {
                                nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(chosen.Data.no);
                                orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 3, ref orderText);
                                if (GetControllingSide() == 1)
                                {
                                    orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 2, ref orderText);
                                    PlaySound(StringTable.Get(125149352));
                                }
                                else
                                {
                                    PlaySound(StringTable.Get(125149338));
                                }
                                view.SetSubtitle(chosen.Data.name + StringTable.Get(125149434) + orderText);
                                AppState.Navigation.Enqueue(nameVoice);
                                AppState.Navigation.Enqueue(orderVoice);
                                if (GetControllingSide() == 1)
                                {
                                    return;
                                }
                                teams[ownSide].SetModeByNo(5, chosen.Data.no);
                            }
                            return;
                        }
                        if (order == 8)
                        {
                            if (chosen != null)
                            {
                                teams[ownSide].SetModeByNo(12, chosen.Data.no);
                                nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(chosen.Data.no);
                                orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 4, ref orderText);
                                view.SetSubtitle(chosen.Data.name + StringTable.Get(125149434) + orderText);
                                AppState.Navigation.Enqueue(nameVoice);
                                AppState.Navigation.Enqueue(orderVoice);
                                PlaySound(StringTable.Get(125149338));
                            }
                            return;
                        }
                        if (order == 9)
                        {
                            if (chosen != null)
                            {
                                teams[ownSide].SetModeByNo(0, chosen.Data.no);
                                nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(chosen.Data.no);
                                orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(20, 5, ref orderText);
                                view.SetSubtitle(chosen.Data.name + StringTable.Get(125149434) + orderText);
                                AppState.Navigation.Enqueue(nameVoice);
                                AppState.Navigation.Enqueue(orderVoice);
                                PlaySound(StringTable.Get(125149338));
                            }
                            return;
                        }
                        // Orders outside 1–4 are ignored after this point.
                        if (order < 1 || order > 4)
                        {
                            return;
                        }
                        // Maps keypad cells to field coordinates. Example: row 5 and column 3 give
                        // 5 * 4 - 20 + 2 = 2 and 3 * 2 - 10 + 1 = -3; row 0 gives -18 and row 9
                        // gives 18.
                        row = row * 4 - 20 + 2;
                        column = column * 2 - 10 + 1;
                        ToCoordinateWords(row, column, ref xWord, ref xCount, ref zWord, ref zCount);
                        FutsalPlayerAi movedPlayer = teams[ownSide].SetMoveByPosition(order, row, column);
                        if (movedPlayer == null)
                        {
                            return;
                        }
                        teams[ownSide].SetModeByNo(10, movedPlayer.Data.no);
                        nameVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(movedPlayer.Data.no);
                        orderVoice = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref orderText);
                        string secondVoice = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref secondText);
                        view.SetSubtitle(movedPlayer.Data.name + StringTable.Get(125149434) + orderText + StringTable.Get(125149434) + secondText);
                        AppState.Navigation.Enqueue(nameVoice);
                        AppState.Navigation.Enqueue(orderVoice);
                        AppState.Navigation.Enqueue(secondVoice);
                        return;
                    }
                }
                // Offline only: info keys open the own or other player list and the position key
                // reads out the ball holder and ball position.
                if (!IsOnline)
                {
                    if (Geometry.IsFirstInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149213)))
                    {
                        Play(CueKind.システム, 24, 0, 0, 100);
                        return;
                    }
                    if (Geometry.IsSecondInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149205)))
                    {
                        Play(CueKind.システム, 25, 0, 0, 100);
                        return;
                    }
                    if (Geometry.IsPositionKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149229)))
                    {
                        FutsalPlayerAi holder = Program.Ball.Target;
                        int xCount = 0;
                        int xWord = 10;
                        int zCount = 0;
                        int zWord = 10;
                        string xText = string.Empty;
                        string zText = string.Empty;
                        GetBallCoordinates(ref xWord, ref xCount, ref zWord, ref zCount);
                        string xVoice = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref xText);
                        string zVoice = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref zText);
                        if (holder == null)
                        {
                            view.SetSubtitle(xText + StringTable.Get(125149434) + zText);
                        }
                        else
                        {
                            string holderVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(holder.Data.no);
                            AppState.Navigation.Enqueue(holderVoice);
                            view.SetSubtitle(holder.Data.name + StringTable.Get(125149434) + xText + StringTable.Get(125149434) + zText);
                        }
                        AppState.Navigation.Enqueue(xVoice);
                        AppState.Navigation.Enqueue(zVoice);
                        Play(CueKind.システム, 11, 100);
                        return;
                    }
                }
            }
        }
        // Leave and quit dialogs exist only in keyboard input mode.
        if (AppState.CurrentInputMode == InputMode.Keyboard)
        {
            if (Geometry.IsEscapeKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149283)))
            {
                if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
                {
                    // Leaving mid-play needs offline play, no menu and a ball that is not moving
                    // in a pass or shot. isBusy holds the simulation while the dialogs are open;
                    // answering no releases it.
                    if (!IsOnline && !isMenuOpen && Program.Ball.State != Mover.MoveState.Passing && Program.Ball.State != Mover.MoveState.Shooting)
                    {
                        isBusy = true;
                        // commandHandler(2) on the first yes; a second yes calls commandHandler(3)
                        // and skips the release.
                        if (MessageBox.Show(AppState.Messages.GetText(12, 1), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            commandHandler(2);
                            if (MessageBox.Show(AppState.Messages.GetText(12, 2), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                                commandHandler(3);
                                return;
                            }
                        }
                        isBusy = false;
                        return;
                    }
                }
                if (Geometry.IsQuitKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149307)))
                {
                    isBusy = true;
                    if (MessageBox.Show(AppState.Messages.GetText(12, 2), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        commandHandler(3);
                        return;
                    }
                    isBusy = false;
                    return;
                }
            }
        }
        // Same info keys as in play, but here in any phase and even with a menu open.
        if (!IsOnline)
        {
            if (Geometry.IsFirstInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149213)))
            {
                Play(CueKind.システム, 24, 0, 0, 100);
                return;
            }
            if (Geometry.IsSecondInfoKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149205)))
            {
                Play(CueKind.システム, 25, 0, 0, 100);
                return;
            }
            if (Geometry.IsPositionKey(key) || Geometry.MatchesKey(key, StringTable.Get(125149229)))
            {
                FutsalPlayerAi holder = Program.Ball.Target;
                int xCount = 0;
                int xWord = 10;
                int zCount = 0;
                int zWord = 10;
                string xText = string.Empty;
                string zText = string.Empty;
                GetBallCoordinates(ref xWord, ref xCount, ref zWord, ref zCount);
                string xVoice = Program.CommentaryLibrary.DescribeRangeWithText(xWord, xCount, ref xText);
                string zVoice = Program.CommentaryLibrary.DescribeRangeWithText(zWord, zCount, ref zText);
                if (holder == null)
                {
                    view.SetSubtitle(xText + StringTable.Get(125149434) + zText);
                }
                else
                {
                    string holderVoice = Program.CommentaryLibrary.DescribeCategoryFiveSimple(holder.Data.no);
                    AppState.Navigation.Enqueue(holderVoice);
                    view.SetSubtitle(holder.Data.name + StringTable.Get(125149434) + xText + StringTable.Get(125149434) + zText);
                }
                AppState.Navigation.Enqueue(xVoice);
                AppState.Navigation.Enqueue(zVoice);
                Play(CueKind.システム, 11, 100);
                return;
            }
        }
        // Direction keys become commands only during a half with no menu open; command stays 0
        // otherwise.
        command = 0;
        if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
        {
            if (!isMenuOpen)
            {
                // Attack: up 27, down 28, right 12, left 14. Otherwise right 25, up 23, down 22,
                // left 26.
                if (attackPlan == AttackPlan.Attack)
                {
                    if (Geometry.IsUpKey(key))
                    {
                        command = 27;
                    }
                    if (Geometry.IsDownKey(key))
                    {
                        command = 28;
                    }
                    if (Geometry.IsRightKey(key))
                    {
                        command = 12;
                    }
                    if (Geometry.IsLeftKey(key))
                    {
                        command = 14;
                    }
                }
                else
                {
                    if (Geometry.IsRightKey(key))
                    {
                        command = 25;
                    }
                    if (Geometry.IsUpKey(key))
                    {
                        command = 23;
                    }
                    if (Geometry.IsDownKey(key))
                    {
                        command = 22;
                    }
                    if (Geometry.IsLeftKey(key))
                    {
                        command = 26;
                    }
                }
                if (command > 0)
                {
                    // The key is rewritten to Space so the confirm handling below takes it as a
                    // command pick.
                    key = Keys.Space;
                    PlaySound(StringTable.Get(125149299));
                    fromDirection = true;
                    // The guest sends every direction command except 12 straight to the host as
                    // event 18 and stops; the host resolves it.
                    if (IsOnline && !IsHost && command != 12)
                    {
                        SendEvent(0, 18, command);
                        return;
                    }
                }
            }
        }
        // Confirm path: selection modes from the formation menus are handled first, then the match
        // command.
        if (Geometry.IsConfirmKey(key))
        {
            if (selectionMode == SelectionMode.PlayerInfo)
            {
                isMenuOpen = false;
                isBusy = false;
                view.ClearMessages();
                view.ClearMenu();
                view.ClearSelection();
                return;
            }
            // Formation list: choice 0 or 1 closes the menu (1 also resets all players to mode 0);
            // a valid outfield player of the user's team opens the five-order list.
            if (selectionMode == SelectionMode.Formation)
            {
                int choice = view.GetSelectedIndex();
                selected = view.GetSelectedValue();
                view.ClearMessages();
                view.ClearMenu();
                int ignoredOrder = 0;
                int ignoredRow = 0;
                int ignoredColumn = 0;
                keySequence.ReadAndReset(ref ignoredOrder, ref ignoredRow, ref ignoredColumn);
                FutsalPlayerAi picked = FindPlayer(selected);
                // Choices 0 and 1 are the two header items ShowPlayerList adds in mode 3.
                if (choice == 0 || choice == 1)
                {
                    view.ClearSelection();
                    selectionMode = SelectionMode.None;
                    isMenuOpen = false;
                    isBusy = false;
                    PlaySound(StringTable.Get(125149338));
                    if (choice == 1)
                    {
                        teams[ownSide].SetAllMode(0);
                    }
                    view.HideCursor();
                    return;
                }
                if (picked == null || choice == 2)
                {
                    PlaySound(StringTable.Get(125149352));
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideVoice(410), Program.CommentaryLibrary.GetGuideVoice(410));
                    return;
                }
                // Keepers (position 0) and opponents cannot take orders.
                if (picked.Data.team != teams[ownSide].data.no || picked.Data.position == 0)
                {
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideVoice(410), Program.CommentaryLibrary.GetGuideVoice(410));
                    PlaySound(StringTable.Get(125149352));
                    return;
                }
                view.ClearSelection();
                keySequence.AltFirstValue = selected;
                ShowCommandChoices(1);
                selectionMode = SelectionMode.PlayerOrder;
                AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideVoice(402), Program.CommentaryLibrary.GetGuideVoice(402));
                return;
            }
            // Applies the chosen order to the player stored in AltFirstValue: 2 starts position
            // editing, 3 opens the opponent list to pick whom to mark, 1, 4 and 5 set modes 0, 5
            // and 12.
            if (selectionMode == SelectionMode.PlayerOrder)
            {
                selected = view.GetSelectedValue();
                view.ClearMessages();
                view.ClearMenu();
                view.ClearSelection();
                view.HideCursor();
                FutsalPlayerAi target = FindPlayer(keySequence.AltFirstValue);
                keySequence.Offset = selected;
                // Uses target without a null check; AltFirstValue was set from a valid player in
                // the formation step.
                if (selected == 2)
                {
                    selectionMode = SelectionMode.MovePosition;
                    view.ShowCursor((int)target.Data.xm, (int)target.Data.zm);
                    teams[ownSide].SetMoveByPosition(target.Data.position, (int)target.Data.xm, (int)target.Data.zm);
                    teams[ownSide].SetModeByNo(10, target.Data.no);
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideText(404), Program.CommentaryLibrary.GetGuideVoice(404));
                    return;
                }
                if (selected == 3)
                {
                    ShowPlayerList(4);
                    selectionMode = SelectionMode.MarkTarget;
                    teams[ownSide].SetModeByNo(11, target.Data.no);
                    AppState.Navigation.Speak(Program.CommentaryLibrary.GetGuideText(403), Program.CommentaryLibrary.GetGuideVoice(403));
                    return;
                }
                Play(CueKind.システム, 26, 0, 0, 100);
                if (selected == 1)
                {
                    teams[ownSide].SetModeByNo(0, target.Data.no);
                }
                if (selected == 4)
                {
                    teams[ownSide].SetModeByNo(5, target.Data.no);
                }
                if (selected == 5)
                {
                    teams[ownSide].SetModeByNo(12, target.Data.no);
                }
                PlaySound(StringTable.Get(125149338));
                return;
            }
            if (selectionMode == SelectionMode.MovePosition)
            {
                view.HideCursor();
                Play(CueKind.システム, 26, 0, 0, 100);
                PlaySound(StringTable.Get(125149338));
                return;
            }
            if (selectionMode == SelectionMode.MarkTarget)
            {
                selected = view.GetSelectedValue();
                FutsalPlayerAi mark = FindPlayer(selected);
                teams[ownSide].SetLinkedPlayer(keySequence.AltFirstValue, mark);
                view.HideCursor();
                Play(CueKind.システム, 26, 0, 0, 100);
                PlaySound(StringTable.Get(125149338));
                return;
            }
            // During a half, a local confirm with nothing selected and no pending pass does
            // nothing.
            if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
            {
                // command is still 0 unless a direction key set it.
                if (!isRemote && command == 0 && view.GetSelectedValue() < 0 && PendingAction < 0)
                {
                    return;
                }
                if (GetPosition() > 0)
                {
                    return;
                }
            }
            // Shootout: a local confirm is ignored while a kick is being resolved; shootoutBusy
            // stays set until システム code 17.
            if (phase == MatchPhase.Shootout)
            {
                if (!isRemote)
                {
                    if (shootoutBusy)
                    {
                        return;
                    }
                    if (GetPosition() > 0)
                    {
                        return;
                    }
                }
                // Also set for a remote confirm.
                shootoutBusy = true;
            }
            // Throttles input for 2000 after a confirmed command.
            ThrottleInterval = 2000;
            StopSounds();
            PlaySound(StringTable.Get(125151104));
            reply = 0;
            if (command == 0)
            {
                command = view.GetSelectedValue();
            }
            // The AI reply comes from the opposite role: attacking users face defensive replies,
            // defending users attacking ones.
            if (attackPlan == AttackPlan.Attack)
            {
                reply = ChooseAiCommand(2);
            }
            if (attackPlan == AttackPlan.Defend)
            {
                reply = ChooseAiCommand(1);
            }
            if (phase == MatchPhase.Shootout)
            {
                reply = ChooseAiCommand(20);
            }
            // Local confirm after the end leaves the match through commandHandler(1); before
            // kickoff it starts the opening.
            if (!isRemote)
            {
                if (phase == MatchPhase.Finished)
                {
                    commandHandler(1);
                    return;
                }
                if (phase == MatchPhase.NotStarted)
                {
                    Play(CueKind.システム, 10, 0, 1, 100);
                    return;
                }
            }
            view.ClearSelection();
            view.ClearMessages();
            view.ClearMenu();
            if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf || phase == MatchPhase.Shootout)
            {
                // Online menu picks pair the two players' commands; direction commands skip this
                // and resolve at once.
                if (IsOnline && !fromDirection)
                {
                    if (IsHost)
                    {
                        if (!isRemote)
                        {
                            // The host records its own command first; if the guest's has not
                            // arrived, RecordWithTag returns false and the command waits until
                            // ApplyRemoteCommand code 17 replays it.
                            if (PendingAction < 0 && !awaitingRemote && !slotTracker.RecordWithTag(0, 17, command))
                            {
                                return;
                            }
                            // The guest's command, stored in slot 1 by ApplyRemoteCommand, is the
                            // reply.
                            reply = slotTracker.slotTags[1];
                            awaitingRemote = false;
                        }
                        else
                        {
                            // A replayed guest direction command arrives with reply -1 and is
                            // applied from the opponent's side; a pending pass does the same.
                            if (remoteReply < 0)
                            {
                                useOpponent = true;
                            }
                            if (PendingAction > 0)
                            {
                                useOpponent = true;
                            }
                            command = remoteCommand;
                            reply = remoteReply;
                        }
                    }
                    else
                    {
                        // The guest never resolves commands: it sends its pick to the host and
                        // stops.
                        if (PendingAction > 0)
                        {
                            linkedPlayer = FindPlayer(command);
                            SendEvent(0, 50, PendingAction);
                            PendingAction = -1;
                        }
                        else if (command == 12 || command == 52)
                        {
                            // The first confirm of a pass opens the receiver list locally; the
                            // pass goes to the host after the second confirm.
                            PendingAction = command;
                            PlayLogged(CueKind.システム, 2, 40, 1, 0, delay);
                            return;
                        }
                        // Event 18 is the partner's lone command, 17 one half of a pair.
                        if (awaitingRemote)
                        {
                            SendEvent(0, 18, command);
                        }
                        else
                        {
                            SendEvent(0, 17, command);
                        }
                        awaitingRemote = false;
                        return;
                    }
                }
            }
            // Shootout: directions 110–112 become 1–3; for example command 111 and reply 112 give
            // 2 and 3. ResolveShootoutKick runs through システム code 8.
            if (phase == MatchPhase.Shootout)
            {
                Play(CueKind.システム, 8, command - 110 + 1, reply - 110 + 1, 100);
                return;
            }
            // Second confirm of a pass: the picked player (the partner's pick when acting for the
            // opponent) becomes the receiver and command becomes the stored pass.
            if (PendingAction > 0)
            {
                if (useOpponent)
                {
                    linkedPlayer = FindPlayer(reply);
                    command = PendingAction;
                    slotTracker.Clear();
                }
                else
                {
                    linkedPlayer = FindPlayer(command);
                    command = PendingAction;
                }
                PendingAction = -1;
            }
            else if (command == 12 || command == 52)
            {
                // First confirm of a pass: remember it, have the guest tell the host (event 16),
                // and open the receiver list.
                PendingAction = command;
                if (IsGuestOnline())
                {
                    SendEvent(0, 16, 0);
                }
                PlayLogged(CueKind.システム, 2, 40, 1, 0, delay);
                return;
            }
            // Numbers are read before SetRank so lines can name players.
            activeNo = -1;
            activePosition = -1;
            passNo = -1;
            if (teams[ownSide].activePlayer != null)
            {
                activeNo = teams[ownSide].activePlayer.Data.no;
            }
            if (teams[ownSide].activePlayer != null)
            {
                activePosition = teams[ownSide].activePlayer.Data.position;
            }
            if (teams[ownSide].passTarget != null)
            {
                passNo = teams[ownSide].passTarget.Data.no;
            }
            if (teams[ownSide].activePlayer != null)
            {
                teams[ownSide].activePlayer.SetRank(0);
            }
            // Kickoff and set pieces resolve without a duel: 11 dribble line, 12 pass to the
            // linked or nearest player, 14 shot; then phase and play return to normal.
            if (attackPlan == AttackPlan.Kickoff || phase == MatchPhase.SetPiece || isKickoff || kickoffSynced)
            {
                kickoffSynced = false;
                if (IsHostOnline() && attackPlan == AttackPlan.Kickoff)
                {
                    SendEvent(0, 21, 1);
                }
                if (command == 11)
                {
                    Play(CueKind.実況, 3, 1, 1, activeNo, delay);
                }
                if (command == 12)
                {
                    if (linkedPlayer == null)
                    {
                        Program.Ball.Target.PassToNearest();
                    }
                    else
                    {
                        Program.Ball.Target.PassTo(linkedPlayer);
                    }
                    Play(CueKind.実況, 3, 2, 1, activeNo, delay);
                }
                if (command == 14)
                {
                    Play(CueKind.実況, 13, 1, 1, activeNo, delay);
                    Program.Ball.Target.Shoot();
                }
                delay += 2000;
                // Leaves the set piece; the saved phase returns.
                if (phase == MatchPhase.SetPiece)
                {
                    phase = savedPhase;
                }
                Play(CueKind.クリア, 0, delay);
                Play(CueKind.システム, 3, delay);
                // On a host kickoff, システム code 11 restarts the music 1000 after the release.
                if (IsHostOnline() && isKickoff)
                {
                    delay += 1000;
                    Play(CueKind.システム, 11, delay);
                }
                isKickoff = false;
                awaitingRemote = false;
                lastCommentTick = Environment.TickCount;
                return;
            }
            // A plain command (below 30) against a special reply (30 or more) always takes the
            // losing branch in the duels below.
            mismatch = false;
            if (command < 30 && reply >= 30)
            {
                mismatch = true;
            }
            // Attack duels. The same branch resolves a remote opponent's attacking command when
            // the user defends, so those commands act on the other team.
            if (attackPlan == AttackPlan.Attack || useOpponent && attackPlan == AttackPlan.Defend)
            {
                // With a menu offered, the AI's reply is announced first; command 10 becomes 11 or
                // 12 at random.
                if (actionPending)
                {
                    // 10 + Random(2) + 1 picks between the two follow-ups 11 and 12 when the roll
                    // is 0 or 1.
                    if (command == 10)
                    {
                        command = command + Geometry.Random(2) + 1;
                    }
                    Play(CueKind.実況, 5, reply, 1, passNo, delay);
                }
                if (command == 11 || command == 51 || command == 150 || command == 151)
                {
                    Play(CueKind.アニメ, 1, delay);
                    delay += TimingConstants.MinDelayMs;
                    if (command == 11 || command == 51)
                    {
                        Play(CueKind.実況, 5, command, 1, activeNo, delay);
                        delay += 4000;
                        // Reply 31 against a plain dribble starts a clash with the opponent as the
                        // possible fouler.
                        if (reply == 31 && command == 11)
                        {
                            PlayClash(delay, reply, otherSide, passNo, activeNo);
                            return;
                        }
                        // The user keeps the ball when the reply fails TryShot or the command is
                        // special move 51, unless mismatch forces a loss.
                        if (!mismatch && (!teams[ownSide].TryShot(reply) || command == 51))
                        {
                            CooldownPlayer(teams[ownSide].passTarget);
                            Program.Ball.Assign(teams[ownSide].activePlayer);
                            Play(CueKind.システム, 11, delay);
                            Play(CueKind.実況, 5, command, 2, passNo, delay);
                        }
                        else
                        {
                            CooldownPlayer(teams[ownSide].activePlayer);
                            Program.Ball.Assign(teams[ownSide].passTarget);
                            Play(CueKind.システム, 11, delay);
                            Play(CueKind.実況, 5, command, 3, passNo, delay);
                            delay += 4000;
                            Play(CueKind.実況チーム, opponentTeamNo, 1, 1, delay);
                        }
                    }
                    else if (command == 150)
                    {
                        teams[ownSide].activePlayer.SetRank(2);
                        Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    }
                    else
                    {
                        teams[ownSide].activePlayer.SetRank(1);
                        Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    }
                    delay += 4000;
                }
                // A pass without a menu is simply made toward linkedPlayer; with a menu it is
                // resolved as a duel against the reply.
                if (command == 12 || command == 52)
                {
                    if (actionPending)
                    {
                        Play(CueKind.アニメ, 2, delay);
                        delay += TimingConstants.MinDelayMs;
                        Play(CueKind.効果音, 9, delay);
                        delay += 200;
                        if (command == 52)
                        {
                            Play(CueKind.実況, 5, command, 1, activeNo, delay);
                        }
                        else if (activePosition == 0)
                        {
                            Play(CueKind.実況, 6, 2, 1, activeNo, delay);
                        }
                        else
                        {
                            Play(CueKind.実況, 5, command, 1, activeNo, delay);
                        }
                        delay += 4000;
                        // Same clash rule as for the dribble, for reply 31 against a plain pass.
                        if (reply == 31 && command == 12)
                        {
                            PlayClash(delay, reply, otherSide, passNo, activeNo);
                            return;
                        }
                        // A won pass sends the ball loose toward the receiver; a lost one gives it
                        // to the opponent's pass target.
                        if (!mismatch && (!teams[ownSide].TryPass(reply, linkedPlayer) || command == 52))
                        {
                            CooldownPlayer(teams[ownSide].passTarget);
                            Program.Ball.Assign(null);
                            Play(CueKind.実況, 5, command, 2, activeNo, delay);
                            Play(CueKind.システム, 11, delay);
                        }
                        else
                        {
                            CooldownPlayer(teams[ownSide].activePlayer);
                            Program.Ball.Assign(teams[ownSide].passTarget);
                            Play(CueKind.実況, 5, command, 3, passNo, delay);
                            Play(CueKind.システム, 11, delay);
                            delay += 4000;
                            Play(CueKind.実況チーム, opponentTeamNo, 1, 1, delay);
                        }
                    }
                    else if (Program.Ball.GetCurrentOrPrevious() != null)
                    {
                        // Without a menu, the holder or the last holder passes to linkedPlayer,
                        // which can be null when no receiver was picked.
                        Program.Ball.GetCurrentOrPrevious().PassTo(linkedPlayer);
                    }
                    delay += 4000;
                }
                // Shot commands only shoot; the outcome is decided later by the ball and
                // FindReadyTeam in UpdateFrame.
                if (command == 14 || command == 54)
                {
                    if (actionPending)
                    {
                        Play(CueKind.アニメ, 2, delay);
                        delay += 4000;
                        Play(CueKind.実況, 5, command, 1, activeNo, delay);
                        delay += 4000;
                        if (reply == 31 && command == 14)
                        {
                            PlayClash(delay, reply, otherSide, passNo, activeNo);
                            return;
                        }
                    }
                    else
                    {
                        delay += 4000;
                    }
                    if (Program.Ball.Target != null)
                    {
                        Program.Ball.Target.Shoot();
                    }
                }
                // The user's own special 30 starts a clash with the user's side as the possible
                // fouler.
                if (command == 30)
                {
                    PlayClash(delay, command, ownSide, activeNo, passNo);
                    return;
                }
                if (command == 40)
                {
                    Play(CueKind.アニメ, 2, delay);
                    delay += 4000;
                    Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    delay += 4000;
                    CooldownPlayer(teams[ownSide].passTarget);
                    Play(CueKind.システム, 11, delay);
                }
                if (command == 70)
                {
                    Play(CueKind.アニメ, 2, delay);
                    delay += 4000;
                    Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    delay += 4000;
                    CooldownPlayer(teams[ownSide].passTarget);
                    Play(CueKind.システム, 11, delay);
                }
                // Commands 27 and 28 set every player of the acting team to modes 10 and 12.
                if (command == 27 && Program.Ball.Target != null)
                {
                    Play(CueKind.実況, 5, command, 1, Program.Ball.Target.Data.no, delay);
                    delay += 4000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(10);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(10);
                    }
                }
                if (command == 28 && Program.Ball.Target != null)
                {
                    Play(CueKind.実況, 5, command, 1, Program.Ball.Target.Data.no, delay);
                    delay += 4000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(12);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(12);
                    }
                }
                // Ends the menu step; AnnounceMinute may add the minute line and move the delay
                // on.
                actionPending = false;
                delay = AnnounceMinute(delay);
            }
            else if (attackPlan == AttackPlan.Defend || useOpponent && attackPlan == AttackPlan.Attack)
            {
                // Defence duels; command 10 becomes 15 or 16 at random.
                if (command == 10)
                {
                    command = command + Geometry.Random(2) + 5;
                }
                // The AI reply is announced before the defending move.
                Play(CueKind.実況, 5, reply, 1, passNo, delay);
                if (command == 15)
                {
                    Play(CueKind.アニメ, 3, delay);
                    delay += 4000;
                    Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    delay += 4000;
                    // A special 30 reply against a plain tackle goes to a clash.
                    if (reply == 30 && command == 15)
                    {
                        PlayClash(delay, reply, otherSide, passNo, activeNo);
                        return;
                    }
                    // A tackle wins only when the reply passes TryShot and no mismatch forces the
                    // loss.
                    if (!mismatch && teams[ownSide].TryShot(reply))
                    {
                        CooldownPlayer(teams[ownSide].passTarget);
                        Program.Ball.Assign(teams[ownSide].activePlayer);
                        Play(CueKind.システム, 11, delay);
                        Play(CueKind.実況, 5, command, 2, activeNo, delay);
                        delay += 4000;
                        Play(CueKind.実況チーム, ownTeamNo, 1, 1, delay);
                    }
                    else
                    {
                        CooldownPlayer(teams[ownSide].activePlayer);
                        Program.Ball.Assign(teams[ownSide].passTarget);
                        Play(CueKind.システム, 11, delay);
                        Play(CueKind.実況, 5, command, 3, activeNo, delay);
                    }
                    delay += 4000;
                }
                if (command == 16)
                {
                    Play(CueKind.アニメ, 3, delay);
                    delay += 4000;
                    Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    delay += 4000;
                    if (reply == 30 && command == 16)
                    {
                        PlayClash(delay, reply, otherSide, passNo, activeNo);
                        return;
                    }
                    // Command 16 resolves against TryPass, and a loss leaves the ball loose.
                    if (!mismatch && teams[ownSide].TryPass(reply, null))
                    {
                        CooldownPlayer(teams[ownSide].passTarget);
                        Program.Ball.Assign(teams[ownSide].activePlayer);
                        Play(CueKind.システム, 11, delay);
                        Play(CueKind.実況, 5, command, 2, activeNo, delay);
                        delay += 4000;
                        Play(CueKind.実況チーム, ownTeamNo, 1, 1, delay);
                    }
                    else
                    {
                        CooldownPlayer(teams[ownSide].passTarget);
                        Program.Ball.Assign(null);
                        Play(CueKind.システム, 11, delay);
                        Play(CueKind.実況, 5, command, 3, activeNo, delay);
                    }
                    delay += 4000;
                }
                // Defensive specials: 31 starts a clash; 60, 41 and 71 always win the ball for the
                // user's active player.
                if (command == 31 || command == 60 || command == 41 || command == 71)
                {
                    Play(CueKind.アニメ, 3, delay);
                    delay += 4000;
                    if (command == 31)
                    {
                        PlayClash(delay, command, ownSide, activeNo, passNo);
                        return;
                    }
                    Play(CueKind.実況, 5, command, 1, activeNo, delay);
                    delay += 4000;
                    Play(CueKind.実況チーム, ownTeamNo, 1, 1, delay);
                    delay += 4000;
                    Play(CueKind.システム, 11, delay);
                    CooldownPlayer(teams[ownSide].passTarget);
                    Program.Ball.Assign(teams[ownSide].activePlayer);
                }
                // Team-wide defensive modes 1, 2, 6 and 5 for commands 23, 22, 26 and 25, applied
                // to whichever team issued the command.
                if (command == 23)
                {
                    Play(CueKind.実況, 5, command, 1, delay);
                    delay += 4000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(1);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(1);
                    }
                }
                if (command == 22)
                {
                    Play(CueKind.実況, 5, command, 1, delay);
                    delay += 2000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(2);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(2);
                    }
                }
                if (command == 26)
                {
                    Play(CueKind.実況, 5, command, 1, delay);
                    delay += 2000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(6);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(6);
                    }
                }
                if (command == 25)
                {
                    Play(CueKind.実況, 5, command, 1, delay);
                    delay += 4000;
                    if (useOpponent)
                    {
                        teams[otherSide].SetAllMode(5);
                    }
                    else
                    {
                        teams[ownSide].SetAllMode(5);
                    }
                }
                // Clears the menu step and adds the minute line if the minute changed.
                actionPending = false;
                delay = AnnounceMinute(delay);
            }
            // Every resolved command ends with a clear and a release (code 3) at the final delay,
            // which lets UpdateFrame run again.
            Play(CueKind.クリア, 0, delay);
            Play(CueKind.システム, 3, delay);
        }
        lastCommentTick = Environment.TickCount;
    }

    /// <summary>
    /// Plays a special-move clash and settles it with a 0–9 roll: above 6 is a foul by side's
    /// actor, which gives the opponent a set piece through PlayFoul; otherwise the move succeeds
    /// and the opponent's player cools down. Returns the delay after the last cue.
    /// </summary>
    private int PlayClash(int delay, int moveId, int side, int actorNo, int opponentNo)
    {
        int time = delay;
        Play(CueKind.アニメ, 3, time);
        time += 4000;
        Play(CueKind.アニメ, 11, time);
        Play(CueKind.実況, 5, moveId, 1, actorNo, time);
        time += TimingConstants.MinDelayMs;
        Play(CueKind.効果音, 8, 0, 0, time);
        time += 1000;
        Play(CueKind.実況, 5, moveId, 2, actorNo, time);
        time += TimingConstants.MinDelayMs;
        // Example: a roll of 7 is a foul, 6 or lower lets the move stand.
        if (Roll(10) > 6)
        {
            Program.Ball.Assign(FindPlayer(opponentNo));
            time = PlayFoul(time, side, actorNo, opponentNo);
        }
        else
        {
            // Move 30 only gets its line; move 31 also wins the ball for the actor.
            if (moveId == 30)
            {
                Play(CueKind.実況, 5, moveId, 2, actorNo, time);
            }
            if (moveId == 31)
            {
                Play(CueKind.実況, 5, moveId, 2, actorNo, time);
                time += 4000;
                Play(CueKind.実況チーム, teams[side].data.no, 1, 1, time);
                Program.Ball.Assign(FindPlayer(actorNo));
            }
            time += TimingConstants.MinDelayMs;
            Play(CueKind.システム, 11, time);
            CooldownPlayer(FindPlayer(opponentNo));
        }
        actionPending = false;
        lastCommentTick = Environment.TickCount;
        Play(CueKind.クリア, 0, time);
        Play(CueKind.システム, 3, time);
        return time;
    }

    /// <summary>
    /// Plays a foul and queues the set piece: side is the fouling side, foulerNo the offender and
    /// kickerNo the player who takes the kick. The ball goes to the kicker at once, while the
    /// set-piece setup itself comes later through システム code 5.
    /// </summary>
    private int PlayFoul(int delay, int side, int foulerNo, int kickerNo)
    {
        // Online host: when its own side fouled, the guest takes the kick, so the host records a
        // placeholder command and does not wait; otherwise it waits for the guest.
        if (IsHostOnline())
        {
            if (side == ownSide)
            {
                awaitingRemote = false;
                slotTracker.RecordWithTag(0, 17, 0);
            }
            else
            {
                awaitingRemote = true;
            }
        }
        int time = delay;
        Play(CueKind.効果音, 7, 1, 1, time);
        time += 4000;
        Play(CueKind.アニメ, 12, time);
        Play(CueKind.実況, 7, 1, 1, time);
        time += 4000;
        Play(CueKind.実況, 7, 1, 2, foulerNo, time);
        time += 2000;
        Play(CueKind.BGM, 5, time);
        time += 2000;
        Play(CueKind.アニメ, 13, time);
        Play(CueKind.実況, 2, 7, 1, time);
        time += 4000;
        // システム code 5 moves ball and fouler and either lets the AI take the kick or opens menu 30
        // for the user.
        Play(CueKind.システム, 5, side, foulerNo, kickerNo, time);
        PlayLogged(CueKind.システム, 11, 1, 0, 0, time);
        Play(CueKind.システム, 3, time);
        // Happens now, before any queued cue plays.
        Program.Ball.Assign(FindPlayer(kickerNo));
        return time;
    }

    /// <summary>
    /// Queues the current minute as commentary when it differs from the last one announced, and
    /// returns the delay for the next cue: delay + 2000 after an announcement, or delay unchanged.
    /// Callers compare the result with the argument to learn whether a line was queued.
    /// </summary>
    public int AnnounceMinute(int delay)
    {
        int time = delay;
        int minute = RemainingTicks / 600;
        // Example: RemainingTicks 5990 gives minute 9; with lastAnnouncedMinute 10 the line is
        // queued and 9 is stored.
        if (lastAnnouncedMinute == minute)
        {
            return delay;
        }
        Play(CueKind.実況, 100, 1, minute, time);
        time += 2000;
        lastAnnouncedMinute = minute;
        return time;
    }

    /// <summary>
    /// Searches side 0 then side 1 and returns the first player with that number, or null. Player
    /// numbers are expected to be unique across both teams.
    /// </summary>
    private FutsalPlayerAi FindPlayer(int playerNo)
    {
        for (int side = 0; side < 2; side++)
        {
            for (int i = 0; i < teams[side].players.Length; i++)
            {
                if (teams[side].players[i].Data.no == playerNo)
                {
                    return teams[side].players[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the player by number, not by reference, and starts the cooldown on the match's
    /// instance; null is ignored.
    /// </summary>
    private void CooldownPlayer(FutsalPlayerAi player)
    {
        if (player == null)
        {
            return;
        }
        for (int side = 0; side < 2; side++)
        {
            for (int i = 0; i < teams[side].players.Length; i++)
            {
                if (teams[side].players[i].Data.no == player.Data.no)
                {
                    teams[side].players[i].StartCooldown();
                    // Leaves only the inner loop, so a player with the same number on the other
                    // team is cooled down too.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Swaps the two teams and the side indices together, so teams[ownSide] still gives the user's
    /// team. Example: ownSide 0 before, the user's team moves to index 1 and ownSide becomes 1.
    /// </summary>
    private void SwapSides()
    {
        Team first = teams[0];
        teams[0] = teams[1];
        teams[1] = first;
        if (ownSide == 0)
        {
            ownSide = 1;
            otherSide = 0;
            return;
        }
        ownSide = 0;
        otherSide = 1;
    }

    /// <summary>
    /// At most once per 1000 ticks, turns the ball's x position into a crowd zone from 0 to 8 and
    /// plays that zone's crowd sound when the zone changes.
    /// </summary>
    private void UpdateCrowd()
    {
        // The first call only starts the timer and then waits a full interval.
        if (lastCrowdTick == 0)
        {
            lastCrowdTick = Environment.TickCount;
        }
        if (lastCrowdTick > 0 && Environment.TickCount < lastCrowdTick + 1000)
        {
            return;
        }
        lastCrowdTick = Environment.TickCount;
        float ballX = Program.Ball.PosX;
        // Mirrors x for side 1 so zones count from the user's own end on both sides.
        if (ownSide == 1)
        {
            ballX = -ballX;
        }
        // Example: x -20 gives 0, x -7 gives 13 / 5 = 2.6, truncated to 2, x 0 gives 4, x 20 gives
        // 8.
        int zone = (int)Math.Abs((ballX + 20f) / 5f);
        if (crowdZone != zone)
        {
            if (zone < 1)
            {
                PlaySound(StringTable.Get(125151125));
            }
            else if (zone < 2)
            {
                PlaySound(StringTable.Get(125151136));
            }
            else if (zone < 3)
            {
                PlaySound(StringTable.Get(125151155));
            }
            else if (zone < 4)
            {
                PlaySound(StringTable.Get(125151182));
            }
            else if (zone < 5)
            {
                PlaySound(StringTable.Get(125151193));
            }
            else if (zone < 6)
            {
                PlaySound(StringTable.Get(125151188));
            }
            else if (zone < 7)
            {
                PlaySound(StringTable.Get(125151207));
            }
            else
            {
                PlaySound(StringTable.Get(125151218));
            }
            // Mutes the cheer started by effect 13 whenever the zone changes.
            if (cheerHandle > -1)
            {
                AppState.SoundPlayer.SetVolume(cheerHandle, 0);
            }
        }
        crowdZone = zone;
    }

    private void MatchScreen_MouseMove(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// A mouse click acts as Space, the confirm key, unless input is throttled or locked.
    /// </summary>
    private void MatchScreen_MouseUp(object sender, MouseEventArgs e)
    {
        if (IsThrottled())
        {
            return;
        }
        if (IsLocked)
        {
            return;
        }
        OnKeyPressed(Keys.Space);
    }

    /// <summary>
    /// Applies one event from the online partner; code decides the layout of data. Host-to-guest
    /// codes (10–13) are ignored on the host; the others apply on either end. Short arrays are
    /// ignored through HasValues, except codes 16, 40 and 70, which read nothing.
    /// </summary>
    public void ApplyRemoteCommand(int channel, int code, int[] data)
    {
        int index = 0;
        // Code 10 reads ball x and z, then player records of number, x and z. A record applies
        // only when its number matches the next player in squad order, so both ends must list
        // players in the same order.
        if (code == 10)
        {
            if (IsHost)
            {
                return;
            }
            if (!HasValues(data, 2))
            {
                return;
            }
            Program.Ball.PosX = data[index];
            index++;
            Program.Ball.PosZ = data[index];
            index++;
            for (int side = 0; side < 2; side++)
            {
                // Iterates the whole squad while the host packs only regulars; a non-regular
                // player is passed over without moving index.
                for (int i = 0; i < teams[side].squadSize; i++)
                {
                    BariBariFutsal.PlayerData playerData = teams[side].players[i].Data;
                    // Stops when fewer than three values remain after index.
                    if (index + 2 >= data.Length)
                    {
                        break;
                    }
                    // No number match leaves index in place, so the same record is compared with
                    // the next player.
                    if (playerData.no == data[index])
                    {
                        index++;
                        teams[side].players[i].Data.x = data[index];
                        index++;
                        teams[side].players[i].Data.z = data[index];
                        index++;
                    }
                }
            }
        }
        // Code 11 replays a host cue: kind, code, three arguments and delay, the first six values
        // of OnPlay's packet.
        if (code == 11)
        {
            if (IsHost)
            {
                return;
            }
            if (!HasValues(data, 6))
            {
                return;
            }
            CueKind kind = (CueKind)data[index];
            index++;
            int cueCode = data[index];
            index++;
            int arg1 = data[index];
            index++;
            int arg2 = data[index];
            index++;
            int arg3 = data[index];
            index++;
            int delay = data[index];
            PlayLogged(kind, cueCode, arg1, arg2, arg3, delay);
        }
        if (code == 12)
        {
            if (IsHost)
            {
                return;
            }
            if (!HasValues(data, 1))
            {
                return;
            }
            RemainingTicks = data[index];
        }
        if (code == 13)
        {
            if (IsHost)
            {
                return;
            }
            if (!HasValues(data, 2))
            {
                return;
            }
            teams[0].data.tokuten = data[index];
            index++;
            teams[1].data.tokuten = data[index];
        }
        // Code 14 mirrors the host's choice for the other end: 1 becomes 2, any other value 1, and
        // the two player numbers swap places.
        if (code == 14)
        {
            if (!HasValues(data, 3))
            {
                return;
            }
            // Example: host choice 1 with active 7 and pass 9 shows choice 2 here with active 9
            // and pass 7.
            int choice = data[0];
            if (choice == 1)
            {
                choice = 2;
            }
            else
            {
                choice = 1;
            }
            BeginActionChoice(choice, data[2], data[1]);
        }
        // Code 15 sets active player, pass target and ball holder by number (-1 leaves them as
        // they are); plan value 4 means Attack and 3 Defend, other values leave it.
        if (code == 15)
        {
            if (!HasValues(data, 4))
            {
                return;
            }
            if (data[1] > -1)
            {
                teams[ownSide].activePlayer = FindPlayer(data[1]);
            }
            if (data[0] > -1)
            {
                teams[ownSide].passTarget = FindPlayer(data[0]);
            }
            if (data[2] > -1)
            {
                Program.Ball.Assign(FindPlayer(data[2]));
            }
            if (data[3] == 4)
            {
                attackPlan = AttackPlan.Attack;
            }
            if (data[3] == 3)
            {
                attackPlan = AttackPlan.Defend;
            }
        }
        // Code 16: the partner is choosing a pass receiver, so play holds until its command
        // arrives.
        if (code == 16)
        {
            PlayLogged(CueKind.実況, 200, 1, 1, 0, 100);
            HoldPlay();
            awaitingRemote = true;
        }
        // Code 17 is the partner's half of a command pair: once both halves are in, or the host
        // was already waiting, play resumes with the host's own stored command and the partner's
        // as reply.
        if (code == 17)
        {
            if (!HasValues(data, 1))
            {
                return;
            }
            // slotTags[0] is read after Clear, so HandleKey gets whatever Clear leaves in that
            // tag.
            if (slotTracker.RecordWithTag(1, 17, data[0]) || awaitingRemote)
            {
                slotTracker.Clear();
                awaitingRemote = false;
                isBusy = false;
                HandleKey(Keys.Space, true, slotTracker.slotTags[0], data[0]);
            }
        }
        // Code 18 is a lone partner command; the reply -1 makes HandleKey apply it from the
        // opponent's side.
        if (code == 18)
        {
            if (!HasValues(data, 1))
            {
                return;
            }
            slotTracker.Clear();
            awaitingRemote = false;
            HandleKey(Keys.Space, true, data[0], -1);
        }
        // Code 20 copies a shootout result: kicking side, round, score value and next turn; the
        // side index is range-checked before it is used.
        if (code == 20)
        {
            if (!HasValues(data, 4) || data[0] < 0 || data[0] >= teams.Length)
            {
                return;
            }
            shootoutRound = data[1];
            teams[data[0]].RecordValue(data[2]);
            shootoutTurn = data[3];
        }
        // Code 21 with value 1 ends waiting after a kickoff.
        if (code == 21 && HasValues(data, 1) && data[0] == 1)
        {
            awaitingRemote = false;
        }
        if (code == 40)
        {
            phase = MatchPhase.Finished;
        }
        if (code == 50)
        {
            if (!HasValues(data, 1))
            {
                return;
            }
            PendingAction = data[0];
        }
        // Code 60 applies the partner's typed order to otherSide's team, following the same rules
        // as the sequence handling in HandleKey, except that order 0 resets all and order 7 is
        // refused when the other side has the ball.
        if (code == 60)
        {
            if (!HasValues(data, 3))
            {
                return;
            }
            int order = data[0];
            int row = data[1];
            int column = data[2];
            // Row selects a player by position for orders 6–9 and a field coordinate for orders
            // 1–4.
            FutsalPlayerAi chosen = teams[otherSide].FindByPosition(row);
            if (order == 0)
            {
                teams[otherSide].SetAllMode(0);
                return;
            }
            if (order == 5)
            {
                if (GetControllingSide() == 1)
                {
                    return;
                }
                order = Program.Ball.GetTargetPosition();
            }
            if (order == 6)
            {
                FutsalPlayerAi marked = teams[ownSide].FindByPosition(column);
                if (chosen != null && marked != null)
                {
                    teams[otherSide].SetModeByNo(11, chosen.Data.no);
                    teams[otherSide].SetLinkedPlayer(chosen.Data.no, marked);
                }
                return;
            }
            if (order == 7)
            {
                if (GetControllingSide() == 2)
                {
                    return;
                }
                if (chosen != null)
                {
                    teams[otherSide].SetModeByNo(5, chosen.Data.no);
                }
                return;
            }
            if (order == 8)
            {
                if (chosen != null)
                {
                    teams[otherSide].SetModeByNo(12, chosen.Data.no);
                }
                return;
            }
            if (order == 9)
            {
                if (chosen != null)
                {
                    teams[otherSide].SetModeByNo(0, chosen.Data.no);
                }
                return;
            }
            if (order < 1 || order > 4)
            {
                return;
            }
            // Same keypad mapping as HandleKey, for example row 5 and column 3 give 2 and -3.
            row = row * 4 - 20 + 2;
            column = column * 2 - 10 + 1;
            FutsalPlayerAi moved = teams[otherSide].SetMoveByPosition(order, row, column);
            if (moved == null)
            {
                return;
            }
            teams[otherSide].SetModeByNo(10, moved.Data.no);
        }
        if (code == 70)
        {
            UpdateMusic(0);
        }
    }

    /// <summary>
    /// Host only, during a half: packs ball and regular-player positions into a new 32-int packet
    /// and reports it (code 10) only if it differs from the last packet sent. On a change,
    /// lastSnapshot is updated so the same positions are not sent twice.
    /// </summary>
    public bool CaptureSnapshotIfChanged(ref int channel, ref int code, ref int[] data)
    {
        if (!IsHostOnline())
        {
            return false;
        }
        if (phase != MatchPhase.FirstHalf && phase != MatchPhase.SecondHalf)
        {
            return false;
        }
        int index = 0;
        // code and data are written before the change check, so the caller sees them even when
        // false is returned.
        code = 10;
        data = new int[32];
        data[index] = (int)Program.Ball.PosX;
        index++;
        data[index] = (int)Program.Ball.PosZ;
        index++;
        // Each regular adds three values after the two ball values, so ten regulars fill all 32
        // entries exactly.
        for (int side = 0; side < 2; side++)
        {
            for (int i = 0; i < teams[side].squadSize; i++)
            {
                BariBariFutsal.PlayerData playerData = teams[side].players[i].Data;
                if (playerData.reguler)
                {
                    data[index] = playerData.no;
                    index++;
                    data[index] = (int)playerData.x;
                    index++;
                    data[index] = (int)playerData.z;
                    index++;
                }
            }
        }
        // Compares all 32 entries; unused trailing entries are 0 in both.
        for (int i = 0; i < 32; i++)
        {
            if (lastSnapshot[i] != data[i])
            {
                for (int j = 0; j < 32; j++)
                {
                    lastSnapshot[j] = data[j];
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forwards each cue to the partner as event 11 when this end is the host; the receiver replays
    /// it with PlayLogged.
    /// </summary>
    public override void OnPlay(CueKind kind, int code, int arg1, int arg2, int arg3, int delay)
    {
        if (IsHost)
        {
            int[] args = new int[7];
            args[0] = (int)kind;
            args[1] = code;
            args[2] = arg1;
            args[3] = arg2;
            args[4] = arg3;
            args[5] = delay;
            // The delay is sent twice; ApplyRemoteCommand reads only the first six values.
            args[6] = delay;
            if (matchEventHandler != null)
            {
                matchEventHandler(0, 11, args);
            }
        }
    }

    /// <summary>
    /// Offers the user a choice after the AI's ChoosePassTarget: 1 opens attack menu 1, 2 defence
    /// menu 2, 3 the simple attack menu 3, each after a comment line. actionPending marks that the
    /// next confirm answers this offer.
    /// </summary>
    private void BeginActionChoice(int choice, int activeNo, int passNo)
    {
        int delay = 2000;
        actionPending = true;
        // A choice outside 1–3 queues nothing but still sets actionPending and holds play.
        if (choice == 1)
        {
            PlayLogged(CueKind.実況, 4, 1, 1, passNo, delay);
            delay += TimingConstants.MinDelayMs;
            PlayLogged(CueKind.システム, 2, 1, 0, 0, delay);
        }
        if (choice == 2)
        {
            PlayLogged(CueKind.実況, 4, 1, 2, activeNo, delay);
            delay += TimingConstants.MinDelayMs;
            PlayLogged(CueKind.システム, 2, 2, 0, 0, delay);
        }
        if (choice == 3)
        {
            PlayLogged(CueKind.実況, 4, 1, 3, activeNo, delay);
            delay += TimingConstants.MinDelayMs;
            PlayLogged(CueKind.システム, 2, 3, 0, 0, delay);
        }
        // Read-only screens do not hold play or stamp commentary.
        if (IsReadOnly)
        {
            return;
        }
        HoldPlay();
        lastCommentTick = Environment.TickCount;
    }

    /// <summary>
    /// Variant for callers that ignore whether the sequence queued its own restart.
    /// </summary>
    private int PlayGoalSequence(int kind, int delay, int side)
    {
        bool stoppedPlay = false;
        return PlayGoalSequence(kind, delay, side, ref stoppedPlay);
    }

    /// <summary>
    /// Plays the end of a shot and returns the delay after its last cue. Kind 0 and 3 are shots
    /// without a goal, and outside the shootout they can queue their own restart, which stoppedPlay
    /// reports so the caller skips its own. Kinds 1 and 2 are goals, using match goals and shootout
    /// totals respectively.
    /// </summary>
    private int PlayGoalSequence(int kind, int delay, int side, ref bool stoppedPlay)
    {
        int time = delay;
        int[] scores;
        int otherTeam;
        int outcome = 0;
        otherTeam = 0;
        if (side == 0)
        {
            otherTeam = 1;
        }
        stoppedPlay = false;
        Play(CueKind.BGM, 0, time);
        HoldPlay();
        // Kind 3 rolls 0–7 instead of 0–9, which makes the two first outcomes (below 3 and below
        // 6) more likely.
        if (kind == 0 || kind == 3)
        {
            int roll = Roll(10);
            if (kind == 3)
            {
                // Example: a roll of 4 gives outcome 3, which outside the shootout hands the ball
                // to the conceding team's keeper.
                roll = Roll(8);
            }
            if (roll < 3)
            {
                Play(CueKind.アニメ, 14, time);
                Play(CueKind.効果音, 4, time);
                time += 1000;
                Play(CueKind.実況, 6, 14, 1, time);
                outcome = 2;
            }
            else if (roll < 6)
            {
                Play(CueKind.アニメ, 15, time);
                Play(CueKind.効果音, 5, time);
                time += 1000;
                Play(CueKind.実況, 6, 15, 1, time);
                outcome = 3;
            }
            else
            {
                Play(CueKind.実況, 6, 3, 1, time);
                Play(CueKind.アニメ, 4, time);
                time += 2000;
                Play(CueKind.効果音, 3, time);
                time += 1000;
                if (Roll(10) > 4)
                {
                    Play(CueKind.実況, 6, 1, 1, time);
                }
                else
                {
                    Play(CueKind.実況, 6, 17, 1, time);
                    outcome = 1;
                }
            }
            time += 4000;
            Play(CueKind.実況, 20, 100, 1, time);
            // When the other team has not scored yet, its pendingCount picks a stronger line above
            // 3, above 6 and above 10.
            if (teams[otherTeam].data.tokuten == 0)
            {
                if (teams[otherTeam].pendingCount > 10)
                {
                    time += 4000;
                    Play(CueKind.実況, 6, 16, 3, time);
                }
                else if (teams[otherTeam].pendingCount > 6)
                {
                    time += 4000;
                    Play(CueKind.実況, 6, 16, 2, time);
                }
                else if (teams[otherTeam].pendingCount > 3)
                {
                    time += 4000;
                    Play(CueKind.実況, 6, 16, 1, time);
                }
            }
            // Restarts are skipped in the shootout, where ResolveShootoutKick handles the flow.
            if (phase != MatchPhase.Shootout)
            {
                // Outcome 1: set piece for the shooting side (システム code 12).
                if (outcome == 1)
                {
                    time += 4000;
                    Play(CueKind.実況, 2, 8, 1, time);
                    time += 4000;
                    Play(CueKind.システム, 12, side, 1, time);
                    stoppedPlay = true;
                }
                // Outcome 3: the other team's keeper gets the ball through システム code 22.
                if (outcome == 3)
                {
                    time += 4000;
                    Play(CueKind.実況, 2, 9, 1, time);
                    Play(CueKind.システム, 22, otherTeam, 0, time);
                    time += 4000;
                }
                // Outcome 2: a set piece restart (type 5), the other team's keeper cools down, its
                // chances go to 10, and the ball is placed through システム code 23.
                if (outcome == 2)
                {
                    time += 4000;
                    Play(CueKind.実況, 12, 1, 1, time);
                    time += 4000;
                    Play(CueKind.実況, 15, 3, 3, time);
                    time += 4000;
                    Play(CueKind.システム, 6, 16, 1, time);
                    Play(CueKind.システム, 13, otherTeam, 0, time);
                    stoppedPlay = true;
                    // Set now, before the queued cues play.
                    teams[otherTeam].chances = 10;
                    Play(CueKind.システム, 23, otherTeam, 0, time);
                }
            }
        }
        else
        {
            // Kept until UpdateMusic(1), so the normal background music does not restart over the
            // goal music.
            goalMusicPlaying = true;
            scores = new int[2];
            Play(CueKind.実況, 6, 13, 1, time);
            Play(CueKind.アニメ, 4, time);
            // Kind 1 reads goals and any other kind shootout totals; the pair is also sent as
            // event 13.
            if (kind == 1)
            {
                scores[0] = teams[0].data.tokuten;
                scores[1] = teams[1].data.tokuten;
            }
            else
            {
                scores[0] = teams[0].SumValues();
                scores[1] = teams[1].SumValues();
            }
            time += 2000;
            bool ownGoal = false;
            int line = 1;
            // Own goal: in a half, the last holder belonged to the team that conceded.
            if (phase == MatchPhase.FirstHalf || phase == MatchPhase.SecondHalf)
            {
                if (Program.Ball.PreviousTarget != null && Program.Ball.PreviousTarget.Data.team == teams[otherTeam].GetTeamNo())
                {
                    ownGoal = true;
                    Play(CueKind.実況, 20, 7, 1, time);
                }
            }
            if (!ownGoal)
            {
                // Example: 1–0 is the first goal (sum 1), 2–2 an equaliser, 3–0 a lead of two or
                // more against nil (not in the shootout); anything else gets the generic line.
                if (scores[0] + scores[1] == 1)
                {
                    Play(CueKind.実況チーム, teams[side].GetTeamNo(), 2, 1, time);
                }
                else if (scores[0] == scores[1])
                {
                    Play(CueKind.実況チーム, teams[side].GetTeamNo(), 2, 3, time);
                }
                else if ((scores[0] == 0 && scores[1] > 1 || scores[1] == 0 && scores[0] > 1) && phase != MatchPhase.Shootout)
                {
                    Play(CueKind.実況チーム, teams[side].GetTeamNo(), 2, 2, time);
                }
                else
                {
                    Play(CueKind.実況, 20, line, 1, time);
                }
            }
            Play(CueKind.アニメ, 8, time);
            Play(CueKind.効果音, 2, time);
            time += 1000;
            Play(CueKind.効果音, 1, time);
            Play(CueKind.システム, 4, 1, 1, time);
            Play(CueKind.アニメ, 7, time);
            time += 1000;
            Play(CueKind.BGM, 4, time);
            time += TimingConstants.MinDelayMs;
            // Event 13 carries both scores; ApplyRemoteCommand code 13 writes them into the
            // guest's goal counts.
            if (matchEventHandler != null)
            {
                matchEventHandler(0, 13, scores);
            }
        }
        return time;
    }

    private bool IsHostOnline()
    {
        if (IsOnline && IsHost)
        {
            return true;
        }
        return false;
    }

    private bool IsGuestOnline()
    {
        if (IsOnline && !IsHost)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for a non-null array with at least count values.
    /// </summary>
    private static bool HasValues(int[] data, int count)
    {
        return data != null && data.Length >= count;
    }

    /// <summary>
    /// Sends one value; it is not sent when no handler is attached.
    /// </summary>
    private void SendEvent(int channel, int code, int value)
    {
        int[] args = new int[1];
        args[0] = value;
        if (matchEventHandler != null)
        {
            matchEventHandler(channel, code, args);
        }
    }

    private int PlaySound(string name)
    {
        return PlaySound(name, false);
    }

    /// <summary>
    /// Returns the player's handle, or 0 when read-only and nothing plays.
    /// </summary>
    private int PlaySound(string name, bool loop)
    {
        int handle = 0;
        // Read-only screens make no sound but still return a handle value (0).
        if (!IsReadOnly)
        {
            if (loop)
            {
                handle = AppState.SoundPlayer.PlayLoop(name);
            }
            else
            {
                handle = AppState.SoundPlayer.Play(name);
            }
        }
        return handle;
    }

    private void StopSounds()
    {
        AppState.SoundPlayer.StopAll();
    }

    public bool IsMatchEnded()
    {
        if (phase == MatchPhase.Finished)
        {
            return true;
        }
        return false;
    }

    public int GetTeamNo(int side)
    {
        return teams[side].data.no;
    }

    public int GetAttackingTeamNo()
    {
        return teams[ownSide].data.no;
    }

    public int GetDefendingTeamNo()
    {
        return teams[otherSide].data.no;
    }

    public int GetScore(int side)
    {
        return teams[side].data.tokuten;
    }

    public int GetAttackingScore()
    {
        return teams[ownSide].data.tokuten;
    }

    public int GetDefendingScore()
    {
        return teams[otherSide].data.tokuten;
    }

    /// <summary>
    /// ElapsedTicks holds the length to start from.
    /// </summary>
    private void ResetTimer()
    {
        RemainingTicks = ElapsedTicks;
    }

    private int Roll(int range)
    {
        return Geometry.Random(range);
    }

    private void StopCues()
    {
        StopPlayback();
    }

    /// <summary>
    /// Mode 1 fades the music and clears the goal-music flag. Mode 0 restarts the BGM for the side
    /// with the ball when possession changed or when nothing is playing. BGM 1 goes with the user's
    /// side and 2 with the other; a loose ball gets none.
    /// </summary>
    private void UpdateMusic(int mode)
    {
        // Mode 1 does not skip the idle check below, so the BGM can start again in the same call
        // when nothing plays.
        if (mode == 1)
        {
            AppState.Session.FadeOut();
            goalMusicPlaying = false;
        }
        else if (lastBgmSide != GetControllingSide())
        {
            AppState.Session.FadeOut();
            if (GetControllingSide() == 1)
            {
                PlayLogged(CueKind.BGM, 1, 100);
            }
            if (GetControllingSide() == 2)
            {
                PlayLogged(CueKind.BGM, 2, 100);
            }
        }
        // The goal flag stops the normal music from restarting over the goal music.
        if (!AppState.Session.IsPlaying() && !goalMusicPlaying)
        {
            AppState.Session.FadeOut();
            if (GetControllingSide() == 1)
            {
                PlayLogged(CueKind.BGM, 1, 100);
            }
            if (GetControllingSide() == 2)
            {
                PlayLogged(CueKind.BGM, 2, 100);
            }
        }
        // Stored so the next mode-0 call can detect a change of possession.
        lastBgmSide = GetControllingSide();
    }

    /// <summary>
    /// Stops UpdateFrame's play logic until a システム code 3 cue or a menu close clears isBusy.
    /// </summary>
    private void HoldPlay()
    {
        Queue(CueKind.システム, 3);
        isBusy = true;
    }

    /// <summary>
    /// Returns ownTeamWon, which EndMatch and ResolveShootoutKick set when the user's side wins.
    /// </summary>
    public bool HasLeadChanged()
    {
        return ownTeamWon;
    }

    /// <summary>
    /// Writes the match as text lines for ApplyNetworkState, which reads them back in the same
    /// order: teams and side, flags and clock, ball, goals, shootout state, both teams' value logs,
    /// the first five players' positions per side, and the recording. The reader splits lines on
    /// '\r' and fields on ','; the separators written here must match.
    /// </summary>
    public string SerializeState()
    {
        string line;
        string result = string.Empty;
        // The user's team goes first, so a restore puts it on side 0.
        line = teams[ownSide].data.no.ToString() + StringTable.Get(125150994);
        line = line + teams[otherSide].data.no.ToString() + StringTable.Get(125150994);
        line += ownSide.ToString();
        result = result + line + StringTable.Get(125151018);
        line = LastPickIndex.ToString() + StringTable.Get(125150994);
        line = line + SkillBonus.ToString() + StringTable.Get(125150994);
        if (IsSecondHalf)
        {
            line += StringTable.Get(125151010);
        }
        else
        {
            line += StringTable.Get(125151033);
        }
        if (isKickoff)
        {
            line += StringTable.Get(125151010);
        }
        else
        {
            line += StringTable.Get(125151033);
        }
        line = line + RemainingTicks.ToString() + StringTable.Get(125150994);
        line = line + KickoffState.ToString() + StringTable.Get(125150994);
        int phaseValue = (int)phase;
        line = line + phaseValue.ToString() + StringTable.Get(125150994);
        line = line + ElapsedTicks.ToString() + StringTable.Get(125150994);
        result = result + line + StringTable.Get(125151018);
        // Ball position, then holder and previous holder numbers.
        line = Program.Ball.PosX.ToString() + StringTable.Get(125150994) + Program.Ball.PosZ.ToString() + StringTable.Get(125150994) + Program.Ball.GetTargetNo().ToString() + StringTable.Get(125150994) + Program.Ball.GetPreviousNo().ToString();
        result = result + line + StringTable.Get(125151018);
        line = GetScore(0).ToString() + StringTable.Get(125150994) + GetScore(1).ToString();
        result = result + line + StringTable.Get(125151018);
        // The log counts written here tell the reader how many values the two following lines
        // hold.
        line = shootoutTurn.ToString() + StringTable.Get(125150994) + shootoutRound.ToString() + StringTable.Get(125150994) + lastBgmSide.ToString() + StringTable.Get(125150994) + teams[0].logCount.ToString() + StringTable.Get(125150994) + teams[1].logCount.ToString();
        result = result + line + StringTable.Get(125151018);
        // One line per team with that team's first logCount values.
        for (int side = 0; side < 2; side++)
        {
            line = string.Empty;
            for (int i = 0; i < teams[side].logCount; i++)
            {
                if (i > 0)
                {
                    line += StringTable.Get(125150994);
                }
                line += teams[side].valueLog[i].ToString();
            }
            result = result + line + StringTable.Get(125151018);
        }
        // Only players 0–4 of each side are written; the reader restores the same five.
        for (int side = 0; side < 2; side++)
        {
            for (int i = 0; i < 5; i++)
            {
                FutsalPlayerAi player = teams[side].players[i];
                line = player.Data.x.ToString() + StringTable.Get(125150994) + player.Data.z.ToString();
                result = result + line + StringTable.Get(125151018);
            }
        }
        // The recording comes last and is not parsed back in ApplyNetworkState.
        result = result + ExportRecording() + StringTable.Get(125151018);
        return result;
    }

    /// <summary>
    /// Rebuilds a match from SerializeState text: it resets state, restarts the match with the user
    /// on side 0 without the opening, then overwrites flags, clock, phase, ball, goals, shootout
    /// state, logs and positions. Input with too few lines or fields throws when it is indexed.
    /// Play stays held until the next key, which rewinds through HandleKey.
    /// </summary>
    public void ApplyNetworkState(string state)
    {
        string[] fields;
        int lineIndex = 0;
        // Null or empty input changes nothing.
        if (state == null || state == string.Empty)
        {
            return;
        }
        string[] lines = state.Split(new char[] { '\r' });
        fields = lines[lineIndex].Split(new char[] { ',' });
        int firstTeamNo = Geometry.ParseInt(fields[0]);
        int secondTeamNo = Geometry.ParseInt(fields[1]);
        // The stored side is parsed and discarded; the user's team always starts on side 0.
        Geometry.ParseInt(fields[2]);
        lineIndex++;
        // ResetMatchState clears isResuming, so the flag is set after it and before StartMatch
        // reads it.
        ResetMatchState();
        // Makes StartMatch skip the full opening.
        isResuming = true;
        // Uses ElapsedTicks from before the restore; RemainingTicks is overwritten just after.
        StartMatch(firstTeamNo, secondTeamNo, 0);
        fields = lines[lineIndex].Split(new char[] { ',' });
        LastPickIndex = Geometry.ParseInt(fields[0]);
        SkillBonus = Geometry.ParseInt(fields[1]);
        if (fields[2] == StringTable.Get(125151024))
        {
            IsSecondHalf = true;
        }
        else
        {
            IsSecondHalf = false;
        }
        if (fields[3] == StringTable.Get(125151024))
        {
            isKickoff = true;
        }
        else
        {
            isKickoff = false;
        }
        RemainingTicks = Geometry.ParseInt(fields[4]);
        KickoffState = Geometry.ParseInt(fields[5]);
        phase = (MatchPhase)Geometry.ParseInt(fields[6]);
        ElapsedTicks = Geometry.ParseInt(fields[7]);
        lineIndex++;
        // In the second half, the swap puts the user's team on side 1, as after the halftime swap
        // in a live match.
        if (phase == MatchPhase.SecondHalf)
        {
            ownSide = 0;
            SwapSides();
        }
        // Formation positions are set first; the saved positions read below overwrite x and z.
        for (int side = 0; side < 2; side++)
        {
            teams[side].SetFieldPositions(side);
            teams[side].SetDefensiveZones(side);
        }
        fields = lines[lineIndex].Split(new char[] { ',' });
        Program.Ball.PosX = Geometry.ParseFloat(fields[0]);
        Program.Ball.PosZ = Geometry.ParseFloat(fields[1]);
        // FindPlayer returns null for an unknown number, which leaves the ball unassigned.
        Program.Ball.Assign(FindPlayer(Geometry.ParseInt(fields[2])));
        Program.Ball.SavePrevious(FindPlayer(Geometry.ParseInt(fields[3])));
        lineIndex++;
        fields = lines[lineIndex].Split(new char[] { ',' });
        teams[0].data.tokuten = Geometry.ParseInt(fields[0]);
        teams[1].data.tokuten = Geometry.ParseInt(fields[1]);
        lineIndex++;
        fields = lines[lineIndex].Split(new char[] { ',' });
        shootoutTurn = Geometry.ParseInt(fields[0]);
        shootoutRound = Geometry.ParseInt(fields[1]);
        lastBgmSide = Geometry.ParseInt(fields[2]);
        teams[0].logCount = Geometry.ParseInt(fields[3]);
        teams[1].logCount = Geometry.ParseInt(fields[4]);
        lineIndex++;
        fields = lines[lineIndex].Split(new char[] { ',' });
        // Fills as many log values as the line has fields, independent of the logCount just read.
        for (int i = 0; i < fields.Length; i++)
        {
            teams[0].valueLog[i] = Geometry.ParseInt(fields[i]);
        }
        lineIndex++;
        fields = lines[lineIndex].Split(new char[] { ',' });
        for (int i = 0; i < fields.Length; i++)
        {
            teams[1].valueLog[i] = Geometry.ParseInt(fields[i]);
        }
        lineIndex++;
        // Five lines per side, in the same order SerializeState wrote them.
        for (int side = 0; side < 2; side++)
        {
            for (int i = 0; i < 5; i++)
            {
                fields = lines[lineIndex].Split(new char[] { ',' });
                lineIndex++;
                teams[side].players[i].Data.x = Geometry.ParseFloat(fields[0]);
                teams[side].players[i].Data.z = Geometry.ParseFloat(fields[1]);
            }
        }
        // Holds play and marks the match restored until the first key.
        isBusy = true;
        isMenuOpen = false;
        isRestored = true;
        AnnounceResume();
    }

    /// <summary>
    /// Fills the menu with players and their coordinates. Mode 0 lists the user's side, 1 the
    /// other, 2 both sides without the player at the ball holder's position, 3 the formation view
    /// with each user player's order, and 4 the opponents only for picking whom to mark. Positions
    /// are listed from 4 down to 0.
    /// </summary>
    private void ShowPlayerList(int mode)
    {
        int side = ownSide;
        if (mode == 1)
        {
            side = otherSide;
        }
        if (mode == 2)
        {
            side = ownSide;
        }
        view.ClearMessages();
        view.ClearMenu();
        view.ClearSelection();
        // Formation view: two header items (choices 0 and 1 in HandleKey) and a third with the
        // holder or ball position.
        if (mode == 3)
        {
            view.AddMenuItem(Program.CommentaryLibrary.DescribeRange(30, 10));
            view.AddMenuItem(Program.CommentaryLibrary.DescribeRange(20, 7));
            int ballXCount = 0;
            int ballXWord = 10;
            int ballZCount = 0;
            int ballZWord = 10;
            GetBallCoordinates(ref ballXWord, ref ballXCount, ref ballZWord, ref ballZCount);
            FutsalPlayerAi holder = Program.Ball.GetCurrentOrPrevious();
            if (holder == null)
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeRange(30, 20), Program.CommentaryLibrary.DescribeRange(ballXWord, ballXCount), Program.CommentaryLibrary.DescribeRange(ballZWord, ballZCount));
            }
            else
            {
                view.AddMenuItem(Program.CommentaryLibrary.DescribeRange(30, 20), Program.CommentaryLibrary.DescribeCategoryFive(holder.Data.no));
            }
        }
        // Modes 0 and 1 stop after one pass; modes 2 to 4 make a second pass over the other side.
        for (int pass = 0; pass < 2; pass++)
        {
            // Modes 2 to 4 switch to the other side for the second pass.
            if (mode > 1 && pass > 0)
            {
                side = otherSide;
            }
            // Mode 4 skips the first pass, so only the other side is listed.
            if (mode != 4 || pass != 0)
            {
                for (int position = 4; position > -1; position--)
                {
                    // Mode 2 drops the player at the ball holder's position, on both sides.
                    if (mode == 2 && Program.Ball.GetTargetPosition() == position)
                    {
                        continue;
                    }
                    // In mode 4, a keeper holding the ball (position 0) leaves the list empty.
                    if (mode == 4 && Program.Ball.GetTargetPosition() == 0)
                    {
                        continue;
                    }
                    FutsalPlayerAi player = teams[side].FindByPosition(position);
                    int xCount = 0;
                    int xWord = 10;
                    int zCount = 0;
                    int zWord = 10;
                    if (GetPlayerCoordinates(player, ref xWord, ref xCount, ref zWord, ref zCount))
                    {
                        if (mode == 3 && side == ownSide)
                        {
                            // Order labels: modes 0, 5 and 12 (and 11 without a target) get words
                            // 1, 4 and 5; 11 with a target gets word 3 plus the target's name; any
                            // other mode gets word 2 plus the target cell.
                            if (player.Command == 0 || player.Command == 5 || player.Command == 12 || (player.Command == 11 && player.FollowTarget == null))
                            {
                                int orderWord = 1;
                                if (player.Command == 5)
                                {
                                    orderWord = 4;
                                }
                                if (player.Command == 12)
                                {
                                    orderWord = 5;
                                }
                                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryFive(player.Data.no), Program.CommentaryLibrary.DescribeRange(xWord, xCount), Program.CommentaryLibrary.DescribeRange(zWord, zCount), Program.CommentaryLibrary.DescribeRange(30, orderWord));
                            }
                            else if (player.Command == 11)
                            {
                                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryFive(player.Data.no), Program.CommentaryLibrary.DescribeRange(xWord, xCount), Program.CommentaryLibrary.DescribeRange(zWord, zCount), Program.CommentaryLibrary.DescribeRange(30, 3), Program.CommentaryLibrary.DescribeCategoryFive(player.FollowTarget.Data.no));
                            }
                            else
                            {
                                int moveXCount = 0;
                                int moveXWord = 10;
                                int moveZCount = 0;
                                int moveZWord = 10;
                                GetPlayerMoveCoordinates(player, ref moveXWord, ref moveXCount, ref moveZWord, ref moveZCount);
                                view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryFive(player.Data.no), Program.CommentaryLibrary.DescribeRange(xWord, xCount), Program.CommentaryLibrary.DescribeRange(zWord, zCount), Program.CommentaryLibrary.DescribeRange(30, 2), Program.CommentaryLibrary.DescribeRange(moveXWord, moveXCount), Program.CommentaryLibrary.DescribeRange(moveZWord, moveZCount));
                            }
                        }
                        else
                        {
                            view.AddMenuItem(Program.CommentaryLibrary.DescribeCategoryFive(player.Data.no), Program.CommentaryLibrary.DescribeRange(xWord, xCount), Program.CommentaryLibrary.DescribeRange(zWord, zCount));
                        }
                    }
                }
                // Reached after each pass; modes 0 and 1 leave the loop here.
                if (mode < 2)
                {
                    break;
                }
            }
        }
        view.SetMode(0);
        view.DrawFrame();
    }

    /// <summary>
    /// Replaces the menu with the five order items for the chosen player.
    /// </summary>
    private void ShowCommandChoices(int unused)
    {
        view.ClearMessages();
        view.ClearMenu();
        view.ClearSelection();
        for (int i = 1; i < 6; i++)
        {
            view.AddMenuItem(Program.CommentaryLibrary.DescribeRange(30, i));
        }
        view.SetMode(0);
        view.DrawFrame();
    }

    /// <summary>
    /// Ball position truncated to whole numbers, then put into words.
    /// </summary>
    private bool GetBallCoordinates(ref int xWord, ref int xCount, ref int zWord, ref int zCount)
    {
        int x = (int)Program.Ball.PosX;
        int z = (int)Program.Ball.PosZ;
        return ToCoordinateWords(x, z, ref xWord, ref xCount, ref zWord, ref zCount);
    }

    /// <summary>
    /// Returns false for null, which ShowPlayerList uses to skip empty positions.
    /// </summary>
    private bool GetPlayerCoordinates(FutsalPlayerAi player, ref int xWord, ref int xCount, ref int zWord, ref int zCount)
    {
        if (player == null)
        {
            return false;
        }
        int x = (int)player.Data.x;
        int z = (int)player.Data.z;
        return ToCoordinateWords(x, z, ref xWord, ref xCount, ref zWord, ref zCount);
    }

    /// <summary>
    /// Same as GetPlayerCoordinates, but for the target cell xm/zm.
    /// </summary>
    private bool GetPlayerMoveCoordinates(FutsalPlayerAi player, ref int xWord, ref int xCount, ref int zWord, ref int zCount)
    {
        if (player == null)
        {
            return false;
        }
        int x = (int)player.Data.xm;
        int z = (int)player.Data.zm;
        return ToCoordinateWords(x, z, ref xWord, ref xCount, ref zWord, ref zCount);
    }

    /// <summary>
    /// Turns coordinates into word and count pairs from the user's point of view: the count is the
    /// absolute value, and the word says the side relative to the user's goal. Zero gives word 10
    /// with count 1 for x and 2 for z. Requires a keeper (position 0) on the user's team.
    /// </summary>
    private bool ToCoordinateWords(int x, int z, ref int xWord, ref int xCount, ref int zWord, ref int zCount)
    {
        int xValue = x;
        int xWordValue = 10;
        int zValue = z;
        int zWordValue = 10;
        // Uses the user's keeper's own-goal x to decide which half is which.
        int goalX = (int)teams[ownSide].FindByPosition(0).Data.MyGoalX;
        // Example with the user's goal at negative x: x 7 gives word 11 with count 7, x -7 word 12
        // with count 7; with the goal at positive x the words swap.
        if (xValue == 0)
        {
            xValue = 1;
        }
        else if (xValue > 0)
        {
            if (goalX < 0)
            {
                xWordValue = 11;
            }
            else
            {
                xWordValue = 12;
            }
        }
        else if (xValue < 0)
        {
            xValue = -xValue;
            if (goalX > 0)
            {
                xWordValue = 11;
            }
            else
            {
                xWordValue = 12;
            }
        }
        // The same rule for z with words 13 and 14.
        if (zValue == 0)
        {
            zValue = 2;
        }
        else if (zValue > 0)
        {
            if (goalX < 0)
            {
                zWordValue = 13;
            }
            else
            {
                zWordValue = 14;
            }
        }
        else if (zValue < 0)
        {
            zValue = -zValue;
            if (goalX > 0)
            {
                zWordValue = 13;
            }
            else
            {
                zWordValue = 14;
            }
        }
        xWord = xWordValue;
        xCount = xValue;
        zWord = zWordValue;
        zCount = zValue;
        // Always true; the Get helpers return false only for a null player.
        return true;
    }

    /// <summary>
    /// Sets the user's team's goal count to exactly 1.
    /// </summary>
    public void GrantGoal()
    {
        teams[ownSide].data.tokuten = 1;
    }

    /// <summary>
    /// Sends an event with no data.
    /// </summary>
    public void RaiseEvent(int channel, int code)
    {
        int[] args = new int[0];
        // Invoked without a null check, so a handler must be attached before UpdateFrame reaches
        // this.
        matchEventHandler(channel, code, args);
    }

    /// <summary>
    /// Disposes the components container when it was created, then the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the control's size and name and wires its load, paint, mouse and resize handlers to the
    /// methods in this class.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.AutoScaleDimensions = new SizeF(6F, 12F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Name = StringTable.Get(125151048);
        this.Size = new Size(606, 475);
        this.Load += new EventHandler(this.MatchScreen_Load);
        this.Paint += new PaintEventHandler(this.MatchScreen_Paint);
        this.MouseMove += new MouseEventHandler(this.MatchScreen_MouseMove);
        this.Resize += new EventHandler(this.MatchScreen_Resize);
        this.MouseUp += new MouseEventHandler(this.MatchScreen_MouseUp);
        this.ResumeLayout(false);
    }
}
