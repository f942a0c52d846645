/*
 * Builds randomized team and player stat records and writes a numbered roster of player names to a
 * text file. CreateTeams rolls 32 teams whose skill spread shrinks as the index rises, and
 * CreatePlayers rolls five players from one team's stats. Both draw their numbers through
 * RollRange and RollSkill, which hand off to Geometry. ApplyPlayerNames fills name fields by team
 * number, and ExportFixtures pairs it with a file writer. The one piece of shared state is
 * playerNo, so the order of CreatePlayers calls decides which player numbers each team receives.
 */
using System.IO;
using System.Text;
using BariBariFutsal;

/// <summary>
/// Holds no per-call data except the running player counter, so one instance should be reused when
/// player numbers must stay unique across teams.
/// </summary>
internal sealed class FixtureBuilder
{
	/// <summary>
	/// Running player number, starting at 0 and incremented before each player is created. It is
	/// never reset, so numbers keep climbing for the life of the instance.
	/// </summary>
	private int playerNo;
	public FixtureBuilder()
	{

	}
	/// <summary>
	/// Returns a new array of 32 teams whose no runs from 1 to 32. Each team's stats are rolled
	/// independently, and most skill rolls scale with the team's position in the array.
	/// </summary>
	public TeamData[] CreateTeams()
	{
		int i, teamNo = 0;
		// The size 32 matches the team numbers 1 to 32 that ApplyPlayerNames and ExportFixtures
		// recognise.
		TeamData[] aTeam = new TeamData[32];
		for (i = 0; i < 32; i++)
		{
			// Each slot gets a fresh TeamData, so the returned array contains no nulls. Team
			// numbers are 1-based (i + 1), while the array index stays 0-based.
			aTeam[i] = new TeamData();
			aTeam[i].no = i + 1;
			if (i == 0) { aTeam[i].name = "Team1"; aTeam[i].name2 = "Team1_U"; }
			if (i == 1) { aTeam[i].name = "Team2"; aTeam[i].name2 = "Team2_U"; }
			if (i == 2) { aTeam[i].name = "Team3"; aTeam[i].name2 = "Team3_U"; }
			if (i == 3) { aTeam[i].name = "Team4"; aTeam[i].name2 = "Team4_U"; }
			if (i == 4) { aTeam[i].name = "Team5"; aTeam[i].name2 = "Team5_U"; }
			if (i == 5) { aTeam[i].name = "Team6"; aTeam[i].name2 = "Team6_U"; }
			if (i == 6) { aTeam[i].name = "Team7"; aTeam[i].name2 = "Team7_U"; }
			if (i == 7) { aTeam[i].name = "Team8"; aTeam[i].name2 = "Team8_U"; }
			if (i == 8) { aTeam[i].name = "Team9"; aTeam[i].name2 = "Team9_U"; }
			if (i == 9) { aTeam[i].name = "Team10"; aTeam[i].name2 = "Team10_U"; }
			if (i == 10) { aTeam[i].name = "Team11"; aTeam[i].name2 = "Team11_U"; }
			if (i == 11) { aTeam[i].name = "Team12"; aTeam[i].name2 = "Team12_U"; }
			if (i == 12) { aTeam[i].name = "Team13"; aTeam[i].name2 = "Team13_U"; }
			if (i == 13) { aTeam[i].name = "Team14"; aTeam[i].name2 = "Team14_U"; }
			if (i == 14) { aTeam[i].name = "Team15"; aTeam[i].name2 = "Team15_U"; }
			if (i == 15) { aTeam[i].name = "Team16"; aTeam[i].name2 = "Team16_U"; }
			if (i == 16) { aTeam[i].name = "Team17"; aTeam[i].name2 = "Team17_U"; }
			if (i == 17) { aTeam[i].name = "Team18"; aTeam[i].name2 = "Team18_U"; }
			if (i == 18) { aTeam[i].name = "Team19"; aTeam[i].name2 = "Team19_U"; }
			if (i == 19) { aTeam[i].name = "Team20"; aTeam[i].name2 = "Team20_U"; }
			if (i == 20) { aTeam[i].name = "Team21"; aTeam[i].name2 = "Team21_U"; }
			if (i == 21) { aTeam[i].name = "Team22"; aTeam[i].name2 = "Team22_U"; }
			if (i == 22) { aTeam[i].name = "Team23"; aTeam[i].name2 = "Team23_U"; }
			if (i == 23) { aTeam[i].name = "Team24"; aTeam[i].name2 = "Team24_U"; }
			if (i == 24) { aTeam[i].name = "Team25"; aTeam[i].name2 = "Team25_U"; }
			if (i == 25) { aTeam[i].name = "Team26"; aTeam[i].name2 = "Team26_U"; }
			if (i == 26) { aTeam[i].name = "Team27"; aTeam[i].name2 = "Team27_U"; }
			if (i == 27) { aTeam[i].name = "Team28"; aTeam[i].name2 = "Team28_U"; }
			if (i == 28) { aTeam[i].name = "Team29"; aTeam[i].name2 = "Team29_U"; }
			if (i == 29) { aTeam[i].name = "Team30"; aTeam[i].name2 = "Team30_U"; }
			if (i == 30) { aTeam[i].name = "Team31"; aTeam[i].name2 = "Team31_U"; }
			if (i == 31) { aTeam[i].name = "Team32"; aTeam[i].name2 = "Team32_U"; }
			aTeam[i].name = string.Empty; aTeam[i].name2 = string.Empty;
			// The roll range is (32 - i) / 4 under integer division, so earlier teams get a wider
			// spread above the fixed floor of 12. For example, i = 0 gives 8, i = 1 through 4 give
			// 7, i = 28 gives 1, and i = 29, 30 and 31 give 0. The same expression feeds
			// technique, shooting, passing, feint, tackle and keeping.
			aTeam[i].speed = RollRange((32 - i) / 4) + 12;       // SPEED
			// Stamina does not depend on the team index: every team rolls from the same range of
			// 300 above a base of 600.
			aTeam[i].stumina = RollRange(300) + 600;     // STUMINA
			aTeam[i].teqnic = RollRange((32 - i) / 4) + 12;      // TEQUNIC
			aTeam[i].shoot = RollRange((32 - i) / 4) + 12;       // SHOOTING
			aTeam[i].pass = RollRange((32 - i) / 4) + 12;        // PASSING
			aTeam[i].feint = RollRange((32 - i) / 4) + 12;       // FEINTING
			// Type uses a fixed range of 4 for every team. Players later roll their own type
			// separately in CreatePlayers.
			aTeam[i].type = RollRange(4);        // MY TYPE
			aTeam[i].tkkle = RollRange((32 - i) / 4) + 12;       // TACKLE
			aTeam[i].keep = RollRange((32 - i) / 4) + 12;        // GOAL KEEP
			// This team-level value becomes the roll range for each of its players' rand in
			// CreatePlayers, so it caps that player stat.
			aTeam[i].rand = RollRange(4);        // MY RANK
			// The range of 20 is not scaled by team index. Players then derive their own value
			// from it through RollSkill.
			aTeam[i].rahu = RollRange(20);        // RAHUTU
			teamNo++;
		}
		// Team names are not filled in by the player-name code. ApplyPlayerNames only touches
		// PlayerData.
		return (aTeam);
	}
	/// <summary>
	/// Returns five players rolled from the given team's stats. Each call takes the next five
	/// values of playerNo, so the first call numbers players 1 to 5 and the second numbers 6 to 10.
	/// The team argument is only read and never changed.
	/// </summary>
	public PlayerData[] CreatePlayers(TeamData data)
	{
		int i;
		// This array holds five entries, while ApplyPlayerNames writes indexes 0 to 9. Its output
		// therefore cannot be passed straight into that method.
		PlayerData[] aPlayer = new PlayerData[5];
		for (i = 0; i < 5; i++)
		{
			// Incrementing before the assignment makes numbering start at 1, not 0.
			playerNo++;
			aPlayer[i] = new PlayerData();
			aPlayer[i].no = playerNo;
			// With i running from 0 to 4, i % 5 equals i, so the five players take positions 0
			// through 4 in order.
			aPlayer[i].position = i % 5;
			// The loop bound is 5, so this condition holds on every pass and every player built
			// here is marked regular.
			if (i < 5)
			{
				aPlayer[i].reguler = true;
			}
			else
			{
				aPlayer[i].reguler = false;
			}
			// Each skill goes through RollSkill, which clamps the draw to at least 3, and then
			// adds 1, so no player skill falls below 4. For example, a raw draw of 1 becomes 3 and
			// then 4, and a draw of 10 stays 10 and becomes 11.
			aPlayer[i].speed = RollSkill(data.speed) + 1;       // SPEED
			aPlayer[i].stumina = RollSkill(data.stumina) + 1;     // STUMINA
			aPlayer[i].teqnic = RollSkill(data.teqnic) + 1;      // TEQUNIC
			aPlayer[i].shoot = RollSkill(data.shoot) + 1;       // SHOOTING
			aPlayer[i].pass = RollSkill(data.pass) + 1;        // PASSING
			aPlayer[i].feint = RollSkill(data.feint) + 1;       // FEINTING
			aPlayer[i].tkkle = RollSkill(data.tkkle) + 1;       // TACKLE
			aPlayer[i].keep = RollSkill(data.keep) + 1;        // GOAL KEEP
			aPlayer[i].rahu = RollSkill(data.rahu) + 1;        // RAHUTU
			// Rank uses the plain range roll on the team's rand with no clamp. A player's value is
			// therefore 1 plus whatever Geometry.Random returns for that team value.
			aPlayer[i].rand = RollRange(data.rand) + 1;        // MY RANK
			// Type, star and hissatu ignore the team and use a fixed range of 10 plus 1.
			aPlayer[i].type = RollRange(10) + 1;        // MY TYPE
			aPlayer[i].star = RollRange(10) + 1;        // MY STAR
			aPlayer[i].hissatu = RollRange(10) + 1;     // HISSATU
		}
		// Returns the new array. Callers that need names must still pass players through
		// ApplyPlayerNames, which needs a ten-element array.
		return (aPlayer);
	}
	/// <summary>
	/// Writes name and name2 into the first ten entries of aData for team numbers 1 through 32. It
	/// changes the array in place and returns the same reference. aData must hold at least ten
	/// non-null PlayerData entries, or indexing fails. A team number outside 1 to 32 matches no
	/// branch, and the array comes back untouched.
	/// </summary>
	public PlayerData[] ApplyPlayerNames(int teamNo, PlayerData[] aData)
	{
		// The team checks are separate if statements rather than else-if, but they test distinct
		// constants, so at most one block runs per call.
		if (teamNo == 1)
		{
			aData[0].name = "Team1_P5"; aData[0].name2 = "Team1_P5_U";
			aData[1].name = "Team1_P10"; aData[1].name2 = "Team1_P10_U";
			aData[2].name = "Team1_P2"; aData[2].name2 = "Team1_P2_U";
			aData[3].name = "Team1_P3"; aData[3].name2 = "Team1_P3_U";
			aData[4].name = "Team1_P1"; aData[4].name2 = "Team1_P1_U";
			aData[5].name = "Team1_P4"; aData[5].name2 = "Team1_P4_U";
			aData[6].name = "Team1_P8"; aData[6].name2 = "Team1_P8_U";
			aData[7].name = "Team1_P9"; aData[7].name2 = "Team1_P9_U";
			aData[8].name = "Team1_P43"; aData[8].name2 = "Team1_P43_U";
			aData[9].name = "Team1_P69"; aData[9].name2 = "Team1_P69_U";
		}
		if (teamNo == 2)
		{
			aData[0].name = "Team2_P3"; aData[0].name2 = "Team2_P3_U";
			aData[1].name = "Team1_P4"; aData[1].name2 = "Team2_P9_U";
			aData[2].name = "Team2_P8"; aData[2].name2 = "Team2_P8_U";
			aData[3].name = "Team2_P10"; aData[3].name2 = "Team2_P1_U";
			aData[4].name = "Team2_P2"; aData[4].name2 = "Team2_P12_U";
			aData[5].name = "Team2_P4"; aData[5].name2 = "Team2_P3_U";
			aData[6].name = "Team2_P5"; aData[6].name2 = "Team2_P5_U";
			aData[7].name = "Team2_P11"; aData[7].name2 = "Team2_P13_U";
			aData[8].name = "Team2_P7"; aData[8].name2 = "Team2_P4_U";
			aData[9].name = "Team2_P9"; aData[9].name2 = "Team2_P6_U";
		}
		if (teamNo == 3)
		{
			aData[0].name = "Team3_P6"; aData[0].name2 = "Team3_P6_U";
			aData[1].name = "Team3_P1"; aData[1].name2 = "Team3_P9_U";
			aData[2].name = "Team3_P9"; aData[2].name2 = "Team3_P2_U";
			aData[3].name = "Team3_P7"; aData[3].name2 = "Team3_P1_U";
			aData[4].name = "Team3_P2"; aData[4].name2 = "Team3_P12_U";
			aData[5].name = "Team3_P12"; aData[5].name2 = "Team3_P5_U";
			aData[6].name = "Team3_P1"; aData[6].name2 = "Team3_P3_U";
			aData[7].name = "Team3_P10"; aData[7].name2 = "Team3_P7_U";
			aData[8].name = "Team3_P11"; aData[8].name2 = "Team3_P11_U";
			aData[9].name = "Team3_P10"; aData[9].name2 = "Team3_711_U";
		}
		if (teamNo == 4)
		{
			aData[0].name = "Team4_P8"; aData[0].name2 = "Team4_P8_U";
			aData[1].name = "Team4_P10"; aData[1].name2 = "Team4_P10_U";
			aData[2].name = "Team4_P12"; aData[2].name2 = "Team4_P12_U";
			aData[3].name = "Team4_P5"; aData[3].name2 = "Team4_P5_U";
			aData[4].name = "Team4_P11"; aData[4].name2 = "Team4_P11_U";
			aData[5].name = "Team4_P67"; aData[5].name2 = "Team4_P67_U";
			aData[6].name = "Team4_P9"; aData[6].name2 = "Team4_P9_U";
			aData[7].name = "Team4_P7"; aData[7].name2 = "Team4_P3_U";
			aData[8].name = "Team4_P1"; aData[8].name2 = "Team4_P1_U";
			aData[9].name = "Team4_P23"; aData[9].name2 = "Team4_P23_U";
		}
		if (teamNo == 5)
		{
			aData[0].name = "Team5_P11"; aData[0].name2 = "Team5_P11_U";
			aData[1].name = "Team5_P1"; aData[1].name2 = "Team5_P1_U";
			aData[2].name = "Team5_P5"; aData[2].name2 = "Team5_P5_U";
			aData[3].name = "Team5_P7"; aData[3].name2 = "Team5_P7_U";
			aData[4].name = "Team5_P6"; aData[4].name2 = "Team5_P6_U";
			aData[5].name = "Team5_P3"; aData[5].name2 = "Team5_P3_U";
			aData[6].name = "Team5_P9"; aData[6].name2 = "Team5_P9_U";
			aData[7].name = "Team5_P10"; aData[7].name2 = "Team5_P10_U";
			aData[8].name = "Team5_P8"; aData[8].name2 = "Team5_P2_U";
			aData[9].name = "Team5_P4"; aData[9].name2 = "Team5_P4_U";
		}
		if (teamNo == 6)
		{
			aData[0].name = "Team6_P4"; aData[0].name2 = "Team6_P4_U";
			aData[1].name = "Team6_P7"; aData[1].name2 = "Team6_P7_U";
			aData[2].name = "Team6_P10"; aData[2].name2 = "Team6_P10_U";
			aData[3].name = "Team6_P1"; aData[3].name2 = "Team6_P1_U";
			aData[4].name = "Team6_P3"; aData[4].name2 = "Team6_P3_U";
			aData[5].name = "Team6_P2"; aData[5].name2 = "Team6_P2_U";
			aData[6].name = "Team6_P9"; aData[6].name2 = "Team6_P9_U";
			aData[7].name = "Team6_P11"; aData[7].name2 = "Team6_P11_U";
			aData[8].name = "Team6_P8"; aData[8].name2 = "Team6_P8_U";
			aData[9].name = "Team6_P12"; aData[9].name2 = "Team6_P12_U";
		}
		if (teamNo == 7)
		{
			aData[0].name = "Team7_P12"; aData[0].name2 = "Team7_P12_U";
			aData[1].name = "Team7_P11"; aData[1].name2 = "Team7_P11_U";
			aData[2].name = "Team7_P3"; aData[2].name2 = "Team7_P3_U";
			aData[3].name = "Team7_P2"; aData[3].name2 = "Team7_P2_U";
			aData[4].name = "Team7_P11"; aData[4].name2 = "Team7_P11_U";
			aData[5].name = "Team7_P9"; aData[5].name2 = "Team7_P9_U";
			aData[6].name = "Team7_P4"; aData[6].name2 = "Team7_P4_U";
			aData[7].name = "Team7_P5"; aData[7].name2 = "Team7_P5_U";
			aData[8].name = "Team7_P6"; aData[8].name2 = "Team7_P6_U";
			aData[9].name = "Team7_P7"; aData[9].name2 = "Team7_P7_U";
		}
		if (teamNo == 8)
		{
			aData[0].name = "Team8_P12"; aData[0].name2 = "Team8_P12_U";
			aData[1].name = "Team8_P7"; aData[1].name2 = "Team8_P7_U";
			aData[2].name = "Team8_P9"; aData[2].name2 = "Team8_P9_U";
			aData[3].name = "Team8_P3"; aData[3].name2 = "Team8_P3_U";
			aData[4].name = "Team8_P9"; aData[4].name2 = "Team8_P9_U";
			aData[5].name = "Team8_P5"; aData[5].name2 = "Team8_P5_U";
			aData[6].name = "Team8_P7"; aData[6].name2 = "Team8_P7_U";
			aData[7].name = "Team8_P12"; aData[7].name2 = "Team8_P12_U";
			aData[8].name = "Team8_P8"; aData[8].name2 = "Team8_P8_U";
			aData[9].name = "Team8_P2"; aData[9].name2 = "Team8_P2_U";
		}
		if (teamNo == 9)
		{
			aData[0].name = "Team9_P2"; aData[0].name2 = "Team9_P2_U";
			aData[1].name = "Team9_P6"; aData[1].name2 = "Team9_P6_U";
			aData[2].name = "Team9_P1"; aData[2].name2 = "Team9_P1_U";
			aData[3].name = "Team9_P3"; aData[3].name2 = "Team9_P3_U";
			aData[4].name = "Team9_P4"; aData[4].name2 = "Team9_P4_U";
			aData[5].name = "Team9_P5"; aData[5].name2 = "Team9_P5_U";
			aData[6].name = "Team9_P9"; aData[6].name2 = "Team9_P9_U";
			aData[7].name = "Team9_P7"; aData[7].name2 = "Team9_P7_U";
			aData[8].name = "Team9_P8"; aData[8].name2 = "Team9_P8_U";
			aData[9].name = "Team9_P4"; aData[9].name2 = "Team9_P4_U";
		}
		if (teamNo == 10)
		{
			aData[0].name = "Team10_P1"; aData[0].name2 = "Team10_P1_U";
			aData[1].name = "Team10_P11"; aData[1].name2 = "Team10_P11_U";
			aData[2].name = "Team10_P4"; aData[2].name2 = "Team10_P4_U";
			aData[3].name = "Team10_P3"; aData[3].name2 = "Team10_P3_U";
			aData[4].name = "Team10_P12"; aData[4].name2 = "Team10_P12_U";
			aData[5].name = "Team10_P31"; aData[5].name2 = "Team10_P31_U";
			aData[6].name = "Team10_P7"; aData[6].name2 = "Team10_P7_U";
			aData[7].name = "Team10_P5"; aData[7].name2 = "Team10_P5_U";
			aData[8].name = "Team10_P9"; aData[8].name2 = "Team10_P9_U";
			aData[9].name = "Team10_P10"; aData[9].name2 = "Team10_P10_U";
		}
		if (teamNo == 11)
		{
			aData[0].name = "Team11_P6"; aData[0].name2 = "Team11_P6_U";
			aData[1].name = "Team11_P1"; aData[1].name2 = "Team11_P1_U";
			aData[2].name = "Team11_P2"; aData[2].name2 = "Team11_P2_U";
			aData[3].name = "Team11_P4"; aData[3].name2 = "Team11_P4_U";
			aData[4].name = "Team11_P9"; aData[4].name2 = "Team11_P9_U";
			aData[5].name = "Team11_P25"; aData[5].name2 = "Team11_P25_U";
			aData[6].name = "Team11_P10"; aData[6].name2 = "Team11_P10_U";
			aData[7].name = "Team11_P3"; aData[7].name2 = "Team11_P3_U";
			aData[8].name = "Team11_P8"; aData[8].name2 = "Team11_P8_U";
			aData[9].name = "Team11_P9"; aData[9].name2 = "Team11_P712_U";
		}
		if (teamNo == 12)
		{
			aData[0].name = "Team12_P7"; aData[0].name2 = "Team12_P7_U";
			aData[1].name = "Team12_P6"; aData[1].name2 = "Team12_P6_U";
			aData[2].name = "Team12_P2"; aData[2].name2 = "Team12_P2_U";
			aData[3].name = "Team12_P1"; aData[3].name2 = "Team12_P1_U";
			aData[4].name = "Team12_P11"; aData[4].name2 = "Team12_P11_U";
			aData[5].name = "Team12_P9"; aData[5].name2 = "Team12_P9_U";
			aData[6].name = "Team12_P5"; aData[6].name2 = "Team12_P5_U";
			aData[7].name = "Team12_P2"; aData[7].name2 = "Team12_P2_U";
			aData[8].name = "Team12_P3"; aData[8].name2 = "Team12_P3_U";
			aData[9].name = "Team12_P10"; aData[9].name2 = "Team12_P10_U";
		}
		if (teamNo == 13)
		{
			aData[0].name = "Team13_P4"; aData[0].name2 = "Team13_P4_U";
			aData[1].name = "Team13_P6"; aData[1].name2 = "Team13_P6_U";
			aData[2].name = "Team13_P5"; aData[2].name2 = "Team13_P5_U";
			aData[3].name = "Team13_P7"; aData[3].name2 = "Team13_P7_U";
			aData[4].name = "Team13_P8"; aData[4].name2 = "Team13_P9_U";
			aData[5].name = "Team13_P1"; aData[5].name2 = "Team13_P1_U";
			aData[6].name = "Team13_P3"; aData[6].name2 = "Team13_P3_U";
			aData[7].name = "Team13_P7"; aData[7].name2 = "Team13_P7_U";
			aData[8].name = "Team13_P1"; aData[8].name2 = "Team13_P1_U";
			aData[9].name = "Team13_P9"; aData[9].name2 = "Team13_P9_U";
		}
		if (teamNo == 14)
		{
			aData[0].name = "Team14_P3"; aData[0].name2 = "Team14_P3_U";
			aData[1].name = "Team14_P1"; aData[1].name2 = "Team14_P1_U";
			aData[2].name = "Team14_P2"; aData[2].name2 = "Team14_P2_U";
			aData[3].name = "Team14_P1"; aData[3].name2 = "Team14_P1_U";
			aData[4].name = "Team14_P4"; aData[4].name2 = "Team14_P4_U";
			aData[5].name = "Team14_P4"; aData[5].name2 = "Team14_P4_U";
			aData[6].name = "Team14_P1"; aData[6].name2 = "Team14_P1_U";
			aData[7].name = "Team14_P7"; aData[7].name2 = "Team14_P7_U";
			aData[8].name = "Team14_P7"; aData[8].name2 = "Team14_P7_U";
			aData[9].name = "Team14_P9"; aData[9].name2 = "Team14_P9_U";
		}
		if (teamNo == 15)
		{
			aData[0].name = "Team15_P4"; aData[0].name2 = "Team15_P4_U";
			aData[1].name = "Team15_P3"; aData[1].name2 = "Team15_P3_U";
			aData[2].name = "Team15_P2"; aData[2].name2 = "Team15_P2_U";
			aData[3].name = "Team15_P12"; aData[3].name2 = "Team15_P12_U";
			aData[4].name = "Team15_P4"; aData[4].name2 = "Team15_P4_U";
			aData[5].name = "Team15_P5"; aData[5].name2 = "Team15_P5_U";
			aData[6].name = "Team15_P6"; aData[6].name2 = "Team15_P6_U";
			aData[7].name = "Team15_P1"; aData[7].name2 = "Team15_P1_U";
			aData[8].name = "Team15_P6"; aData[8].name2 = "Team15_P6_U";
			aData[9].name = "Team15_P9"; aData[9].name2 = "Team15_P9_U";
		}
		if (teamNo == 16)
		{
			aData[0].name = "Team16_P5"; aData[0].name2 = "Team16_P5_U";
			aData[1].name = "Team16_P8"; aData[1].name2 = "Team16_P8_U";
			aData[2].name = "Team16_P10"; aData[2].name2 = "Team16_P10_U";
			aData[3].name = "Team16_P3"; aData[3].name2 = "Team16_P3_U";
			aData[4].name = "Team16_P7"; aData[4].name2 = "Team16_P7_U";
			aData[5].name = "Team16_P6"; aData[5].name2 = "Team16_P6_U";
			aData[6].name = "Team16_P9"; aData[6].name2 = "Team16_P9_U";
			aData[7].name = "Team16_P5"; aData[7].name2 = "Team16_P5_U";
			aData[8].name = "Team16_P2"; aData[8].name2 = "Team16_P2_U";
			aData[9].name = "Team16_P9"; aData[9].name2 = "Team16_P9_U";
		}
		if (teamNo == 17)
		{
			aData[0].name = "Team17_P1"; aData[0].name2 = "Team17_P1_U";
			aData[1].name = "Team17_P4"; aData[1].name2 = "Team17_P4_U";
			aData[2].name = "Team17_P2"; aData[2].name2 = "Team17_P2_U";
			aData[3].name = "Team17_P9"; aData[3].name2 = "Team17_P9_U";
			aData[4].name = "Team17_P11"; aData[4].name2 = "Team17_P11_U";
			aData[5].name = "Team17_P5"; aData[5].name2 = "Team17_P5_U";
			aData[6].name = "Team17_P7"; aData[6].name2 = "Team17_P7_U";
			aData[7].name = "Team17_P3"; aData[7].name2 = "Team17_P3_U";
			aData[8].name = "Team17_P9"; aData[8].name2 = "Team17_P9_U";
			aData[9].name = "Team17_P10"; aData[9].name2 = "Team17_P10_U";
		}
		if (teamNo == 18)
		{
			aData[0].name = "Team18_P9"; aData[0].name2 = "Team18_P9_U";
			aData[1].name = "Team18_P6"; aData[1].name2 = "Team18_P6_U";
			aData[2].name = "Team18_P2"; aData[2].name2 = "Team18_P2_U";
			aData[3].name = "Team18_P1"; aData[3].name2 = "Team18_P1_U";
			aData[4].name = "Team18_P11"; aData[4].name2 = "Team18_P11_U";
			aData[5].name = "Team18_P5"; aData[5].name2 = "Team18_P5_U";
			aData[6].name = "Team18_P7"; aData[6].name2 = "Team18_P7_U";
			aData[7].name = "Team18_P3"; aData[7].name2 = "Team18_P3_U";
			aData[8].name = "Team18_P9"; aData[8].name2 = "Team18_P9_U";
			aData[9].name = "Team18_P10"; aData[9].name2 = "Team18_P10_U";
		}
		if (teamNo == 19)
		{
			aData[0].name = "Team19_P11"; aData[0].name2 = "Team19_P11_U";
			aData[1].name = "Team19_P6"; aData[1].name2 = "Team19_P6_U";
			aData[2].name = "Team19_P5"; aData[2].name2 = "Team19_P5_U";
			aData[3].name = "Team19_P4"; aData[3].name2 = "Team19_P4_U";
			aData[4].name = "Team19_P3"; aData[4].name2 = "Team19_P3_U";
			aData[5].name = "Team19_P7"; aData[5].name2 = "Team19_P7_U";
			aData[6].name = "Team19_P1"; aData[6].name2 = "Team19_P1_U";
			aData[7].name = "Team19_P9"; aData[7].name2 = "Team19_P9_U";
			aData[8].name = "Team19_P5"; aData[8].name2 = "Team19_P5_U";
			aData[9].name = "Team19_P1"; aData[9].name2 = "Team19_P1_U";
		}
		if (teamNo == 20)
		{
			aData[0].name = "Team20_P9"; aData[0].name2 = "Team20_P9_U";
			aData[1].name = "Team20_P11"; aData[1].name2 = "Team20_P11_U";
			aData[2].name = "Team20_P10"; aData[2].name2 = "Team20_P10_U";
			aData[3].name = "Team20_P6"; aData[3].name2 = "Team20_P6_U";
			aData[4].name = "Team2_P2"; aData[4].name2 = "Team2_P12_U";
			aData[5].name = "Team20_P9"; aData[5].name2 = "Team20_P9_U";
			aData[6].name = "Team20_P5"; aData[6].name2 = "Team20_P5_U";
			aData[7].name = "Team9_P6"; aData[7].name2 = "Team9_P6_U";
			aData[8].name = "Team20_P8"; aData[8].name2 = "Team20_P8_U";
			aData[9].name = "Team20_P13"; aData[9].name2 = "Team20_P13_U";
		}
		if (teamNo == 21)
		{
			aData[0].name = "Team21_P9"; aData[0].name2 = "Team21_P9_U";
			aData[1].name = "Team21_P12"; aData[1].name2 = "Team21_P12_U";
			aData[2].name = "Team21_P10"; aData[2].name2 = "Team21_P10_U";
			aData[3].name = "Team21_P11"; aData[3].name2 = "Team21_P11_U";
			aData[4].name = "Team21_P1"; aData[4].name2 = "Team21_P1_U";
			aData[5].name = "Team21_P6"; aData[5].name2 = "Team21_P6_U";
			aData[6].name = "Team21_P13"; aData[6].name2 = "Team21_P13_U";
			aData[7].name = "Team9_P6"; aData[7].name2 = "Team21_P7_U";
			aData[8].name = "Team21_P3"; aData[8].name2 = "Team21_P3_U";
			aData[9].name = "Team21_P8"; aData[9].name2 = "Team21_P8_U";
		}
		if (teamNo == 22)
		{
			aData[0].name = "Team22_P11"; aData[0].name2 = "Team22_P11_U";
			aData[1].name = "Team22_P8"; aData[1].name2 = "Team22_P8_U";
			aData[2].name = "Team22_P7"; aData[2].name2 = "Team22_P7_U";
			aData[3].name = "Team22_P6"; aData[3].name2 = "Team22_P6_U";
			aData[4].name = "Team22_P12"; aData[4].name2 = "Team22_P12_U";
			aData[5].name = "Team22_P10"; aData[5].name2 = "Team22_P10_U";
			aData[6].name = "Team22_P9"; aData[6].name2 = "Team22_P9_U";
			aData[7].name = "Team22_P8"; aData[7].name2 = "Team22_P8_U";
			aData[8].name = "Team22_P2"; aData[8].name2 = "Team22_P2_U";
			aData[9].name = "Team22_P3"; aData[9].name2 = "Team22_P3_U";
		}
		if (teamNo == 23)
		{
			aData[0].name = "Team23_P10"; aData[0].name2 = "Team23_P10_U";
			aData[1].name = "Team23_P12"; aData[1].name2 = "Team23_P12_U";
			aData[2].name = "Team23_P11"; aData[2].name2 = "Team23_P11_U";
			aData[3].name = "Team22_P7"; aData[3].name2 = "Team22_P7_U";
			aData[4].name = "Team23_P3"; aData[4].name2 = "Team23_P3_U";
			aData[5].name = "Team23_P4"; aData[5].name2 = "Team23_P4_U";
			aData[6].name = "Team23_P6"; aData[6].name2 = "Team23_P6_U";
			aData[7].name = "Team23_P8"; aData[7].name2 = "Team23_P8_U";
			aData[8].name = "Team23_P9"; aData[8].name2 = "Team23_P9_U";
			aData[9].name = "Team23_P9"; aData[9].name2 = "Team23_P9_U";
		}
		if (teamNo == 24)
		{
			aData[0].name = "Team24_P1"; aData[0].name2 = "Team24_P1_U";
			aData[1].name = "Team24_P6"; aData[1].name2 = "Team24_P6_U";
			aData[2].name = "Team24_P5"; aData[2].name2 = "Team24_P5_U";
			aData[3].name = "Team24_P2"; aData[3].name2 = "Team24_P2_U";
			aData[4].name = "Team24_P7"; aData[4].name2 = "Team24_P7_U";
			aData[5].name = "Team24_P10"; aData[5].name2 = "Team24_P10_U";
			aData[6].name = "Team24_P9"; aData[6].name2 = "Team24_P9_U";
			aData[7].name = "Team24_P8"; aData[7].name2 = "Team24_P8_U";
			aData[8].name = "Team24_P12"; aData[8].name2 = "Team24_P12_U";
			aData[9].name = "Team24_P3"; aData[9].name2 = "Team24_P3_U";
		}
		if (teamNo == 25)
		{
			aData[0].name = "Team1_P4"; aData[0].name2 = "Team2_P9_U";
			aData[1].name = "Team25_P9"; aData[1].name2 = "Team25_P9_U";
			aData[2].name = "Team25_P3"; aData[2].name2 = "Team25_P3_U";
			aData[3].name = "Team25_P9"; aData[3].name2 = "Team25_P9_U";
			aData[4].name = "Team25_P2"; aData[4].name2 = "Team25_P2_U";
			aData[5].name = "Team25_P5"; aData[5].name2 = "Team25_P5_U";
			aData[6].name = "Team25_P6"; aData[6].name2 = "Team25_P6_U";
			aData[7].name = "Team25_P10"; aData[7].name2 = "Team25_P10_U";
			aData[8].name = "Team25_P8"; aData[8].name2 = "Team25_P8_U";
			aData[9].name = "Team25_P9"; aData[9].name2 = "Team25_P9_U";
		}
		if (teamNo == 26)
		{
			aData[0].name = "Team26_P12"; aData[0].name2 = "Team26_P12_U";
			aData[1].name = "Team26_P8"; aData[1].name2 = "Team26_P8_U";
			aData[2].name = "Team26_P9"; aData[2].name2 = "Team26_P9_U";
			aData[3].name = "Team26_P1"; aData[3].name2 = "Team26_P1_U";
			aData[4].name = "Team26_P10"; aData[4].name2 = "Team26_P10_U";
			aData[5].name = "Team26_P8"; aData[5].name2 = "Team26_P8_U";
			aData[6].name = "Team26_P6"; aData[6].name2 = "Team26_P6_U";
			aData[7].name = "Team26_P7"; aData[7].name2 = "Team26_P7_U";
			aData[8].name = "Team26_P3"; aData[8].name2 = "Team26_P3_U";
			aData[9].name = "Team26_P2"; aData[9].name2 = "Team26_P2_U";
		}
		if (teamNo == 27)
		{
			aData[0].name = "Team27_P3"; aData[0].name2 = "Team27_P3_U";
			aData[1].name = "Team27_P7"; aData[1].name2 = "Team27_P7_U";
			aData[2].name = "Team27_P9"; aData[2].name2 = "Team27_P9_U";
			aData[3].name = "Team27_P12"; aData[3].name2 = "Team27_P12_U";
			aData[4].name = "Team27_P2"; aData[4].name2 = "Team27_P2_U";
			aData[5].name = "Team27_P1"; aData[5].name2 = "Team27_P1_U";
			aData[6].name = "Team27_P3"; aData[6].name2 = "Team27_P3_U";
			aData[7].name = "Team27_P4"; aData[7].name2 = "Team27_P4_U";
			aData[8].name = "Team27_P5"; aData[8].name2 = "Team27_P5_U";
			aData[9].name = "Team27_P10"; aData[9].name2 = "Team27_P10_U";
		}
		if (teamNo == 28)
		{
			aData[0].name = "Team28_P11"; aData[0].name2 = "Team28_P11_U";
			aData[1].name = "Team28_P7"; aData[1].name2 = "Team28_P7_U";
			aData[2].name = "Team28_P7"; aData[2].name2 = "Team28_P7_U";
			aData[3].name = "Team2_P8"; aData[3].name2 = "Team2_P8_U";
			aData[4].name = "Team28_P10"; aData[4].name2 = "Team28_P10_U";
			aData[5].name = "Team28_P1"; aData[5].name2 = "Team28_P1_U";
			aData[6].name = "Team28_P3"; aData[6].name2 = "Team28_P3_U";
			aData[7].name = "Team28_P8"; aData[7].name2 = "Team28_P8_U";
			aData[8].name = "Team28_P1"; aData[8].name2 = "Team28_P1_U";
			aData[9].name = "Team28_P10"; aData[9].name2 = "Team28_P10_U";
		}
		if (teamNo == 29)
		{
			aData[0].name = "Team29_P11"; aData[0].name2 = "Team29_P11_U";
			aData[1].name = "Team29_P1"; aData[1].name2 = "Team29_P1_U";
			aData[2].name = "Team29_P2"; aData[2].name2 = "Team29_P2_U";
			aData[3].name = "Team29_P3"; aData[3].name2 = "Team29_P9_U";
			aData[4].name = "Team29_P2"; aData[4].name2 = "Team29_P2_U";
			aData[5].name = "Team29_P5"; aData[5].name2 = "Team29_P5_U";
			aData[6].name = "Team29_P6"; aData[6].name2 = "Team29_P6_U";
			aData[7].name = "Team29_P7"; aData[7].name2 = "Team29_P7_U";
			aData[8].name = "Team29_P8"; aData[8].name2 = "Team29_P8_U";
			aData[9].name = "Team29_P67"; aData[9].name2 = "Team29_P67_U";
		}
		if (teamNo == 30)
		{
			aData[0].name = "Team30_P66"; aData[0].name2 = "Team30_P66_U";
			aData[1].name = "Team30_P1"; aData[1].name2 = "Team30_P1_U";
			aData[2].name = "Team30_P2"; aData[2].name2 = "Team30_P2_U";
			aData[3].name = "Team30_P7"; aData[3].name2 = "Team30_P7_U";
			aData[4].name = "Team30_P3"; aData[4].name2 = "Team30_P3_U";
			aData[5].name = "Team30_P5"; aData[5].name2 = "Team30_P5_U";
			aData[6].name = "Team30_P6"; aData[6].name2 = "Team30_P6_U";
			aData[7].name = "Team30_P4"; aData[7].name2 = "Team30_P4_U";
			aData[8].name = "Team30_P8"; aData[8].name2 = "Team30_P8_U";
			aData[9].name = "Team30_P9"; aData[9].name2 = "Team30_P9_U";
		}
		if (teamNo == 31)
		{
			aData[0].name = "Team31_P9"; aData[0].name2 = "Team31_P9_U";
			aData[1].name = "Team31_P1"; aData[1].name2 = "Team31_P1_U";
			aData[2].name = "Team31_P2"; aData[2].name2 = "Team31_P2_U";
			aData[3].name = "Team31_P3"; aData[3].name2 = "Team31_P3_U";
			aData[4].name = "Team31_P4"; aData[4].name2 = "Team31_P4_U";
			aData[5].name = "Team31_P6"; aData[5].name2 = "Team31_P6_U";
			aData[6].name = "Team31_P5"; aData[6].name2 = "Team31_P5_U";
			aData[7].name = "Team31_P7"; aData[7].name2 = "Team31_P7_U";
			aData[8].name = "Team31_P5"; aData[8].name2 = "Team31_P5_U";
			aData[9].name = "Team31_P9"; aData[9].name2 = "Team31_P9_U";
		}
		if (teamNo == 32)
		{
			aData[0].name = "Team32_P10"; aData[0].name2 = "Team32_P10_U";
			aData[1].name = "Team32_P11"; aData[1].name2 = "Team32_P11_U";
			aData[2].name = "Team32_P12"; aData[2].name2 = "Team32_P12_U";
			aData[3].name = "Team32_P5"; aData[3].name2 = "Team32_P5_U";
			aData[4].name = "Team32_P9"; aData[4].name2 = "Team32_P9_U";
			aData[5].name = "Team32_P9"; aData[5].name2 = "Team32_P9_U";
			aData[6].name = "Team32_P9"; aData[6].name2 = "Team32_P9_U";
			aData[7].name = "Team32_P26"; aData[7].name2 = "Team32_P26_U";
			aData[8].name = "Team32_P8"; aData[8].name2 = "Team32_P8_U";
			aData[9].name = "Team32_P1"; aData[9].name2 = "Team32_P1_U";
		}
		// The returned reference is the caller's own array, so both the return value and the
		// original argument show the new names.
		return (aData);
	}
	/// <summary>
	/// Draws a skill value from Geometry.RandomSkill using the given base and raises any result
	/// below 3 to 3. The result is therefore never under 3, while the upper end depends entirely on
	/// Geometry.
	/// </summary>
	public int RollSkill(int rand)
	{
		int kyo = Geometry.RandomSkill(rand);
		// The floor is applied after the draw, so a low or negative draw is clamped rather than
		// retried.
		if (kyo < 3) { kyo = 3; }
		return (kyo);
	}
	/// <summary>
	/// A thin pass-through to Geometry.Random. Every range roll in this class goes through
	/// here, so this is the single place to change how ranges are drawn.
	/// </summary>
	public int RollRange(int rand)
	{
		return (Geometry.Random(rand));
	}
	/// <summary>
	/// Writes one line per player for the first five players of each of the 32 teams, 160 lines in
	/// all, to PlayerName.txt in the working directory. Each line is a running number from 1 to
	/// 160, a fixed separator literal, and the player's name2.
	/// </summary>
	public void ExportFixtures()
	{
		PlayerData[] players;
		// entity is declared outside the team loop, so the line numbers carry on across teams
		// instead of restarting at 1 for each.
		int loop, i, entity = 0;
		string str = string.Empty;
		// The false argument truncates any existing file, so each export replaces the previous
		// one. Text is encoded as Shift_JIS instead of the writer's default encoding.
		System.IO.StreamWriter sw = new System.IO.StreamWriter("PlayerName.txt", false, System.Text.Encoding.GetEncoding("Shift_JIS"));
		for (i = 0; i < 32; i++)
		{
			// A fresh ten-element array is built for each team because ApplyPlayerNames writes
			// indexes 0 to 9. Its entries are allocated first so those writes do not hit null
			// entries.
			players = new PlayerData[10];
			for (loop = 0; loop < 10; loop++) { players[loop] = new PlayerData(); }
			// Team numbers passed in are 1-based (i + 1), matching the 1 to 32 branches in
			// ApplyPlayerNames.
			players = ApplyPlayerNames(i + 1, players);
			// Only slots 0 to 4 are written out. The names placed in slots 5 to 9 are filled but
			// never exported.
			for (loop = 0; loop < 5; loop++)
			{
				// Pre-increment makes the first line number 1. For example, the first player of
				// the second team is numbered 6.
				entity++;
				// Only name2 is exported. The name field set alongside it does not reach the file.
				str = entity.ToString() + "comma_space" + players[loop].name2;
				sw.WriteLine(str);
			}
		}
		// Close flushes buffered text to disk. Lines may be lost if it is skipped, and an
		// exception earlier in the loop would leave the writer open.
		sw.Close();
	}
}
