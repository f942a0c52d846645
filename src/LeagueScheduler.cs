/*
 * Builds and queries a three-level league of team standings kept in Program.Session.
 * CreateInitialTable makes eight groups of four, CreateSecondStage moves each group's leader into
 * two groups of four, and CreateFinalStage takes the two leaders into a final list. Lookups read a
 * stage's array through Session.GetLeague or the current one through GetCurrentLeague.
 * SortStandings orders group members in place by points, goal difference and a head-to-head check.
 * ChooseOpponent maps a team's slot in its group and a round number to a fixed round-robin
 * pairing.
 */
using BariBariFutsal;
using System.Windows.Forms;

public sealed class LeagueScheduler
{
    public LeagData[] CreateInitialTable()
    {
        int index = 0;
        LeagData[] table = new LeagData[0x20];
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                // Teams are dealt across groups: group i gets i+1, i+9, i+17 and i+25, so group 0
                // holds 1, 9, 17, 25 and group 7 holds 8, 16, 24, 32.
                int teamNo = (i + (j * 8)) + 1;
                table[index] = new LeagData {
                    GroupLevel = 1,
                    Group = i,
                    teamno = teamNo,
                    gamecnt = 0,
                    leagcnt = 0,
                    win = 0,
                    lose = 0,
                    draw = 0,
                    sa = 0,
                    enemy1 = 0,
                    tokuten1 = 0,
                    sitten1 = 0,
                    enemy2 = 0,
                    tokuten2 = 0,
                    sitten2 = 0,
                    enemy3 = 0,
                    tokuten3 = 0,
                    sitten3 = 0
                };
                index++;
            }
        }
        return table;
    }

    public LeagData[] CreateSecondStage()
    {
        int index = 0;
        LeagData[] table = new LeagData[8];
        for (int i = 0; i < 8; i++)
        {
            int teamNo = 0;
            // Stage 1 is read already sorted and sorted once more; element 0 is the group leader.
            LeagData[] standings = this.GetSortedGroupTeams(i, 1);
            teamNo = this.SortStandings(standings)[0].teamno;
            table[index] = new LeagData {
                GroupLevel = 2,
                Group = i / 4,
                teamno = teamNo,
                gamecnt = 0,
                leagcnt = 0,
                win = 0,
                lose = 0,
                draw = 0,
                sa = 0,
                enemy1 = 0,
                tokuten1 = 0,
                sitten1 = 0,
                enemy2 = 0,
                tokuten2 = 0,
                sitten2 = 0,
                enemy3 = 0,
                tokuten3 = 0,
                sitten3 = 0
            };
            index++;
        }
        return table;
    }

    public LeagData[] CreateFinalStage()
    {
        int index = 0;
        LeagData[] table = new LeagData[2];
        for (int i = 0; i < 2; i++)
        {
            int teamNo = 0;
            // Reads GetLeague(-1), the same stage GetGroupOf searches, and takes the leader of
            // each of the two groups.
            LeagData[] standings = this.GetGroupStandings(i);
            teamNo = this.SortStandings(standings)[0].teamno;
            table[index] = new LeagData {
                GroupLevel = 3,
                Group = 0,
                teamno = teamNo,
                gamecnt = 0,
                leagcnt = 0,
                win = 0,
                lose = 0,
                draw = 0,
                sa = 0,
                enemy1 = 0,
                tokuten1 = 0,
                enemy2 = 0,
                tokuten2 = 0,
                enemy3 = 0,
                tokuten3 = 0
            };
            index++;
        }
        return table;
    }

    public LeagData[] GetGroupStandings(int group)
    {
        return this.GetSortedGroupTeams(group, -1);
    }

    public LeagData[] GetGroupTeams(int group)
    {
        int count = 0;
        // Four slots in league array order, unsorted; slots not filled stay null. ChooseOpponent
        // takes its slot numbers from this order.
        LeagData[] result = new LeagData[4];
        LeagData[] all = null;
        all = Program.Session.GetCurrentLeague();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].Group == group)
            {
                result[count] = all[i];
                count++;
            }
        }
        return result;
    }

    public LeagData[] GetSortedGroupTeams(int group, int stage)
    {
        int count = 0;
        LeagData[] result = new LeagData[4];
        LeagData[] all = null;
        all = Program.Session.GetLeague(stage);
        for (int i = 0; i < all.Length; i++)
        {
            // Null entries are skipped, so a stage with fewer teams still gives a four-slot array
            // padded with nulls at the end, which SortStandings leaves in place.
            if ((all[i] != null) && (all[i].Group == group))
            {
                result[count] = all[i];
                count++;
            }
        }
        result = this.SortStandings(result);
        return result;
    }

    public LeagData[] GetGroupTeamsNamed(int group, TeamData[] teams)
    {
        return this.GetGroupTeamsNamed(group, teams, -1);
    }

    public LeagData[] GetGroupTeamsNamed(int group, TeamData[] teams, int stage)
    {
        int count = 0;
        LeagData[] result = new LeagData[4];
        LeagData[] all = null;
        all = Program.Session.GetLeague(stage);
        for (int i = 0; i < all.Length; i++)
        {
            if ((all[i] != null) && (all[i].Group == group))
            {
                result[count] = all[i];
                for (int j = 0; j < teams.Length; j++)
                {
                    // Writes teamname onto the objects GetLeague returned; a team number with no
                    // match in teams keeps whatever name it had.
                    if (teams[j].no == result[count].teamno)
                    {
                        result[count].teamname = teams[j].name;
                        break;
                    }
                }
                count++;
            }
        }
        result = this.SortStandings(result);
        return result;
    }

    public int GetGroupOf(int teamNo)
    {
        return this.FindGroupOf(teamNo, -1);
    }

    public int FindGroupOf(int teamNo, int stage)
    {
        LeagData[] all = null;
        all = Program.Session.GetLeague(stage);
        for (int i = 0; i < all.Length; i++)
        {
            // The first match wins; -1 means the team is not in that stage.
            if (all[i].teamno == teamNo)
            {
                return all[i].Group;
            }
        }
        return -1;
    }

    public int GetTeamGroup(int teamNo)
    {
        LeagData[] all = Program.Session.GetCurrentLeague();
        for (int i = 0; i < all.Length; i++)
        {
            if (teamNo == all[i].teamno)
            {
                return all[i].Group;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sorts the array in place and returns that same array. For each i it scans every j after i
    /// and swaps whenever entry i does not rank above entry j, so the best remaining entry settles
    /// at i. Example with katiten 3, 9, 6: i=0 swaps with 9, giving 9, 3, 6; i=1 swaps 3 and 6,
    /// giving 9, 6, 3. A null entry is never moved and never swapped in.
    /// </summary>
    public LeagData[] SortStandings(LeagData[] standings)
    {
        LeagData other;
        LeagData[] result = standings;
        for (int i = 0; i < standings.Length; i++)
        {
            if (standings[i] != null)
            {
                for (int j = 0; j < standings.Length; j++)
                {
                    if (i != j)
                    {
                        LeagData current = standings[i];
                        other = standings[j];
                        // Swap when current has fewer points; or equal points and a smaller sa; or
                        // both equal and, for each of enemy1 to enemy3 that names the other team,
                        // a lower tokuten than the other's same slot. Fully equal entries that
                        // never met also swap.
                        if (((other != null) && (current.katiten <= other.katiten)) && ((current.katiten != other.katiten) || ((current.sa <= other.sa) && ((current.sa != other.sa) || ((((current.enemy1 != other.teamno) || (current.tokuten1 < other.tokuten1)) && ((current.enemy2 != other.teamno) || (current.tokuten2 < other.tokuten2))) && ((current.enemy3 != other.teamno) || (current.tokuten3 < other.tokuten3)))))) && (j > i))
                        {
                            standings[i] = other;
                            standings[j] = current;
                        }
                    }
                }
            }
        }
        return result;
    }

    public int GetOpponentTeam(GameData game)
    {
        int gameCnt = game.GameCnt;
        int group = this.GetGroupOf(game.teamNo);
        // Games 3 to 5 are a second pass through the same pairings: 3 maps to round 0, 4 to round
        // 1 and 5 to round 2.
        if (gameCnt > 2)
        {
            gameCnt -= 3;
        }
        return this.ChooseOpponent(group, game.teamNo, gameCnt);
    }

    public int ChooseOpponent(int group, int teamNo, int round)
    {
        int position = 0;
        bool found = false;
        LeagueScheduler scheduler = new LeagueScheduler();
        // Uses the current league in array order, so slots are positions in that unsorted list; a
        // team that is not found keeps slot 0.
        LeagData[] teams = scheduler.GetGroupTeams(group);
        for (int j = 0; j < teams.Length; j++)
        {
            for (int k = 0; k < 4; k++)
            {
                if (teams[k].teamno == teamNo)
                {
                    position = k;
                    found = true;
                    break;
                }
            }
            if (found)
            {
                break;
            }
        }
        // With only two teams (slot 2 empty) the opponent is the other slot: 0 gives 1 and 1 gives
        // 0.
        if (teams[2] == null)
        {
            position++;
            if (position > 1)
            {
                position = 0;
            }
        }
        else if (position == 0)
        {
            // Pairings per round: round 0 plays 0–3 and 1–2, round 1 plays 0–2 and 1–3, and round
            // 2 plays 0–1 and 2–3, so every pair meets once in three rounds. A round outside 0 to
            // 2 leaves the slot unchanged and returns the team's own number.
            if (round == 0)
            {
                position = 3;
            }
            if (round == 1)
            {
                position = 2;
            }
            if (round == 2)
            {
                position = 1;
            }
        }
        else if (position == 1)
        {
            if (round == 0)
            {
                position = 2;
            }
            if (round == 1)
            {
                position = 3;
            }
            if (round == 2)
            {
                position = 0;
            }
        }
        else if (position == 2)
        {
            if (round == 0)
            {
                position = 1;
            }
            if (round == 1)
            {
                position = 0;
            }
            if (round == 2)
            {
                position = 3;
            }
        }
        else if (position == 3)
        {
            if (round == 0)
            {
                position = 0;
            }
            if (round == 1)
            {
                position = 1;
            }
            if (round == 2)
            {
                position = 2;
            }
        }
        return teams[position].teamno;
    }

    public int GetTeamRank(int teamNo, int stage)
    {
        int group = this.FindGroupOf(teamNo, stage);
        LeagData[] teams = this.GetSortedGroupTeams(group, stage);
        LeagData[] sorted = this.SortStandings(teams);
        // The rank is 0-based, with 0 for the leader; -1 means the team is not in the sorted
        // group.
        for (int i = 0; i < 4; i++)
        {
            if ((sorted[i] != null) && (sorted[i].teamno == teamNo))
            {
                return i;
            }
        }
        return -1;
    }
}
