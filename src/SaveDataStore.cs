/*
 * Reads and writes the data folder's files for teams, players, the league game state and a
 * knockout record, and keeps the latest of each in the public Teams, Players, Game and Standings
 * fields. The loaders read line-based text and pick values by line position or line prefix,
 * cutting each value out with ParseValue, ParseFlag or ParseText; the savers write the same types
 * with XmlSerializer. DataFolder is prepended to every path, so it must be set before any call.
 * GetLeague and SetLeague work on Program.Session.Game rather than this instance's Game. LoadGame
 * and LoadStandings return null on any error, while the team and player loaders let exceptions
 * through.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using BariBariFutsal;

internal sealed class SaveDataStore
{
	/// <summary>
	/// Concatenated directly in front of each file name, with no separator added.
	/// </summary>
	public string DataFolder;

	public TeamData[] Teams;

	public FutsalPlayerAi[] Players;

	public GameData Game;

	public KatinukiData Standings;

	/// <summary>
	/// Team numbers for the player files come from re-reading the team file just written, so
	/// SaveTeams must finish before LoadTeams runs.
	/// </summary>
	public void SaveAll()
	{
		FixtureBuilder builder = new FixtureBuilder();
		this.SaveTeams(builder.CreateTeams());
		TeamData[] array = this.LoadTeams();
		for (int i = 0; i < array.Length; i++)
		{
			this.SavePlayers(array[i].no, builder.CreatePlayers(array[i]));
		}
	}

	public TeamData[] LoadTeams()
	{
		// Always 32 teams; each call replaces the earlier array.
		this.Teams = new TeamData[32];
		StreamReader streamReader = new StreamReader(this.DataFolder + StringTable.arc(125150135));
		for (int i = 0; i < 32; i++)
		{
			string b = string.Empty;
			// Skips up to 18 lines until one where removing the marker string shortens the line by
			// more than one character; that line is field 0 of the block. If none matches, the
			// 18th line read is used anyway. At end of file ReadLine gives null and b.Length
			// throws.
			for (int j = 0; j < 18; j++)
			{
				b = streamReader.ReadLine();
				if (b.Length - b.Replace(StringTable.arc(125150315), string.Empty).Length > 1)
				{
					break;
				}
			}
			TeamData teamData = new TeamData();
			// Field k is the k-th line of the block counted from the matched line: 0 is no, 3 to
			// 13 are attributes, 14 to 17 are scores, and fields 1 and 2 are read but not stored.
			for (int k = 0; k < 18; k++)
			{
				if (k > 0)
				{
					b = streamReader.ReadLine();
				}
				// End of file mid-block leaves the remaining fields at their defaults, and the
				// team is still stored.
				if (b == null)
				{
					break;
				}
				if (k == 0)
				{
					teamData.no = this.ParseValue(b);
				}
				if (k == 3)
				{
					teamData.speed = this.ParseValue(b);
				}
				if (k == 4)
				{
					teamData.stumina = this.ParseValue(b);
				}
				if (k == 5)
				{
					teamData.teqnic = this.ParseValue(b);
				}
				if (k == 6)
				{
					teamData.shoot = this.ParseValue(b);
				}
				if (k == 7)
				{
					teamData.pass = this.ParseValue(b);
				}
				if (k == 8)
				{
					teamData.feint = this.ParseValue(b);
				}
				if (k == 9)
				{
					teamData.card = this.ParseValue(b);
				}
				if (k == 10)
				{
					teamData.type = this.ParseValue(b);
				}
				if (k == 11)
				{
					teamData.tkkle = this.ParseValue(b);
				}
				if (k == 12)
				{
					teamData.keep = this.ParseValue(b);
				}
				if (k == 13)
				{
					teamData.rand = this.ParseValue(b);
				}
				if (k == 14)
				{
					// Fields 14 to 17 are parsed from the whole line with Geometry.ParseInt
					// instead of the marker-delimited part that ParseValue extracts.
					teamData.rahu = Geometry.ParseInt(b);
				}
				if (k == 15)
				{
					teamData.tokuten = Geometry.ParseInt(b);
				}
				if (k == 16)
				{
					teamData.tokutenbk = Geometry.ParseInt(b);
				}
				if (k == 17)
				{
					teamData.tokutenpk = Geometry.ParseInt(b);
				}
			}
			this.Teams[i] = teamData;
		}
		streamReader.Close();
		// Names come by array position, not by teamData.no: Teams[0] gets the name for 1,
		// Teams[31] the one for 32.
		for (int l = 0; l < this.Teams.Length; l++)
		{
			this.Teams[l].name = Program.CommentaryLibrary.DescribeCategoryFourFallback(l + 1);
		}
		return this.Teams;
	}

	public void SaveTeams(TeamData[] teams)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(TeamData[]));
		// FileMode.Create replaces any existing file; the path is the same one LoadTeams reads.
		FileStream fileStream = new FileStream(this.DataFolder + StringTable.arc(125150135), FileMode.Create);
		xmlSerializer.Serialize(fileStream, teams);
		fileStream.Close();
	}

	public FutsalPlayerAi[] LoadPlayers(int teamNo)
	{
		// Five players per team file; each call replaces Players.
		this.Players = new FutsalPlayerAi[5];
		// The path is DataFolder, a prefix, the team number and a suffix, built as in SavePlayers,
		// so LoadPlayers(7) reads the file SavePlayers(7, …) wrote.
		StreamReader streamReader = new StreamReader(string.Concat(new object[]
		{
			this.DataFolder,
			StringTable.arc(125150307),
			teamNo,
			StringTable.arc(125150333)
		}));
		for (int i = 0; i < this.Players.Length; i++)
		{
			string b = string.Empty;
			// Same block search as in LoadTeams.
			for (int j = 0; j < 18; j++)
			{
				b = streamReader.ReadLine();
				if (b.Length - b.Replace(StringTable.arc(125150315), string.Empty).Length > 1)
				{
					break;
				}
			}
			PlayerData playerData = new PlayerData();
			// A player block is 46 lines; fields 0 to 4 and 32 to 45 are stored and 5 to 31 are
			// skipped.
			for (int k = 0; k < 46; k++)
			{
				if (k > 0)
				{
					b = streamReader.ReadLine();
				}
				if (b == null)
				{
					break;
				}
				if (k == 0)
				{
					playerData.no = this.ParseValue(b);
				}
				if (k == 1)
				{
					playerData.team = this.ParseValue(b);
				}
				if (k == 2)
				{
					playerData.reguler = this.ParseFlag(b);
				}
				if (k == 3)
				{
					playerData.play = this.ParseFlag(b);
				}
				if (k == 4)
				{
					playerData.position = this.ParseValue(b);
				}
				if (k == 32)
				{
					playerData.speed = this.ParseValue(b);
				}
				if (k == 33)
				{
					playerData.stumina = this.ParseValue(b);
				}
				if (k == 34)
				{
					playerData.teqnic = this.ParseValue(b);
				}
				if (k == 35)
				{
					playerData.shoot = this.ParseValue(b);
				}
				if (k == 36)
				{
					playerData.pass = this.ParseValue(b);
				}
				if (k == 37)
				{
					playerData.feint = this.ParseValue(b);
				}
				if (k == 38)
				{
					playerData.card = this.ParseValue(b);
				}
				if (k == 39)
				{
					playerData.type = this.ParseValue(b);
				}
				if (k == 40)
				{
					playerData.tkkle = this.ParseValue(b);
				}
				if (k == 41)
				{
					playerData.keep = this.ParseValue(b);
				}
				if (k == 42)
				{
					playerData.rahu = this.ParseValue(b);
				}
				if (k == 43)
				{
					playerData.rand = this.ParseValue(b);
				}
				if (k == 44)
				{
					playerData.star = this.ParseValue(b);
				}
				if (k == 45)
				{
					playerData.hissatu = this.ParseValue(b);
				}
			}
			this.Players[i] = new FutsalPlayerAi();
			this.Players[i].Data = playerData;
			// The team value read from field 1 is overwritten with the requested teamNo.
			this.Players[i].Data.team = teamNo;
			// The name is looked up by the player's own no, whereas LoadTeams uses the array
			// position.
			this.Players[i].Data.name = Program.CommentaryLibrary.DescribeCategoryFiveFallback(this.Players[i].Data.no);
		}
		streamReader.Close();
		return this.Players;
	}

	public void SavePlayers(int teamNo, PlayerData[] players)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(PlayerData[]));
		FileStream fileStream = new FileStream(string.Concat(new object[]
		{
			this.DataFolder,
			StringTable.arc(125150307),
			teamNo,
			StringTable.arc(125150333)
		}), FileMode.Create);
		xmlSerializer.Serialize(fileStream, players);
		fileStream.Close();
	}

	public int CountSaves()
	{
		string[] files = System.IO.Directory.GetFiles(this.DataFolder, StringTable.arc(125152138));
		// Counts matching files only if LoadGame also succeeds, and a successful LoadGame replaces
		// Game as a side effect. Example: three matching files but an unreadable game file give 0.
		if (files.Length != 0 && this.LoadGame(0) != null)
		{
			return files.Length;
		}
		return 0;
	}

	public string[] GetSaveFiles()
	{
		// Same pattern as CountSaves, without the load check.
		return System.IO.Directory.GetFiles(this.DataFolder, StringTable.arc(125152138));
	}

	public GameData CreateGameData()
	{
		// Replaces Game; only LeagData is filled here, from LeagueScheduler.
		this.Game = new GameData();
		this.Game.LeagData = new LeagueScheduler().CreateInitialTable();
		return this.Game;
	}

	public int ParseValue(string line)
	{
		// Example: for a line made of a key, the first marker, 12 and the second marker, the
		// result is 12.
		int index = line.IndexOf(StringTable.arc(125152154));
		// Index 0 counts as missing, so a line that starts with the first marker gives 0, as does
		// a line without it.
		if (index < 1)
		{
			return 0;
		}
		line = line.Substring(index + 1);
		// An empty value, with the second marker right after the first, or a missing second marker
		// also gives 0.
		if ((index = line.IndexOf(StringTable.arc(125150315))) < 1)
		{
			return 0;
		}
		line = line.Substring(0, index);
		return Geometry.ParseInt(line);
	}

	public bool ParseFlag(string line)
	{
		// The whole line is lower-cased and searched, so the text matches anywhere on the line,
		// key included.
		return line.ToLower().Contains(StringTable.arc(125152146));
	}

	/// <summary>
	/// Section markers advance section (0, 1, 2 → first, second, third table). Row markers advance
	/// row. Reading stops at the second row marker of the third section. The argument is not used.
	/// </summary>
	public GameData LoadGame(int slot)
	{
		GameData gameData = null;
		StreamReader streamReader = null;
		try
		{
			streamReader = new StreamReader(this.DataFolder + StringTable.arc(125152175), Encoding.UTF8);
			gameData = new GameData();
			// Fixed sizes 32, 8 and 2; a row index past them throws, and the catch turns that into
			// a null result.
			gameData.LeagData = new LeagData[32];
			gameData.LeagData2 = new LeagData[8];
			gameData.LeagData3 = new LeagData[2];
			int section = 0;
			// Field lines before a section's first row marker go to row 0; after n row markers
			// they go to row n.
			int row = 0;
			while (streamReader.Peek() >= 0)
			{
				string text = streamReader.ReadLine();
				// Lines starting with the second value marker are skipped entirely.
				if (!text.StartsWith(StringTable.arc(125150315)))
				{
					if (text.StartsWith(StringTable.arc(125152190)))
					{
						row++;
						if (section == 2 && row == 2)
						{
							break;
						}
					}
					else
					{
						if (text.StartsWith(StringTable.arc(125152201)))
						{
							section++;
							row = 0;
							continue;
						}
						// A row's fields may span several lines: the row's existing entry is
						// reused, each line sets whichever fields its tags match, and the entry is
						// written back.
						if (text.StartsWith(StringTable.arc(125152198)))
						{
							LeagData leagData = null;
							if (section == 0)
							{
								leagData = gameData.LeagData[row];
							}
							if (section == 1)
							{
								leagData = gameData.LeagData2[row];
							}
							if (section == 2)
							{
								leagData = gameData.LeagData3[row];
							}
							if (leagData == null)
							{
								leagData = new LeagData();
							}
							// Each field accepts either of two tag strings, found anywhere after
							// the first character because IndexOf must be above 0.
							if (text.IndexOf(StringTable.arc(125152208)) > 0 || text.IndexOf(StringTable.arc(125152238)) > 0)
							{
								leagData.GroupLevel = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152243)) > 0 || text.IndexOf(StringTable.arc(125152009)) > 0)
							{
								leagData.Group = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152027)) > 0 || text.IndexOf(StringTable.arc(125152017)) > 0)
							{
								leagData.teamname = this.ParseText(text);
							}
							if (text.IndexOf(StringTable.arc(125152032)) > 0 || text.IndexOf(StringTable.arc(125152062)) > 0)
							{
								leagData.teamno = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152079)) > 0 || text.IndexOf(StringTable.arc(125152069)) > 0)
							{
								leagData.gamecnt = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152085)) > 0 || text.IndexOf(StringTable.arc(125152099)) > 0)
							{
								leagData.leagcnt = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152115)) > 0 || text.IndexOf(StringTable.arc(125151881)) > 0)
							{
								leagData.katiten = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151897)) > 0 || text.IndexOf(StringTable.arc(125151895)) > 0)
							{
								leagData.win = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151907)) > 0 || text.IndexOf(StringTable.arc(125151929)) > 0)
							{
								leagData.lose = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151924)) > 0 || text.IndexOf(StringTable.arc(125151938)) > 0)
							{
								leagData.draw = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151965)) > 0 || text.IndexOf(StringTable.arc(125151979)) > 0)
							{
								leagData.sa = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151968)) > 0 || text.IndexOf(StringTable.arc(125151998)) > 0)
							{
								leagData.done = this.ParseFlag(text);
							}
							if (text.IndexOf(StringTable.arc(125151753)) > 0 || text.IndexOf(StringTable.arc(125151751)) > 0)
							{
								leagData.enemy1 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151760)) > 0 || text.IndexOf(StringTable.arc(125151790)) > 0)
							{
								leagData.tokuten1 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151805)) > 0 || text.IndexOf(StringTable.arc(125151819)) > 0)
							{
								leagData.sitten1 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151835)) > 0 || text.IndexOf(StringTable.arc(125151825)) > 0)
							{
								leagData.enemy2 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151842)) > 0 || text.IndexOf(StringTable.arc(125151864)) > 0)
							{
								leagData.tokuten2 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151631)) > 0 || text.IndexOf(StringTable.arc(125151621)) > 0)
							{
								leagData.sitten2 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151637)) > 0 || text.IndexOf(StringTable.arc(125151651)) > 0)
							{
								leagData.enemy3 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151676)) > 0 || text.IndexOf(StringTable.arc(125151690)) > 0)
							{
								leagData.tokuten3 = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125151705)) > 0 || text.IndexOf(StringTable.arc(125151703)) > 0)
							{
								leagData.sitten3 = this.ParseValue(text);
							}
							// In a section past the third the entry built here is stored nowhere,
							// so its lines have no effect.
							if (section == 0)
							{
								gameData.LeagData[row] = leagData;
							}
							if (section == 1)
							{
								gameData.LeagData2[row] = leagData;
							}
							if (section == 2)
							{
								gameData.LeagData3[row] = leagData;
							}
						}
						// Header lines reuse the first tag of GroupLevel, Group, teamname, teamno
						// and gamecnt, so the line prefix alone decides whether a value goes to a
						// row or to the game fields.
						if (text.StartsWith(StringTable.arc(125151719)))
						{
							if (text.IndexOf(StringTable.arc(125152208)) > 0 || text.IndexOf(StringTable.arc(125151741)) > 0)
							{
								gameData.Mode = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152243)) > 0 || text.IndexOf(StringTable.arc(125151496)) > 0)
							{
								gameData.Leaglevel = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152027)) > 0 || text.IndexOf(StringTable.arc(125151518)) > 0)
							{
								gameData.GoupNo = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152032)) > 0 || text.IndexOf(StringTable.arc(125151535)) > 0)
							{
								gameData.teamNo = this.ParseValue(text);
							}
							if (text.IndexOf(StringTable.arc(125152079)) > 0 || text.IndexOf(StringTable.arc(125151544)) > 0)
							{
								gameData.GameCnt = this.ParseValue(text);
							}
						}
					}
				}
			}
			streamReader.Close();
			this.Game = gameData;
		}
		catch
		{
			// On any error null comes back and Game is not updated.
			gameData = null;
			try
			{
				streamReader.Close();
			}
			catch
			{
			}
		}
		return gameData;
	}

	private string ParseText(string line)
	{
		int start = line.IndexOf(StringTable.arc(125152154));
		// As in ParseValue, a line without both markers gives nothing.
		if (start < 1)
		{
			return string.Empty;
		}
		line = line.Substring(start + 1);
		int end = line.IndexOf(StringTable.arc(125150315));
		if (end < 0)
		{
			return string.Empty;
		}
		line = line.Substring(0, end);
		return line;
	}

	public void SetGame(GameData game)
	{
		this.Game = game;
	}

	public void SaveGame()
	{
		this.SaveGameFile(0, this.Game);
	}

	public void SaveGameFile(int slot, GameData game)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(GameData));
		// The slot goes between a prefix and a suffix; SaveGame passes 0 and the current Game.
		FileStream fileStream = new FileStream(this.DataFolder + StringTable.arc(125151560) + slot.ToString() + StringTable.arc(125150333), FileMode.Create);
		xmlSerializer.Serialize(fileStream, game);
		fileStream.Close();
	}

	public LeagData[] GetCurrentLeague()
	{
		return this.GetLeague(-1);
	}

	public LeagData[] GetLeague(int stage)
	{
		LeagData[] result = null;
		if (stage > -1)
		{
			// An explicit stage picks the table directly: 3 and 2 give LeagData3 and LeagData2
			// when those are set, and any other stage, or a missing table, falls back to LeagData.
			if (stage == 3 && Program.Session.Game.LeagData3 != null)
			{
				result = Program.Session.Game.LeagData3;
			}
			else if (stage == 2 && Program.Session.Game.LeagData2 != null)
			{
				result = Program.Session.Game.LeagData2;
			}
			else
			{
				result = Program.Session.Game.LeagData;
			}
		}
		else if (Program.Session.Game.GameCnt < 3)
		{
			// Reached with a negative stage: GameCnt 0 to 2 uses LeagData, 3 to 5 LeagData2, and 6
			// or more LeagData3, which may be null. Example: GameCnt 4 returns LeagData2.
			result = Program.Session.Game.LeagData;
		}
		else if (Program.Session.Game.GameCnt < 6)
		{
			result = Program.Session.Game.LeagData2;
		}
		else
		{
			result = Program.Session.Game.LeagData3;
		}
		return result;
	}

	/// <summary>
	/// Writes into the stage table that GameCnt names, the one GetCurrentLeague reads.
	/// </summary>
	public void SetLeague(LeagData[] table)
	{
		if (Program.Session.Game.GameCnt >= 6)
		{
			Program.Session.Game.LeagData3 = table;
		}
		else if (Program.Session.Game.GameCnt >= 3)
		{
			Program.Session.Game.LeagData2 = table;
		}
		else
		{
			Program.Session.Game.LeagData = table;
		}
	}

	/// <summary>
	/// Takes group from team teamNo's own row, if teamNo is found, and ignores the passed group.
	/// It picks the same-group team with the highest points that is at least own points minus 2.
	/// Ties keep the earliest row, and teams with 0 points never qualify. Example: own 5 and
	/// others 2, 3, 7 gives 7, since 2 is below 3. Returns -1 when none qualify.
	/// </summary>
	public int FindOpponent(LeagData[] table, int group, int teamNo)
	{
		// If teamNo is not in the table, own points stay 0 and the passed group is used, so any
		// other team of that group with positive points can qualify.
		int katiten = 0;
		int bestPoints = 0;
		int result = -1;
		for (int i = 0; i < table.Length; i++)
		{
			LeagData leagData = table[i];
			if (leagData.teamno == teamNo)
			{
				katiten = leagData.katiten;
				group = leagData.Group;
				break;
			}
		}
		for (int i = 0; i < table.Length; i++)
		{
			LeagData leagData2 = table[i];
			if (leagData2.teamno != teamNo && leagData2.Group == group && bestPoints < leagData2.katiten && leagData2.katiten >= katiten - 2)
			{
				bestPoints = leagData2.katiten;
				result = leagData2.teamno;
			}
		}
		return result;
	}

	public void ResetScores()
	{
		// Needs Teams from LoadTeams; only the three score fields are cleared in memory, and
		// nothing is saved.
		for (int i = 0; i < this.Teams.Length; i++)
		{
			this.Teams[i].tokuten = 0;
			this.Teams[i].tokutenbk = 0;
			this.Teams[i].tokutenpk = 0;
		}
	}

	public int CountGameFiles()
	{
		// Counts files matching a different pattern from CountSaves and loads nothing.
		return System.IO.Directory.GetFiles(this.DataFolder, StringTable.arc(125151556)).Length;
	}

	public KatinukiData CreateStandings(int teamNo)
	{
		this.Standings = new KatinukiData();
		this.Standings.teamNo = teamNo;
		// Holds 31 opponent slots: every team number from 32 down to 1 except teamNo. For
		// teamNo = 30, the list is 32, 31, 29, … 1.
		this.Standings.Enemy = new int[31];
		this.Standings.tokuten = new int[31];
		this.Standings.tokuten_enemy = new int[31];
		int slot = 0;
		// teamNo must be 1 to 32; any other value leaves all 32 numbers to fill 31 slots, and the
		// 32nd write overflows. GameCnt and both score arrays keep their defaults, so the first
		// opponent is Enemy[0].
		for (int i = 0; i < 32; i++)
		{
			if (32 - i != teamNo)
			{
				this.Standings.Enemy[slot] = 32 - i;
				slot++;
			}
		}
		return this.Standings;
	}

	public KatinukiData LoadStandings(int slot)
	{
		KatinukiData katinukiData = null;
		// Unlike LoadGame, row advances after each value line, so the n-th value line of a section
		// fills slot n - 1.
		int section = 0;
		int row = 0;
		StreamReader streamReader = null;
		try
		{
			streamReader = new StreamReader(this.DataFolder + StringTable.arc(125151592), Encoding.UTF8);
			katinukiData = new KatinukiData();
			katinukiData.Enemy = new int[31];
			katinukiData.tokuten = new int[31];
			katinukiData.tokuten_enemy = new int[31];
			// Only the first two header lines are used: the first gives teamNo, the second
			// GameCnt; later ones are counted and ignored.
			int headerLine = 0;
			while (streamReader.Peek() >= 0)
			{
				string text = streamReader.ReadLine();
				if (!text.StartsWith(StringTable.arc(125150315)))
				{
					if (text.StartsWith(StringTable.arc(125152201)))
					{
						section++;
						row = 0;
					}
					else
					{
						if (text.StartsWith(StringTable.arc(125151603)))
						{
							if (section == 0)
							{
								// More than 31 value lines in a section throws, and the catch
								// returns null.
								katinukiData.Enemy[row] = this.ParseValue(text);
							}
							if (section == 1)
							{
								katinukiData.tokuten[row] = this.ParseValue(text);
							}
							if (section == 2)
							{
								katinukiData.tokuten_enemy[row] = this.ParseValue(text);
							}
							row++;
						}
						if (text.StartsWith(StringTable.arc(125151719)))
						{
							if (headerLine < 2)
							{
								if (headerLine == 0)
								{
									katinukiData.teamNo = this.ParseValue(text);
								}
								if (headerLine == 1)
								{
									katinukiData.GameCnt = this.ParseValue(text);
								}
							}
							headerLine++;
						}
					}
				}
			}
			streamReader.Close();
			this.Standings = katinukiData;
		}
		catch
		{
			// On any error null comes back and Standings is not updated.
			katinukiData = null;
			try
			{
				streamReader.Close();
			}
			catch
			{
			}
		}
		return katinukiData;
	}

	public void SetStandings(KatinukiData standings)
	{
		this.Standings = standings;
	}

	public void SaveStandings()
	{
		this.SaveStandingsFile(0, this.Standings);
	}

	public void SaveStandingsFile(int slot, KatinukiData standings)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(KatinukiData));
		FileStream fileStream = new FileStream(this.DataFolder + StringTable.arc(125151375) + slot.ToString() + StringTable.arc(125150333), FileMode.Create);
		xmlSerializer.Serialize(fileStream, standings);
		fileStream.Close();
	}

	public int GetNextEnemy()
	{
		// GameCnt indexes the opponent list directly: with teamNo 30 and GameCnt 2 this returns
		// 29, and a GameCnt of 31 or more throws.
		return this.Standings.Enemy[this.Standings.GameCnt];
	}

	public bool SaveFileExists(int slot)
	{
		// Same path as DeleteSaveFile, ReadTextFile and WriteTextFile: DataFolder, a prefix, the
		// slot and a suffix.
		return System.IO.File.Exists(this.DataFolder + StringTable.arc(125151391) + slot.ToString() + StringTable.arc(125150527));
	}

	public bool DeleteSaveFile(int slot)
	{
		try
		{
			// File.Delete does not throw for a missing file, so a slot with no file still gives
			// true.
			System.IO.File.Delete(this.DataFolder + StringTable.arc(125151391) + slot.ToString() + StringTable.arc(125150527));
			return true;
		}
		catch
		{
		}
		// An error from the delete gives false.
		return false;
	}

	public string ReadTextFile(int slot)
	{
		// A missing file and a read error both give an empty string.
		if (!this.SaveFileExists(slot))
		{
			return string.Empty;
		}
		string result = string.Empty;
		try
		{
			StreamReader streamReader = new StreamReader(this.DataFolder + StringTable.arc(125151391) + slot.ToString() + StringTable.arc(125150527), Encoding.UTF8);
			result = streamReader.ReadToEnd();
			streamReader.Close();
		}
		catch
		{
		}
		return result;
	}

	public void WriteTextFile(int slot, string text)
	{
		StreamWriter streamWriter = new StreamWriter(this.DataFolder + StringTable.arc(125151391) + slot.ToString() + StringTable.arc(125150527), false, Encoding.UTF8);
		// WriteLine appends a line terminator, so reading the slot back returns the text followed
		// by a newline; the file is overwritten, not appended to.
		streamWriter.WriteLine(text);
		streamWriter.Close();
	}

	/// <summary>
	/// With direction = 0, each line exactly equal to one of two marker strings is swapped for its
	/// counterpart. Any other direction swaps them back. Every other line is rewritten unchanged in the
	/// same encoding.
	/// </summary>
	public void ToggleLineMarkers(string path, int direction)
	{
		ArrayList lines = new ArrayList();
		string text;
		// All lines are read and the reader closed before the writer reopens the same path, since
		// that writer truncates the file.
		using (StreamReader streamReader = new StreamReader(path, Encoding.GetEncoding(StringTable.arc(125151394))))
		{
			while ((text = streamReader.ReadLine()) != null)
			{
				lines.Add(text);
			}
		}
		string[] array = new string[lines.Count];
		for (int i = 0; i < lines.Count; i++)
		{
			array[i] = (string)lines[i];
			if (direction == 0)
			{
				if (array[i] == StringTable.arc(125151422))
				{
					array[i] = StringTable.arc(125151432);
				}
				if (array[i] == StringTable.arc(125151450))
				{
					array[i] = StringTable.arc(125151467);
				}
			}
			else
			{
				if (array[i] == StringTable.arc(125151432))
				{
					array[i] = StringTable.arc(125151422);
				}
				if (array[i] == StringTable.arc(125151467))
				{
					array[i] = StringTable.arc(125151450);
				}
			}
		}
		// Every line, the last included, is written with the writer's line terminator, so the file
		// ends with a newline whatever it had before.
		StreamWriter streamWriter = new StreamWriter(path, false, Encoding.GetEncoding(StringTable.arc(125151394)));
		for (int i = 0; i < lines.Count; i++)
		{
			streamWriter.WriteLine(array[i]);
		}
		streamWriter.Close();
	}
}
