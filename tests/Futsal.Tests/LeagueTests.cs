/*
 * Drives MainForm through league, cup and saved-match flows by calling its handlers by name
 * through Ui, then checks the screen it lands on and the data in Program.Session. Matches are not
 * played out: PlayMatch opens the match screen, and FinishMatch writes the scores onto the match's
 * teams and sends command 1. The "program" collection keeps these tests from running in parallel
 * with the others that share the static session.
 */
using System;
using BariBariFutsal;
using Xunit;

[Collection("program")]
public class LeagueTests
{
    /// <summary>
    /// The match screen of MainForm: ShowScreen(ゲーム) picks the opponent and starts the match
    /// (whose LoadPlayers reads the player files back by hidden markers); the result is then set
    /// on the match screen and handed to MainForm as the match's command 1.
    /// </summary>
    private static void PlayMatch(MainForm form, int ownGoals, int otherGoals)
    {
        TestWorld.PastHiddenStrings(() => Ui.Call(form, "ShowScreen", MainForm.Screen2.ゲーム));
        FinishMatch(form, ownGoals, otherGoals);
    }

    /// <summary>
    /// Binds each side of the match screen to the session team whose number MainForm chose for that
    /// side, then sets the goals and the winner flag before sending command 1.
    /// </summary>
    private static void FinishMatch(MainForm form, int ownGoals, int otherGoals)
    {
        int[] teamNos = Ui.Get<int[]>(form, "teamNos");
        MatchScreen match = Ui.Get<MatchScreen>(form, "matchScreen");
        Team[] teams = MatchTests.Teams(match);
        for (int side = 0; side < 2; side++)
        {
            teams[side].SetData(Array.Find(Program.Session.Teams, team => team.no == teamNos[side]));
        }
        teams[0].data.tokuten = ownGoals;
        teams[1].data.tokuten = otherGoals;
        // EndMatch's verdict, which the cup and the final read.
        Ui.Set(match, "ownTeamWon", ownGoals > otherGoals);
        Ui.Call(form, "OnMatchCommand", 1);
    }

    /// <summary>
    /// With no game loaded, choice 3 on the top menu starts a league. The team number chosen next
    /// opens the league screen.
    /// </summary>
    private static MainForm StartLeague(int teamNo)
    {
        MainForm form = MainWindowTests.Open();
        Program.Session.Game = null;
        MainWindowTests.Choose(form, 3);
        Assert.Equal(MainForm.Screen2.チーム選択, MainWindowTests.Screen(form));
        MainWindowTests.Choose(form, teamNo);
        Assert.Equal(MainForm.Screen2.リーグ, MainWindowTests.Screen(form));
        return form;
    }

    /// <summary>
    /// Leaves the league result screen through panel command 0, clearing LastTickCount first as
    /// Choose does.
    /// </summary>
    private static void AfterResult(MainForm form)
    {
        form.LastTickCount = 0;
        Ui.Call(form, "OnPanelCommand", 0);
    }

