/*
 * Manages one side's five players around the shared Program.Ball. It places them for kick-off and
 * set pieces, finds carriers and nearest players, and settles shots, passes, dribbles and clears
 * with random rolls. Searches and per-frame updates skip players whose Data.reguler is false;
 * position 0 is the keeper and positions 1 to 4 are outfield roles. Placement writes mirrored
 * coordinates: side 0 negates x values and side 1 negates z values. SetFieldPositions derives zk2
 * from the zk that SetDefensiveZones writes. ChoosePassTarget fills activePlayer and passTarget,
 * which TryShot, TryPass, TryDribble, TryClear and the number getters then read.
 */
using BariBariFutsal;
internal sealed class Team
{
	/// <summary>
	/// The squadSize initializer runs before this body, so the array has five empty slots until
	/// AssignPlayers fills them; almost every other method dereferences players[i].
	/// </summary>
	public Team()
	{
		this.players = new FutsalPlayerAi[this.squadSize];
		this.isHome = false;
		this.isPaused = false;
		// RecordValue writes here without a bound check, so a 101st value throws
		// IndexOutOfRangeException.
		this.valueLog = new int[100];
		this.logCount = 0;
	}
	public void SetData(BariBariFutsal.TeamData value)
	{
		this.data = value;
	}
	public int GetTeamNo()
	{
		return this.data.no;
	}
	public FutsalPlayerAi FindActiveRegular()
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			// Returns a regular only when it is the very instance held in Program.Ball.Target; if Target
			// belongs to the other team this returns null.
			if (this.players[i].Data.reguler && this.players[i] == Program.Ball.Target)
			{
				return this.players[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Linear scan with 10000 as the starting best, so a player at 10000 or more is never returned,
	/// and null comes back when there are no regulars. On a tie the earlier slot wins because the
	/// test is strict.
	/// </summary>
	public FutsalPlayerAi FindNearestRegular()
	{
		float distance = 10000f;
		float bestDistance = 10000f;
		FutsalPlayerAi result = null;
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler)
			{
				distance = this.players[i].DistanceToBall();
				if (bestDistance > distance)
				{
					result = this.players[i];
					bestDistance = distance;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Same scan as FindNearestRegular, but it skips the keeper and ranks outfield regulars by
	/// DistanceToOpponentGoal instead of by distance to the ball.
	/// </summary>
	public FutsalPlayerAi FindNearestOutfield()
	{
		float distance = 10000f;
		float bestDistance = 10000f;
		FutsalPlayerAi result = null;
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.position > 0)
			{
				distance = this.players[i].DistanceToOpponentGoal();
				if (bestDistance > distance)
				{
					result = this.players[i];
					bestDistance = distance;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Adds a strict cut-off: a player exactly at range is excluded, and the result is null when
	/// every outfield regular is at range or beyond.
	/// </summary>
	public FutsalPlayerAi FindOutfieldWithinRange(float range)
	{
		float distance = 10000f;
		float bestDistance = 10000f;
		FutsalPlayerAi result = null;
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.position > 0)
			{
				distance = this.players[i].DistanceToOpponentGoal();
				if (bestDistance > distance && distance < range)
				{
					result = this.players[i];
					bestDistance = distance;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Identical to FindOutfieldWithinRange except that distance comes from DistanceToOwnGoal.
	/// </summary>
	public FutsalPlayerAi FindOutfieldWithinRangeAlt(float range)
	{
		float distance = 10000f;
		float bestDistance = 10000f;
		FutsalPlayerAi result = null;
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.position > 0)
			{
				distance = this.players[i].DistanceToOwnGoal();
				if (bestDistance > distance && distance < range)
				{
					result = this.players[i];
					bestDistance = distance;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Kick-off layout. Spots are written unflipped, with GoalX -20: keeper at x 19, positions 1
	/// and 2 at x 10 and z ±5, positions 3 and 4 at x 5 and z ±7. Side 0 then negates x and GoalX,
	/// while side 1 negates the z family instead. Both cooldowns are reset for every player,
	/// regular or not.
	/// </summary>
	public void SetFieldPositions(int side)
	{
		this.sideOfField = side;
		for (int i = 0; i < this.players.Length; i++)
		{
			BariBariFutsal.PlayerData playerData = this.players[i].Data;
			this.players[i].ActionCooldown = 0;
			this.players[i].ChallengeCooldown = 0;
			if (playerData.reguler)
			{
				// goalDepth 20 gives GoalX -20 before the side flip; xl, xr, MyGoalX, xk2 and
				// GoalX2 are all derived from it below.
				playerData.GoalX = -FieldConstants.goalDepth;
				if (playerData.position == 0)
				{
					playerData.z = 0f;
					playerData.x = 19f;
				}
				if (playerData.position == 1)
				{
					playerData.z = 5f;
					playerData.x = 10f;
				}
				if (playerData.position == 2)
				{
					playerData.z = -5f;
					playerData.x = 10f;
				}
				if (playerData.position == 3)
				{
					playerData.z = 7f;
					playerData.x = 5f;
					// When CompareTeam reports mode 2 for this team, this player starts on the centre spot
					// and is passed to Assign.
					if (Program.Ball.CompareTeam(this.data.no) == 2)
					{
						Program.Ball.Assign(this.players[i]);
						playerData.z = 0f;
						playerData.x = 0f;
					}
				}
				if (playerData.position == 4)
				{
					playerData.z = -7f;
					playerData.x = 5f;
					// The partner of the centre player stands on the centre line at z 4, or at z
					// -4 after the side-1 flip.
					if (Program.Ball.CompareTeam(this.data.no) == 2)
					{
						playerData.z = 4f;
						playerData.x = 0f;
					}
				}
				playerData.zl = -7f;
				playerData.zr = 7f;
				if (this.sideOfField == 0)
				{
					playerData.x = -playerData.x;
					playerData.GoalX = -playerData.GoalX;
				}
				// These are computed after the side-0 flip, so for side 0 GoalX is 20, MyGoalX is
				// -20, and x0 keeps the flipped start x.
				playerData.xl = playerData.GoalX;
				playerData.xr = playerData.GoalX;
				playerData.x0 = playerData.x;
				playerData.y0 = playerData.y;
				playerData.z0 = playerData.z;
				playerData.MyGoalX = -playerData.GoalX;
				// Clears any move offset left by SetMoveByPosition.
				playerData.xm = 0f;
				playerData.ym = 0f;
				playerData.zm = 0f;
				// Worked for side 0 (GoalX 20): positions 1 and 2 get xk2 10, positions 3 and 4
				// get xk2 16, and GoalX2 is 18. zk2 is a third of whatever zk holds; the keeper's
				// xk2 is not touched.
				if (playerData.position == 1 || playerData.position == 2)
				{
					playerData.xk2 = playerData.GoalX * 5f / 10f;
					playerData.zk2 = playerData.zk / 3f;
				}
				if (playerData.position == 3 || playerData.position == 4)
				{
					playerData.xk2 = playerData.GoalX * 8f / 10f;
					playerData.zk2 = playerData.zk / 3f;
				}
				playerData.GoalX2 = playerData.GoalX * 9f / 10f;
				// zk is negated in place, so two side-1 calls in a row without SetDefensiveZones
				// between them restore its sign, and a later SetDefensiveZones call overwrites the
				// negation.
				if (this.sideOfField == 1)
				{
					playerData.z = -playerData.z;
					playerData.zl = -playerData.zl;
					playerData.zr = -playerData.zr;
					playerData.zk = -playerData.zk;
					playerData.zk2 = -playerData.zk2;
					playerData.zs = -playerData.zs;
					playerData.z0 = -playerData.z0;
				}
			}
		}
	}
	/// <summary>
	/// Zone targets for each regular: keeper xk 20; positions 1 and 2 at xk 0 with zk ±5; positions
	/// 3 and 4 at xk -18 with zk ±7. Only side 0 negates xk; zk is left for SetFieldPositions to
	/// mirror on side 1.
	/// </summary>
	public void SetDefensiveZones(int side)
	{
		this.sideOfField = side;
		for (int i = 0; i < this.players.Length; i++)
		{
			BariBariFutsal.PlayerData playerData = this.players[i].Data;
			if (playerData.reguler)
			{
				if (playerData.position == 0)
				{
					playerData.zk = 0f;
					playerData.xk = FieldConstants.goalDepth;
				}
				if (playerData.position == 1)
				{
					playerData.zk = 5f;
					playerData.xk = 0f;
				}
				if (playerData.position == 2)
				{
					playerData.zk = -5f;
					playerData.xk = 0f;
				}
				if (playerData.position == 3)
				{
					playerData.zk = 7f;
					playerData.xk = -18f;
				}
				if (playerData.position == 4)
				{
					playerData.zk = -7f;
					playerData.xk = -18f;
				}
				if (this.sideOfField == 0)
				{
					playerData.xk = -playerData.xk;
				}
			}
		}
	}
	/// <summary>
	/// Set-piece placement for outfield regulars, with x taken as fractions of the GoalX or MyGoalX
	/// that SetFieldPositions stored. Kind 0 sends position 1 to (GoalX, sideWidth) with the ball
	/// and the others to 2/5 or 4/5 of GoalX; with GoalX -20 that gives x -20, -8 and -16. Any
	/// other kind puts positions 1 and 2 at 4/5 of MyGoalX and positions 3 and 4 at 2/5 of GoalX. z
	/// values are not mirrored by side here.
	/// </summary>
	public void SetSetPieceOffsets(int kind)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			BariBariFutsal.PlayerData playerData = this.players[i].Data;
			if (playerData.reguler && playerData.position != 0)
			{
				if (kind == 0)
				{
					if (playerData.position == 1)
					{
						this.players[i].Data.z = FieldConstants.sideWidth;
						this.players[i].Data.x = this.players[i].Data.GoalX;
						this.players[i].PendingPass = true;
						Program.Ball.Assign(this.players[i]);
						// The ball is assigned first and then placed at the kicker's spot at
						// height 0.
						Program.Ball.SetPosition(this.players[i].Data.x, 0f, this.players[i].Data.z);
					}
					if (playerData.position == 2)
					{
						this.players[i].Data.z = 0f;
						this.players[i].Data.x = this.players[i].Data.GoalX / 5f * 2f;
					}
					if (playerData.position == 3)
					{
						this.players[i].Data.z = 3f;
						this.players[i].Data.x = this.players[i].Data.GoalX / 5f * 4f;
					}
					if (playerData.position == 4)
					{
						this.players[i].Data.z = -3f;
						this.players[i].Data.x = this.players[i].Data.GoalX / 5f * 4f;
					}
				}
				else
				{
					if (playerData.position == 1)
					{
						this.players[i].Data.z = 0f;
						this.players[i].Data.x = this.players[i].Data.MyGoalX / 5f * 4f;
					}
					if (playerData.position == 2)
					{
						// sideWidth / 2 is integer division, so 10 gives 5 and an odd width would
						// lose its half before conversion to float.
						this.players[i].Data.z = FieldConstants.sideWidth / 2;
						this.players[i].Data.x = this.players[i].Data.MyGoalX / 5f * 4f;
					}
					if (playerData.position == 3)
					{
						this.players[i].Data.z = 2f;
						this.players[i].Data.x = this.players[i].Data.GoalX / 5f * 2f;
					}
					if (playerData.position == 4)
					{
						this.players[i].Data.z = -2f;
						this.players[i].Data.x = this.players[i].Data.GoalX / 5f * 2f;
					}
				}
			}
		}
	}
	/// <summary>
	/// Copies references into the slots in order, so squad cannot be longer than five. BallLocked
	/// and IsReserved take isHome and isPaused as they stand at this moment. LinkPlayers then reads
	/// opponent, which is still null if SetOpponent has not run yet.
	/// </summary>
	public void AssignPlayers(FutsalPlayerAi[] squad)
	{
		for (int i = 0; i < squad.Length; i++)
		{
			this.players[i] = squad[i];
			this.players[i].BallLocked = this.isHome;
			this.players[i].IsReserved = this.isPaused;
		}
		this.LinkPlayers();
	}
	/// <summary>
	/// Lowers chances by one per call, never below 0.
	/// </summary>
	public void DecayChances()
	{
		this.chances--;
		if (this.chances < 0)
		{
			this.chances = 0;
		}
	}
	/// <summary>
	/// Return codes: 0 when Ball.PosX differs in any way from GoalX on this team's keeper; 1 or 2
	/// when |PosZ| is above 3; 10 after Ball.SetRoute(this); 11 after the opposing keeper is given
	/// the ball. The final test sets keeper teqnic plus twice a Random(rand) roll against
	/// GetRemainingShots plus a Random(shoot) roll from the holder.
	/// </summary>
	public int ResolveAction()
	{
		BariBariFutsal.PlayerData opponentKeeper = this.opponent.FindByPosition(0).Data;
		BariBariFutsal.PlayerData keeper = this.FindByPosition(0).Data;
		BariBariFutsal.PlayerData ballHolder = Program.Ball.GetPreviousOrCurrent().Data;
		int power = Program.Ball.GetRemainingShots();
		if (Program.Ball.PosX != keeper.GoalX)
		{
			return 0;
		}
		if (System.Math.Abs(Program.Ball.PosZ) > 3f)
		{
			// Gives 2 when the previous or current holder belongs to this team, and 1 otherwise.
			if (ballHolder.team == this.data.no)
			{
				return 2;
			}
			return 1;
		}
		else
		{
			bool forced = false;
			// With chances = 4, the shot is forced when Random(10) returns less than 4. chances is
			// then cleared, so it applies to one shot only.
			if (this.chances > 0 && Geometry.Random(10) < this.chances)
			{
				forced = true;
			}
			this.chances = 0;
			// When the opposing keeper's ActionCooldown is above 0, a Random(10) result above 5 is
			// enough to reach 10.
			if ((this.opponent.FindByPosition(0).ActionCooldown > 0 && Geometry.Random(10) > 5) || forced)
			{
				Program.Ball.SetRoute(this);
				return 10;
			}
			// Example: teqnic 50 with a rand roll of 5 gives 60, and power 30 with a shoot roll of
			// 35 gives 65; since 60 < 65, the result is 10. A tie goes to the keeper and gives 11.
			if (opponentKeeper.teqnic + Geometry.Random(opponentKeeper.rand) * 2 < power + Geometry.Random(ballHolder.shoot) || forced)
			{
				Program.Ball.SetRoute(this);
				return 10;
			}
			Program.Ball.Assign(this.opponent.FindByPosition(0));
			return 11;
		}
	}
	/// <summary>
	/// Covers every slot, regular or not, setting Teammates to opponent and Opponents to this team;
	/// SetOpponent and UpdatePlayerStates write the same pair.
	/// </summary>
	public void LinkPlayers()
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			this.players[i].Teammates = this.opponent;
			this.players[i].Opponents = this;
		}
	}
	/// <summary>
	/// Sets only this side's link; the other Team needs its own SetOpponent call.
	/// </summary>
	public void SetOpponent(Team other)
	{
		this.opponent = other;
		for (int i = 0; i < this.players.Length; i++)
		{
			this.players[i].Opponents = this;
			this.players[i].Teammates = this.opponent;
		}
	}
	/// <summary>
	/// A command from SetTargetFromCommand takes priority. Otherwise the CompareTeam mode picks the target:
	/// 2 means attack, 1 means support, anything else means defend.
	/// </summary>
	public void UpdatePlayerStates()
	{
		// Refreshes the links for all slots before targets are chosen; the loop then writes them
		// again for each regular.
		this.LinkPlayers();
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler)
			{
				this.players[i].Teammates = this.opponent;
				this.players[i].Opponents = this;
				// mode is read again for each player rather than once per call, and UpdateStuck
				// runs before the command check every time.
				int mode = Program.Ball.CompareTeam(this.data.no);
				this.players[i].UpdateStuck();
				if (!this.players[i].SetTargetFromCommand())
				{
					if (mode == 2)
					{
						this.players[i].UpdateAttackTarget();
					}
					else
					{
						if (mode == 1)
						{
							this.players[i].UpdateSupportTarget();
						}
						else
						{
							this.players[i].UpdateDefenseTarget();
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Calls Move on regulars in array order; non-regulars are skipped.
	/// </summary>
	public void ExecuteRegularActions()
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler)
			{
				this.players[i].Move();
			}
		}
	}
	/// <summary>
	/// Command is the value TryPass tests for 2; non-regulars keep their old value.
	/// </summary>
	public void SetAllMode(int mode)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler)
			{
				this.players[i].Command = mode;
			}
		}
	}
	/// <summary>
	/// Every regular carrying that number is changed, not only the first.
	/// </summary>
	public void SetModeByNo(int mode, int no)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			BariBariFutsal.PlayerData playerData = this.players[i].Data;
			if (playerData.no == no)
			{
				if (playerData.reguler)
				{
					this.players[i].Command = mode;
				}
			}
		}
	}
	/// <summary>
	/// Stops at the first regular whose TryClaimBall returns true, so players after it are not
	/// asked in that call.
	/// </summary>
	public bool AnyPlayerReady()
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].TryClaimBall())
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the first regular with the position, or null. ResolveAction reads .Data from the
	/// result directly, so a side with no regular keeper makes that call throw
	/// NullReferenceException.
	/// </summary>
	public FutsalPlayerAi FindByPosition(int position)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.position == position)
			{
				return this.players[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Negates both components when MyGoalX is positive, which is side 1 after SetFieldPositions:
	/// moveX 3 becomes xm -3 there and stays 3 on side 0. Returns the first matching regular, or
	/// null.
	/// </summary>
	public FutsalPlayerAi SetMoveByPosition(int position, int moveX, int moveZ)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.position == position)
			{
				if (this.players[i].Data.MyGoalX > 0f)
				{
					this.players[i].Data.xm = moveX * -1;
					this.players[i].Data.zm = moveZ * -1;
				}
				else
				{
					this.players[i].Data.xm = moveX;
					this.players[i].Data.zm = moveZ;
				}
				return this.players[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Only the first regular with that number gets FollowTarget; nothing changes if none matches.
	/// </summary>
	public void SetLinkedPlayer(int no, FutsalPlayerAi target)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.reguler && this.players[i].Data.no == no)
			{
				this.players[i].FollowTarget = target;
				return;
			}
		}
	}
	/// <summary>
	/// which 0 searches the opponent's players and any other value this team's, within
	/// TimingConstants.SpeedFactor of the ball.
	/// </summary>
	public FutsalPlayerAi FindPlayerByNo(int which)
	{
		return this.FindNearestAvailable(which, TimingConstants.SpeedFactor);
	}
	/// <summary>
	/// A player qualifies only as a regular with ActionCooldown exactly 0 and a distance to the
	/// ball no greater than range, so range itself is included, unlike in FindOutfieldWithinRange.
	/// The 10000 start and the strict comparison keep the earlier slot on ties.
	/// </summary>
	public FutsalPlayerAi FindNearestAvailable(int which, float range)
	{
		Team team = this;
		if (which == 0)
		{
			team = this.opponent;
		}
		float distance = 10000f;
		float bestDistance = 10000f;
		FutsalPlayerAi result = null;
		for (int i = 0; i < team.players.Length; i++)
		{
			if (team.players[i].Data.reguler && team.players[i].ActionCooldown == 0)
			{
				distance = team.players[i].DistanceToBall();
				if (!(distance > range))
				{
					if (bestDistance > distance)
					{
						result = team.players[i];
						bestDistance = distance;
					}
				}
			}
		}
		return result;
	}
	public void ClampPositions(int axis)
	{
		for (int i = 0; i < this.players.Length; i++)
		{
			// Skips keepers and the Target player. Axis 0 clamps z to ±7 and axis 1 clamps x to ±17.
			if (this.players[i].Data.reguler && this.players[i].Data.position != 0 && this.players[i] != Program.Ball.Target)
			{
				if (axis == 0)
				{
					if (this.players[i].Data.z > 7f)
					{
						this.players[i].Data.z = 7f;
					}
					if (this.players[i].Data.z < -7f)
					{
						this.players[i].Data.z = -7f;
					}
				}
				if (axis == 1)
				{
					if (this.players[i].Data.x > 17f)
					{
						this.players[i].Data.x = 17f;
					}
					if (this.players[i].Data.x < -17f)
					{
						this.players[i].Data.x = -17f;
					}
				}
			}
		}
	}
	/// <summary>
	/// Works only for the home side; any other Team gets -1. If this team's outfield player holds
	/// the ball, it becomes activePlayer; the result is 3 when IsBallAtCenterLine holds, otherwise
	/// 1 with the nearest free opponent as passTarget. If an opposing outfield player holds it,
	/// that player becomes passTarget, the nearest free teammate becomes activePlayer, and the
	/// result is 2. passTarget keeps its old value on 3. On -1, either field may already have been
	/// overwritten.
	/// </summary>
	public int ChoosePassTarget()
	{
		if (!this.isHome)
		{
			return -1;
		}
		int result = -1;
		if (Program.Ball.Target == null)
		{
			return result;
		}
		if (Program.Ball.Target.Data.position == 0)
		{
			return result;
		}
		if (Program.Ball.Target.Data.team == this.data.no)
		{
			this.activePlayer = Program.Ball.Target;
			result = 3;
			if (this.activePlayer.IsBallAtCenterLine())
			{
				return result;
			}
			this.passTarget = this.FindPlayerByNo(0);
			if (this.passTarget == null)
			{
				return -1;
			}
			if (this.passTarget.Data.position == 0)
			{
				return -1;
			}
			result = 1;
			if (this.passTarget != null)
			{
				return result;
			}
		}
		else
		{
			this.passTarget = Program.Ball.Target;
			this.activePlayer = this.FindPlayerByNo(1);
			if (this.activePlayer == null)
			{
				return -1;
			}
			if (this.passTarget.Data.position == 0)
			{
				return -1;
			}
			if (this.activePlayer.Data.position == 0)
			{
				return -1;
			}
			result = 2;
			if (this.activePlayer != null)
			{
				return result;
			}
		}
		return -1;
	}
	/// <summary>
	/// Returns false when there is no activePlayer. Actions other than 15 and 11 use RollDuel type
	/// 0 against passTarget.
	/// </summary>
	public bool TryShot(int action)
	{
		if (this.activePlayer == null)
		{
			return false;
		}
		// Actions 15 and 11 skip the duel: the roll succeeds when Random(100) reaches teqnic, so a
		// higher teqnic makes success less likely.
		if (action == 15 || action == 11)
		{
			return Geometry.Random(100) >= this.activePlayer.Data.teqnic;
		}
		return this.activePlayer.RollDuel(0, this.passTarget);
	}
	/// <summary>
	/// Returns true only when RollDuel type 1 is won, or, for actions 16 and 12, when Random(100)
	/// reaches teqnic. Every other false path after the trick-shot check makes activePlayer pass to
	/// target, or call ChaseOrPass when target is null. Action -1 skips any roll. With Command 2, a
	/// successful TryTrickShot ends the call with false.
	/// </summary>
	public bool TryPass(int action, FutsalPlayerAi target)
	{
		if (this.activePlayer == null)
		{
			return false;
		}
		if (this.activePlayer.Command == 2 && this.activePlayer.TryTrickShot())
		{
			return false;
		}
		if (action == -1)
		{
			if (target == null)
			{
				this.activePlayer.ChaseOrPass();
			}
			else
			{
				this.activePlayer.PassTo(target);
			}
			return false;
		}
		if (action != 16 && action != 12)
		{
			bool won = this.activePlayer.RollDuel(1, this.passTarget);
			if (won)
			{
				return true;
			}
			if (target == null)
			{
				this.activePlayer.ChaseOrPass();
			}
			else
			{
				this.activePlayer.PassTo(target);
			}
			return false;
		}
		else
		{
			// As in TryShot for 15 and 11, true needs Random(100) to reach teqnic; a lower roll
			// sends the carrier into the pass branch.
			if (Geometry.Random(100) < this.activePlayer.Data.teqnic)
			{
				if (target == null)
				{
					this.activePlayer.ChaseOrPass();
				}
				else
				{
					this.activePlayer.PassTo(target);
				}
				return false;
			}
			return true;
		}
	}
	/// <summary>
	/// Action 2 puts passTarget on cooldown without a roll and returns true. Otherwise a lost
	/// RollDuel type 1 makes activePlayer call PassToNearest and returns false.
	/// </summary>
	public bool TryDribble(int action)
	{
		if (this.activePlayer == null)
		{
			return false;
		}
		if (action == 2)
		{
			// passTarget is an opposing player, so it is found among the opponent's players.
			this.opponent.ReleasePlayer(this.passTarget);
			return true;
		}
		if (!this.activePlayer.RollDuel(1, this.passTarget))
		{
			this.activePlayer.PassToNearest();
			return false;
		}
		this.ReleasePlayer(this.activePlayer);
		// Winning the dribble puts passTarget in Target after the carrier is put on cooldown.
		Program.Ball.Target = this.passTarget;
		return true;
	}
	/// <summary>
	/// The reverse of TryDribble: a lost RollDuel type 2 puts activePlayer on cooldown and returns
	/// true, while a won one gives it the ball and returns false.
	/// </summary>
	public bool TryClear(int action)
	{
		if (this.activePlayer == null)
		{
			return false;
		}
		if (!this.activePlayer.RollDuel(2, this.passTarget))
		{
			this.ReleasePlayer(this.activePlayer);
			return true;
		}
		Program.Ball.Assign(this.activePlayer);
		return false;
	}
	/// <summary>
	/// Matches on Data.no rather than on the instance, regardless of reguler, and starts the
	/// cooldown on the first slot with that number; a null player does nothing.
	/// </summary>
	public void ReleasePlayer(FutsalPlayerAi player)
	{
		if (player == null)
		{
			return;
		}
		for (int i = 0; i < this.players.Length; i++)
		{
			if (this.players[i].Data.no == player.Data.no)
			{
				this.players[i].StartCooldown();
				return;
			}
		}
	}
	/// <summary>
	/// Both getters dereference fields that ChoosePassTarget sets, and they throw
	/// NullReferenceException while those fields are null.
	/// </summary>
	public int GetCarrierNo()
	{
		return this.activePlayer.Data.no;
	}
	public int GetTargetNo()
	{
		return this.passTarget.Data.no;
	}
	/// <summary>
	/// tokutenbk keeps the score from before the increment: 2 becomes tokutenbk 2 and tokuten 3.
	/// </summary>
	public void AddScore()
	{
		this.data.tokutenbk = this.data.tokuten;
		this.data.tokuten++;
	}
	/// <summary>
	/// Cycles through the first five slots as values are recorded: after 7 RecordValue calls it
	/// returns players[2].
	/// </summary>
	public FutsalPlayerAi GetNextPlayer()
	{
		int index = this.logCount % 5;
		return this.players[index];
	}
	public void RecordValue(int value)
	{
		this.valueLog[this.logCount] = value;
		this.logCount++;
	}
	/// <summary>
	/// Adds only the logCount values recorded so far; with none recorded it returns 0.
	/// </summary>
	public int SumValues()
	{
		int total = 0;
		for (int i = 0; i < this.logCount; i++)
		{
			total += this.valueLog[i];
		}
		return total;
	}
	public int tacticIndex;
	public FutsalPlayerAi[] players;
	/// <summary>
	/// activePlayer is this team's player in the current exchange and passTarget the opposing one,
	/// both chosen by ChoosePassTarget.
	/// </summary>
	public FutsalPlayerAi activePlayer;
	public FutsalPlayerAi passTarget;
	public BariBariFutsal.TeamData data;
	/// <summary>
	/// Side 0 mirrors x values and side 1 mirrors z values in the placement methods.
	/// </summary>
	public int sideOfField;
	public Team opponent;
	/// <summary>
	/// isHome sets each player's BallLocked in AssignPlayers and gates ChoosePassTarget; isPaused
	/// sets IsReserved.
	/// </summary>
	public bool isHome;
	public bool isPaused;
	public int pendingCount;
	public int[] valueLog;
	public int logCount;
	/// <summary>
	/// Extra chance for ResolveAction to force a shot; DecayChances lowers it and ResolveAction
	/// clears it after each central shot.
	/// </summary>
	public int chances;
	/// <summary>
	/// Read once by the constructor to size players; changing it later does not resize the array.
	/// </summary>
	public int squadSize = 5;
}