    [Fact]
    public void AWinnerGoesThroughTheGroupsToTheFinalAndWinsIt()
    {
        using (MainForm form = StartLeague(1))
        {
            GameData game = Program.Session.Game;
            // Each group round is won 9-0. After the first two rounds the record screen shows and
            // choice 22 goes on to the next match; the third round leads to the stage result.
            for (int round = 0; round < 3; round++)
            {
                PlayMatch(form, 9, 0);
                Assert.Equal(MainForm.Screen2.リーグ結果, MainWindowTests.Screen(form));
                AfterResult(form);
                if (round < 2)
                {
                    Assert.Equal(MainForm.Screen2.記録, MainWindowTests.Screen(form));
                    MainWindowTests.Choose(form, 22);
                }
            }
            Assert.Equal(MainForm.Screen2.予選突破, MainWindowTests.Screen(form));
            Assert.Equal(3, game.GameCnt);
            // Every group played three rounds, and each group's table is sorted with the
            // player's team first.
            Assert.All(game.LeagData, row => Assert.Equal(3, row.leagcnt));
            LeagData own = Array.Find(game.LeagData, row => row.teamno == 1);
            // Three 9-0 wins give 3 × 3 = 9 points, three wins, no losses, and a goal difference
            // of 3 × 9 = 27.
            Assert.Equal(new[] { 9, 3, 0, 27 }, new[] { own.katiten, own.win, own.lose, own.sa });
            Assert.Equal(0, new LeagueScheduler().GetTeamRank(1, 1));
            // The second stage holds the eight group winners, in two groups of four: no team of
            // the group is ahead on points, then goal difference (full ties keep table order).
            Assert.Equal(8, game.LeagData2.Length);
            // The winner of group g sits at LeagData2[g]. Groups 0-3 go to second-stage group 0
            // and groups 4-7 to group 1; for example, group 5 gives 5 / 4 = 1.
            for (int group = 0; group < 8; group++)
            {
                LeagData winner = Array.Find(game.LeagData, row => row.teamno == game.LeagData2[group].teamno);
                Assert.Equal(group, winner.Group);
                Assert.DoesNotContain(game.LeagData, other => other.Group == group
                    && (other.katiten > winner.katiten || (other.katiten == winner.katiten && other.sa > winner.sa)));
                Assert.Equal(group / 4, game.LeagData2[group].Group);
            }

            // Command 0 on the stage result screen returns to the league screen for the second
            // stage.
            form.LastTickCount = 0;
            Ui.Call(form, "OnResultCommand", 0);
            Assert.Equal(MainForm.Screen2.リーグ, MainWindowTests.Screen(form));
            for (int round = 0; round < 3; round++)
            {
                PlayMatch(form, 9, 0);
                AfterResult(form);
                if (round < 2)
                {
                    MainWindowTests.Choose(form, 22);
                }
            }
            // After three more wins the final holds two teams, the player's among them, and every
            // second-stage team has played three rounds.
            Assert.Equal(MainForm.Screen2.決勝突破, MainWindowTests.Screen(form));
            Assert.Equal(2, game.LeagData3.Length);
            Assert.Contains(game.LeagData3, row => row.teamno == 1);
            Assert.All(game.LeagData2, row => Assert.Equal(3, row.leagcnt));

            form.LastTickCount = 0;
            Ui.Call(form, "OnResultCommand", 0);
            // A 2-1 win in the final ends the league on the championship screen.
            PlayMatch(form, 2, 1);
            Assert.Equal(MainForm.Screen2.優勝, MainWindowTests.Screen(form));
        }
    }

    [Fact]
    public void ALoserIsOutAfterTheGroupStage()
    {
        using (MainForm form = StartLeague(2))
        {
            // The later stage tables already there, as a loaded game has them.
            GameData game = Program.Session.Game;
            // The tables are set before the losing run so that Assert.Same can later show the
            // group stage leaves LeagData3 as this same array.
            LeagData[] final = new LeagData[2];
            game.LeagData2 = new LeagData[8];
            game.LeagData3 = final;
            for (int round = 0; round < 3; round++)
            {
                PlayMatch(form, 0, 9);
                AfterResult(form);
                if (round < 2)
                {
                    MainWindowTests.Choose(form, 22);
                }
            }
            // Three 0-9 losses end at game over with a goal difference of 3 × -9 = -27.
            Assert.Equal(MainForm.Screen2.ゲームオーバー, MainWindowTests.Screen(form));
            Assert.Equal(-27, Array.Find(game.LeagData, row => row.teamno == 2).sa);
            Assert.All(game.LeagData, row => Assert.Equal(3, row.leagcnt));
            Assert.Same(final, game.LeagData3);
        }
    }

    [Fact]
    public void AContinuedLeagueKeepsThePlayersTeamAfterANetworkMatchAsGuest()
    {
        using (MainForm form = MainWindowTests.Open())
        {
            // As the guest of a network match, the team choice fills the second slot.
            NetFlags.Online = true;
            Ui.Call(form, "ShowScreen", MainForm.Screen2.チーム選択);
            MainWindowTests.Choose(form, 9);
            NetFlags.Online = false;

            // Then a saved league game of team 5 against 7 is continued.
            Program.Session.Game = null;
            // Saves the league mode's state as the team numbers 5 and 7. Continuing must give team
            // 5 as the player's team, even though the guest choice earlier filled the second slot
            // with 9.
            Program.Session.WriteTextFile((int)MainForm.PlayMode.リーグ戦, "5,7");
            try
            {
                Ui.Call(form, "ShowScreen", MainForm.Screen2.TOPメニュー);
                MainWindowTests.Choose(form, 3);
                Assert.Equal(MainForm.Screen2.ゲーム続き, MainWindowTests.Screen(form));
                // Choice 41 continues the saved game.
                TestWorld.PastHiddenStrings(() => MainWindowTests.Choose(form, 41));
                Assert.Equal(5, Program.Session.Game.teamNo);
            }
            finally
            {
                // The save is deleted even when an assertion fails, so later tests find no league
                // to continue.
                Program.Session.DeleteSaveFile((int)MainForm.PlayMode.リーグ戦);
            }
        }
    }

    [Fact]
    public void GamePhaseFollowsTheGameCount()
    {
        // A session with no game gives phase 0. With a game, counts 0-1 give 0, 2 gives 1, 3-4
        // give 2, and 5 or more give 3.
        Program.Session = new SaveDataStore();
        Assert.Equal(0, Program.GetGamePhase());
        Program.Session.Game = new GameData();
        int[] expected = { 0, 0, 1, 2, 2, 3, 3, 3 };
        for (int count = 0; count < expected.Length; count++)
        {
            Program.Session.Game.GameCnt = count;
            Assert.Equal(expected[count], Program.GetGamePhase());
        }
    }

    [Fact]
    public void TheCupCountsWinsAndEndsAtTheWinnerOrTheFirstLoss()
    {
        using (MainForm form = MainWindowTests.Open())
        {
            // With Standings cleared, choice 8 starts a new cup. Team 12 is then picked, and 12
            // must not appear among its own opponents.
            Program.Session.Standings = null;
            MainWindowTests.Choose(form, 8);
            TestWorld.PastHiddenStrings(() => MainWindowTests.Choose(form, 12));
            KatinukiData cup = Program.Session.Standings;
            Assert.Equal(12, cup.teamNo);
            Assert.DoesNotContain(12, cup.Enemy);
            for (int win = 0; win < 30; win++)
            {
                // Each of the 30 wins, by 3 to win % 3, raises GameCnt by one and makes the
                // session's next enemy the following entry of Enemy.
                FinishMatch(form, 3, win % 3);
                Assert.Equal(MainForm.Screen2.記録, MainWindowTests.Screen(form));
                Assert.Equal(win + 1, cup.GameCnt);
                Assert.Equal(cup.Enemy[win + 1], Program.Session.GetNextEnemy());
                TestWorld.PastHiddenStrings(() => MainWindowTests.Choose(form, 22));
            }
            int scored = 0, conceded = 0;
            // GetCupTotals fills its two by-reference parameters through the reflection argument
            // array. Scored is 30 × 3 = 90; conceded is 0 + 1 + 2 repeated ten times, which is 30.
            object[] totals = { scored, conceded };
            typeof(MainForm).GetMethod("GetCupTotals", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, totals);
            Assert.Equal(90, (int)totals[0]);
            Assert.Equal(30, (int)totals[1]);
            // The 31st win ends the cup on the championship screen.
            FinishMatch(form, 1, 0);
            Assert.Equal(MainForm.Screen2.優勝, MainWindowTests.Screen(form));

            Program.Session.Standings = null;
            Ui.Call(form, "ShowScreen", MainForm.Screen2.TOPメニュー);
            MainWindowTests.Choose(form, 8);
            TestWorld.PastHiddenStrings(() => MainWindowTests.Choose(form, 12));
            // A fresh cup lost in its first match goes straight to game over.
            FinishMatch(form, 0, 1);
            Assert.Equal(MainForm.Screen2.ゲームオーバー, MainWindowTests.Screen(form));
        }
    }

    [Fact]
    public void ASavedMatchIsWrittenAndOffersToContinue()
    {
        using (MainForm form = MainWindowTests.Open())
        {
            // Choice 2 opens the free match's team choice. The form's own match screen is kept
            // here so it can be put back afterwards.
            MainWindowTests.Choose(form, 2);
            MatchScreen match = Ui.Get<MatchScreen>(form, "matchScreen");
            var commands = new System.Collections.Generic.List<int>();
            using (System.Windows.Forms.Form other = new System.Windows.Forms.Form())
            {
                // A match running on a separate form is swapped in as the form's match screen for
                // command 2, then the original is restored.
                MatchScreen playing = MatchTests.Start(other, 3000, commands);
                MatchTests.Kickoff(playing);
                Ui.Set(form, "matchScreen", playing);
                // The match's command 2: save the state and stay.
                Ui.Call(form, "OnMatchCommand", 2);
                Ui.Set(form, "matchScreen", match);
                string saved = Program.Session.ReadTextFile((int)MainForm.PlayMode.その他);
                // The state starts with the two team numbers.
                Assert.StartsWith(MatchTests.Teams(playing)[0].data.no.ToString(), saved);
                // More than 100 characters shows that more than the team numbers was saved.
                Assert.True(saved.Length > 100);
            }
            Ui.Call(form, "ShowScreen", MainForm.Screen2.TOPメニュー);
            MainWindowTests.Choose(form, 2);
            Assert.Equal(MainForm.Screen2.ゲーム続き, MainWindowTests.Screen(form));
            // Starting anew deletes the saved match.
            MainWindowTests.Choose(form, 42);
            Assert.Equal(MainForm.Screen2.チーム選択, MainWindowTests.Screen(form));
            Assert.False(Program.Session.SaveFileExists((int)MainForm.PlayMode.その他));
        }
    }
}
