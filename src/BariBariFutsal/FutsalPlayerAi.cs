/*
 * Runs one futsal player's computer control on each update call: it picks a destination, steps
 * toward it, and decides when to claim, pass or shoot the shared Program.Ball.
 * SetTargetFromCommand and the Update*Target methods set TargetX/TargetZ. Move then walks Data.x/z
 * toward that point at speed/100 per axis, nudges the player off exact overlaps and clamps it to
 * the field. TryClaimBall makes a player the holder, and UpdateAttackTarget or Decide then picks a
 * receiver from Opponents through the Find* scans and hands the ball on via PassToPoint or
 * ShootAt. Three counters link these steps: ActionCooldown freezes movement and claims,
 * ChallengeCooldown shields a holder from tackles, and TackleWindow shields a keeper holder and
 * delays an unlocked passer.
 */
using System;
using System.Collections.Generic;
namespace BariBariFutsal
{
    /// <summary>
    /// Per-player computer control. It decides where the player moves, and when it passes, shoots
    /// or challenges for the ball, through the shared Program.Ball object. That object's position
    /// (PosX/PosZ) is treated as the ball, and its Target as the holder.
    /// </summary>
    internal sealed class FutsalPlayerAi
    {
        /// <summary>
        /// Live state that every method reads and writes: the x/y/z position, stats such as speed,
        /// pass, shoot, teqnic and rand, the GoalX being attacked and the own MyGoalX, and the
        /// stored points x0/z0, xk/zk, xk2/zk2, xm/zm and zl/zr that the targeting methods copy
        /// into TargetX/TargetZ.
        /// </summary>
        public PlayerData Data;
        /// <summary>
        /// Holds the x and z that Move copies just before it steps, so GetSideZone can compare the
        /// current position with the previous one. Only x and z are copied; its other fields keep
        /// their constructor values.
        /// </summary>
        public PlayerData LastData;
        /// <summary>
        /// Destination that Move walks toward. SetTargetFromCommand and the Update*Target methods
        /// write it, and Decide resets it to x0/z0. UpdateStuck and UpdateAttackTarget compare it
        /// with the position by exact float equality.
        /// </summary>
        public float TargetX;
        public float TargetZ;
        public bool HasTarget;
        public int Slot;
        /// <summary>
        /// Every pass receiver, and the FindByPosition and FindNearestOutfield lookups, come from
        /// Opponents. GetMarkingState, ResolveCollisions, FindNearestTeammate and the Command 6
        /// marker read Teammates.
        /// </summary>
        public Team Teammates;
        public Team Opponents;
        /// <summary>
        /// While this is above 0 on the ball holder, TryClaimBall turns away every challenger. It
        /// is set to ChallengeCooldownMax for a duel winner and for a holder that survives a
        /// challenge, and Move counts it down and floors it at 0.
        /// </summary>
        public int ChallengeCooldown;
        /// <summary>
        /// Move does nothing else while this stays above 0 after its decrement, and TryClaimBall
        /// refuses while the ball's Step is under 20. PassToPoint sets 5, StartCooldown sets
        /// ActionRecovery (a tenth of it for the keeper), and FindOpenTeammate skips players whose
        /// value is above 0.
        /// </summary>
        public int ActionCooldown;
        /// <summary>
        /// Protection length in Move calls, since Move takes one off per call.
        /// </summary>
        public int ChallengeCooldownMax = 50;
        /// <summary>
        /// Base freeze length used by StartCooldown; for position 0 it is divided by 10.
        /// </summary>
        public int ActionRecovery = 70;
        /// <summary>
        /// Set to 10 when a keeper claims and to 20 when an outfield player takes a free ball. Move
        /// decrements it with no floor, so it goes negative. A keeper holder with a value above 0
        /// cannot be tackled, and PassToPoint holds back an unlocked passer while it exceeds
        /// teqnic/4.
        /// </summary>
        public int TackleWindow;
        /// <summary>
        /// Set when a keeper claims the ball. The next UpdateAttackTarget call that gets past the
        /// BallLocked check tries one forward pass and clears it.
        /// </summary>
        public bool PendingPass;
        /// <summary>
        /// When true, the holder's fixed passes by position in UpdateAttackTarget are skipped, that
        /// method returns before its shot and pass logic, and PassToPoint stops checking
        /// TackleWindow.
        /// </summary>
        public bool BallLocked;
        public bool IsReserved;
        /// <summary>
        /// Order code. SetTargetFromCommand reads 10, 11 and 12, UpdateAttackTarget reads 10 and
        /// 12, UpdateSupportTarget reads 1, 2, 5 and 6, and TryTrickShot reads 2. TryTrickShot and
        /// UpdateStuck reset it to 0.
        /// </summary>
        public int Command;
        public int StuckFrames;
        /// <summary>
        /// Player whose current position becomes the target under Command 11. If it is null,
        /// SetTargetFromCommand returns false and sets nothing.
        /// </summary>
        public FutsalPlayerAi FollowTarget;
        public int SlotRank;
        /// <summary>
        /// Data and LastData must be separate objects. If both pointed at one object, Move's copy
        /// would change nothing and GetSideZone would always see no movement.
        /// </summary>
        public FutsalPlayerAi()
        {
            this.Data = new PlayerData();
            this.LastData = new PlayerData();
        }
        /// <summary>
        /// Classifies the last step from the x change alone. It returns 0 when x did not change
        /// (even if z did), 4 when x moved away from GoalX, 2 or 3 when x moved toward it and the
        /// player is past |z| 5 on a side, and 1 in the middle band.
        /// </summary>
        public int GetSideZone()
        {
            if (this.Data.x - this.LastData.x == 0f)
            {
                return 0;
            }
            // The product is positive only when the x step and GoalX have the same sign, meaning
            // the player moved toward that goal. A GoalX of 0 makes the product 0, which gives 4.
            if ((this.Data.x - this.LastData.x) * this.Data.GoalX > 0f)
            {
                // The z test is mirrored by the sign of GoalX, so 2 and 3 name the same side
                // relative to the direction of attack. With GoalX -10, x falling and z 6, the
                // result is 2; with GoalX 10, x rising and z -6, it is also 2.
                if (this.Data.GoalX < 0f)
                {
                    if (this.Data.z >= 5f)
                    {
                        return 2;
                    }
                    if (this.Data.z <= -5f)
                    {
                        return 3;
                    }
                }
                else
                {
                    if (this.Data.z <= -5f)
                    {
                        return 2;
                    }
                    if (this.Data.z >= 5f)
                    {
                        return 3;
                    }
                }
                return 1;
            }
            return 4;
        }
        /// <summary>
        /// Counts non-keeper regular players, other than this one, who are nearer to GoalX than
        /// this player. opponentsCloser counts opponents and teammatesCloser counts teammates.
        /// Returns 1 for nobody ahead, 2 or 3 for one or more opponents only, 4 or 5 for one or
        /// more teammates only, and 0 for a mix.
        /// </summary>
        public int GetMarkingState()
        {
            int opponentsCloser = 0;
            int teammatesCloser = 0;
            // Every player is measured to this player's point (GoalX, 0), not to their own goal,
            // so the counts compare everyone against one shared point.
            float distance = this.Distance(this.Data.GoalX, 0f, this.Data.x, this.Data.z);
            // Pass i = 0 scans Opponents and pass i = 1 scans Teammates, with the same filter for
            // both.
            for (int i = 0; i < 2; i++)
            {
                Team team = this.Opponents;
                if (i == 1)
                {
                    team = this.Teammates;
                }
                for (int j = 0; j < team.players.Length; j++)
                {
                    FutsalPlayerAi player = team.players[j];
                    if (player.Data.reguler && player.Data.position != 0 && player != this && this.Distance(this.Data.GoalX, 0f, player.Data.x, player.Data.z) < distance)
                    {
                        if (i == 0)
                        {
                            opponentsCloser++;
                        }
                        if (i == 1)
                        {
                            teammatesCloser++;
                        }
                    }
                }
            }
            // Example: one opponent nearer and no teammate gives 2. One of each falls through
            // every test to the final 0.
            if (opponentsCloser == 0 && teammatesCloser == 0)
            {
                return 1;
            }
            if (opponentsCloser == 1 && teammatesCloser == 0)
            {
                return 2;
            }
            if (opponentsCloser > 1 && teammatesCloser == 0)
            {
                return 3;
            }
            if (opponentsCloser == 0 && teammatesCloser == 1)
            {
                return 4;
            }
            if (opponentsCloser == 0 && teammatesCloser > 1)
            {
                return 5;
            }
            return 0;
        }
        /// <summary>
        /// The non-keeper regular player of Teammates nearest to GoalX, within 2 of it; null if none.
        /// </summary>
        public FutsalPlayerAi FindNearestTeammate()
        {
            // The 2 limit bounds the search, so the 10000 start only means that nothing has been
            // found yet. Distance runs from each candidate to (GoalX, 0), not to this player.
            float bestDistance = 10000f;
            float distance = 10000f;
            FutsalPlayerAi result = null;
            for (int i = 0; i < this.Teammates.players.Length; i++)
            {
                FutsalPlayerAi player = this.Teammates.players[i];
                if (player.Data.reguler && player.Data.position != 0 && player != this)
                {
                    distance = this.Distance(player.Data.x, player.Data.z, this.Data.GoalX, 0f);
                    if (distance < bestDistance && distance < 2f)
                    {
                        bestDistance = distance;
                        result = player;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Nearest other non-keeper regular player whose ActionCooldown has run out, strictly
        /// closer than range. Returns null if none.
        /// </summary>
        public FutsalPlayerAi FindOpenTeammate(float range)
        {
            // A range of 0 or less always gives null, because a distance is never negative. On a
            // tie the first player in array order wins, since the comparison is strict.
            float bestDistance = 10000f;
            float distance = 10000f;
            FutsalPlayerAi result = null;
            for (int i = 0; i < this.Teammates.players.Length; i++)
            {
                FutsalPlayerAi player = this.Teammates.players[i];
                if (player.Data.reguler && player.Data.position != 0 && player != this && player.ActionCooldown <= 0)
                {
                    distance = this.Distance(this.Data.x, this.Data.z, player.Data.x, player.Data.z);
                    if (distance < bestDistance && distance < range)
                    {
                        bestDistance = distance;
                        result = player;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Tick-down comes first, so even a frozen player keeps counting down ChallengeCooldown and
        /// TackleWindow.
        /// </summary>
        public void Move()
        {
            this.ChallengeCooldown--;
            this.TackleWindow--;
            if (this.ChallengeCooldown < 0)
            {
                this.ChallengeCooldown = 0;
            }
            // The decrement comes before the test. The 5 set by PassToPoint skips four calls and
            // the fifth moves; the 70 from StartCooldown skips 69.
            this.ActionCooldown--;
            if (this.ActionCooldown > 0)
            {
                return;
            }
            this.ActionCooldown = 0;
            // The copy happens only on calls that get past the freeze and before the keeper exit.
            // For a keeper, GetSideZone therefore sees only moves made by SetPosition or callers
            // since the last copy.
            this.LastData.x = this.Data.x;
            this.LastData.z = this.Data.z;
            // Position 0 is never stepped here, whatever its target.
            if (this.Data.position == 0)
            {
                return;
            }
            int speed = this.Data.speed;
            // The ball's holder moves at 90% speed. Integer math: speed 55 gives 49.
            if (Program.Ball.Target == this)
            {
                speed = speed * 9 / 10;
            }
            // Each axis moves a full step on its own, so a diagonal move covers about 1.41 steps
            // per call. An axis within one step of its target stays put. Example: speed 50 gives
            // 0.5; with x off by 0.3 and z off by 2, only z moves until it is also within 0.5.
            float step = speed / 100f;
            if (this.TargetX != this.Data.x && Math.Abs(this.TargetX - this.Data.x) >= step)
            {
                if (this.TargetX < this.Data.x)
                {
                    step *= -1f;
                }
                this.Data.x += step;
            }
            step = speed / 100f;
            if (this.TargetZ != this.Data.z && Math.Abs(this.TargetZ - this.Data.z) >= step)
            {
                if (this.TargetZ < this.Data.z)
                {
                    step *= -1f;
                }
                this.Data.z += step;
            }
            step = speed / 100f;
            // The snap needs both axes within a step. It lands exactly on the target, which the
            // exact equality tests in UpdateStuck and UpdateAttackTarget depend on.
            if (Math.Abs(this.TargetX - this.Data.x) < step && Math.Abs(this.TargetZ - this.Data.z) < step)
            {
                this.Data.x = this.TargetX;
                this.Data.z = this.TargetZ;
            }
            this.ResolveCollisions();
        }
        /// <summary>
        /// Only exact coordinate equality with a regular player of either team counts as a
        /// collision, position 0 included. The nudge can repeat once per overlapping player.
        /// </summary>
        private void ResolveCollisions()
        {
            for (int i = 0; i < 2; i++)
            {
                Team team = this.Opponents;
                if (i == 1)
                {
                    team = this.Teammates;
                }
                for (int j = 0; j < team.players.Length; j++)
                {
                    if (team.players[j] != this)
                    {
                        PlayerData other = team.players[j].Data;
                        if (other.reguler && other.x == this.Data.x && other.z == this.Data.z)
                        {
                            // Geometry.Random(2) - 1 is used as a random offset on each axis; its
                            // range depends on Geometry.Random.
                            this.Data.x += Geometry.Random(2) - 1f;
                            this.Data.z += Geometry.Random(2) - 1f;
                        }
                    }
                }
            }
            // Clamping runs after the nudges so that a nudge never leaves the field. x stays
            // within ±goalDepth and z within ±sideWidth.
            if (this.Data.x > FieldConstants.goalDepth)
            {
                this.Data.x = FieldConstants.goalDepth;
            }
            if (this.Data.x < -FieldConstants.goalDepth)
            {
                this.Data.x = -FieldConstants.goalDepth;
            }
            if (this.Data.z > FieldConstants.sideWidth)
            {
                this.Data.z = FieldConstants.sideWidth;
            }
            if (this.Data.z < -FieldConstants.sideWidth)
            {
                this.Data.z = -FieldConstants.sideWidth;
            }
        }
        /// <summary>
        /// Writes the live position directly, bypassing the stepping, collision nudge and clamping
        /// in Move.
        /// </summary>
        public void SetPosition(float x, float y, float z)
        {
            this.Data.x = x;
            this.Data.y = y;
            this.Data.z = z;
        }
        /// <summary>
        /// Stores the point xm/ym/zm that Command 10 in SetTargetFromCommand walks back to; the
        /// live position is not touched.
        /// </summary>
        public void SetHomePosition(float x, float y, float z)
        {
            this.Data.xm = x;
            this.Data.ym = y;
            this.Data.zm = z;
        }
        /// <summary>
        /// Despite the field name, scans Opponents. It skips non-regular players and position 0,
        /// and, unless this player is the keeper, players farther from their GoalX than this
        /// player. previousDistance tracks the previous candidate's distance, not the best one, so the result
        /// is the last candidate nearer the ball than the one before it and more than 5 away.
        /// </summary>
        public FutsalPlayerAi FindForwardTarget()
        {
            float distance = 10000f;
            FutsalPlayerAi candidate = null;
            float previousDistance = 10000f;
            FutsalPlayerAi result = null;
            for (int i = 0; i < this.Opponents.players.Length; i++)
            {
                candidate = this.Opponents.players[i];
                if (candidate != this && candidate.Data.position != 0 && candidate.Data.reguler)
                {
                    // A keeper (position 0 or less) accepts every candidate. Any other player
                    // accepts only candidates whose distance to their own GoalX is at least this
                    // player's distance to its GoalX.
                    if (this.Data.position <= 0 || this.DistanceToOpponentGoal() <= candidate.DistanceToOpponentGoal())
                    {
                        distance = candidate.DistanceToBall();
                        // Trace with ball distances 8, 6, 3 and 7 in array order. 8 is picked,
                        // then 6 replaces it. 3 fails the over-5 test but still becomes
                        // previousDistance, and 7 is not below 3, so the 6 player is returned.
                        if (previousDistance > distance && distance > 5f)
                        {
                            result = candidate;
                        }
                        previousDistance = distance;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Works like FindForwardTarget, but it does not exclude this player or position 0 and has
        /// no minimum ball distance. It adds a range test: a candidate counts only within shoot
        /// plus a random roll of its own GoalX. This player always passes the goal filter for
        /// itself, so the result can be this player, and UpdateAttackTarget then shoots. The roll
        /// is taken per candidate, so repeated calls can give different results.
        /// </summary>
        public FutsalPlayerAi FindShotPartner()
        {
            float distance = 10000f;
            float previousDistance = 10000f;
            FutsalPlayerAi candidate = null;
            FutsalPlayerAi result = null;
            for (int i = 0; i < this.Opponents.players.Length; i++)
            {
                candidate = this.Opponents.players[i];
                if (candidate.Data.reguler)
                {
                    if (this.Data.position <= 0 || this.DistanceToOpponentGoal() <= candidate.DistanceToOpponentGoal())
                    {
                        if (this.Distance(candidate.Data.GoalX, 0f, candidate.Data.x, candidate.Data.z) <= candidate.Data.shoot + (float)Geometry.Random(candidate.Data.rand))
                        {
                            distance = candidate.DistanceToBall();
                            // Same previous-candidate rule: the last accepted candidate whose ball
                            // distance is below that of the candidate accepted just before it.
                            if (previousDistance > distance)
                            {
                                result = candidate;
                            }
                            previousDistance = distance;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The non-keeper regular player of Opponents, other than this one, closest to the ball;
        /// null if none.
        /// </summary>
        public FutsalPlayerAi FindNearestOpponent()
        {
            float distance = 10000f;
            float bestDistance = 10000f;
            FutsalPlayerAi candidate = null;
            FutsalPlayerAi result = null;
            for (int i = 0; i < this.Opponents.players.Length; i++)
            {
                candidate = this.Opponents.players[i];
                if (candidate != this && candidate.Data.position != 0 && candidate.Data.reguler)
                {
                    distance = candidate.DistanceToBall();
                    // Strict comparison keeps the earliest player on a tie.
                    if (bestDistance > distance)
                    {
                        result = candidate;
                        bestDistance = distance;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// TryTrickShot runs before the pass; it may itself pass to position 4 and it clears
        /// Command. With no candidate found, nothing runs and Command survives.
        /// </summary>
        public void PassToNearest()
        {
            FutsalPlayerAi target = this.FindNearestOpponent();
            if (target != null)
            {
                if (this.TryTrickShot())
                {
                    return;
                }
                this.PassTo(target);
            }
        }
        /// <summary>
        /// A null target is ignored. The pass aims where the receiver stands now, not at its
        /// TargetX/TargetZ.
        /// </summary>
        public void PassTo(FutsalPlayerAi target)
        {
            if (target != null)
            {
                this.PassToPoint(target.Data.x, target.Data.y, target.Data.z);
            }
        }
        /// <summary>
        /// First choice uses the previous-candidate rule on each candidate's distance to its GoalX,
        /// counting only distances under 7. Distances 9, 6 and 5 in order pick the 5 player. With
        /// none under 7, the player nearest the ball is used.
        /// </summary>
        public void ChaseOrPass()
        {
            float distance = 10000f;
            float previousDistance = 10000f;
            FutsalPlayerAi candidate = null;
            FutsalPlayerAi target = null;
            for (int i = 0; i < this.Opponents.players.Length; i++)
            {
                candidate = this.Opponents.players[i];
                if (candidate != this && candidate.Data.position != 0 && candidate.Data.reguler)
                {
                    distance = candidate.DistanceToOpponentGoal();
                    if (previousDistance > distance && distance < 7f)
                    {
                        target = candidate;
                    }
                    previousDistance = distance;
                }
            }
            if (target == null)
            {
                target = this.FindNearestOpponent();
            }
            if (target != null)
            {
                if (this.TryTrickShot())
                {
                    return;
                }
                this.PassToPoint(target.Data.x, target.Data.y, target.Data.z);
            }
        }
        /// <summary>
        /// The arguments are two ground points (x1, z1, x2, z2), whatever their names; y plays no
        /// part.
        /// </summary>
        private float Distance(float x, float y, float z, float w)
        {
            return (float)Math.Sqrt((double)((x - z) * (x - z) + (y - w) * (y - w)));
        }
        /// <summary>
        /// Takes the ball (Ball.Target = this) and moves it to this player. Then it either passes
        /// (choice 0) or shoots at GoalX (choice 1). A central ball always forces the pass branch.
        /// </summary>
        public void Decide()
        {
            // Claiming first matters: IsBallCentral and the ball-distance scans below then read
            // the ball at this player's spot.
            Program.Ball.Target = this;
            Program.Ball.SetPosition(this.Data.x, this.Data.y, this.Data.z);
            // The central override runs after the roll, so the roll is consumed either way. A
            // value other than 0 or 1 takes neither branch.
            int choice = Geometry.Random(2);
            if (this.IsBallCentral())
            {
                choice = 0;
            }
            if (choice == 0)
            {
                FutsalPlayerAi target = this.FindForwardTarget();
                if (target == null)
                {
                    target = this.FindNearestOpponent();
                }
                // The target resets to x0/z0 before the pass attempt, so a skipped or blocked pass
                // still leaves the player heading there.
                this.TargetX = this.Data.x0;
                this.TargetZ = this.Data.z0;
                if (target != null)
                {
                    if (this.TryTrickShot())
                    {
                        return;
                    }
                    // Ball was already dereferenced above, so this check is always true here.
                    if (Program.Ball != null)
                    {
                        this.PassTo(target);
                        return;
                    }
                }
            }
            else if (choice == 1)
            {
                this.ShootAt(this.Data.GoalX, 0f, 0f);
            }
        }
        /// <summary>
        /// Counts calls spent exactly on target. Moving away does not clear the count, so it totals
        /// at-target calls rather than a run of them. On the 11th such call, Command drops to 0 and
        /// the count restarts.
        /// </summary>
        public void UpdateStuck()
        {
            if (this.TargetX == this.Data.x && this.TargetZ == this.Data.z)
            {
                this.StuckFrames++;
            }
            if (this.StuckFrames > 10)
            {
                this.StuckFrames = 0;
                this.Command = 0;
            }
        }
        public bool SetTargetFromCommand()
        {
            // A holder drags the ball to its own position before any command applies.
            if (Program.Ball.Target == this)
            {
                Program.Ball.SetPosition(this.Data.x, this.Data.y, this.Data.z);
            }
            // Returns true only for Command 10 (home point xm/zm), for 11 with a FollowTarget, or
            // for 12. Any other value returns false without touching the target.
            if (this.Command == 10)
            {
                this.TargetX = this.Data.xm;
                this.TargetZ = this.Data.zm;
                return true;
            }
            if (this.Command == 11)
            {
                if (this.FollowTarget == null)
                {
                    return false;
                }
                this.TargetX = this.FollowTarget.Data.x;
                this.TargetZ = this.FollowTarget.Data.z;
                return true;
            }
            if (this.Command == 12)
            {
                // Command 12 holds the current spot by making the target the present position.
                this.TargetX = this.Data.x;
                this.TargetZ = this.Data.z;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Has two halves. A player without the ball only picks a run target from its position and
        /// IsBallCentral, then returns. The holder pins the ball to itself, tries a fixed pass by
        /// position, applies the Command and marking overrides to TargetZ, and then, unless
        /// BallLocked, may make a pending keeper pass, hold on a random roll, shoot, or pass to
        /// FindShotPartner.
        /// </summary>
        public void UpdateAttackTarget()
        {
            if (Program.Ball.Target != this)
            {
                // IsBallCentral is true when the ball's x is at least goalDepth from GoalX. If
                // GoalX equals goalDepth, any ball at x 0 or below counts.
                if (this.IsBallCentral())
                {
                    if (this.Data.position == 1)
                    {
                        this.TargetX = this.Data.x0;
                        this.TargetZ = this.Data.z0;
                    }
                    if (this.Data.position == 2)
                    {
                        this.TargetX = this.Data.x0;
                        this.TargetZ = this.Data.z0;
                    }
                    if (this.Data.position == 3 || this.Data.position == 4)
                    {
                        this.TargetX = this.Data.xk;
                        this.TargetZ = this.Data.zk;
                    }
                }
                else
                {
                    if (this.Data.position == 1)
                    {
                        this.TargetX = this.Data.xk;
                        this.TargetZ = this.Data.zk;
                    }
                    if (this.Data.position == 2)
                    {
                        this.TargetX = this.Data.GoalX;
                        // Position 2 runs to the GoalX line at a fifth of its zk offset; zk 10
                        // gives z 2.
                        this.TargetZ = this.Data.zk / 5f;
                    }
                    if (this.Data.position == 3)
                    {
                        // Positions 3 and 4 use xk/zk once Ball.HasReachedGoal reports true and
                        // xk2/zk2 otherwise, and Command 10 or 12 centers them on z 0.
                        if (Program.Ball.HasReachedGoal())
                        {
                            this.TargetX = this.Data.xk;
                            this.TargetZ = this.Data.zk;
                        }
                        else
                        {
                            this.TargetX = this.Data.xk2;
                            this.TargetZ = this.Data.zk2;
                            if (this.Command == 10 || this.Command == 12)
                            {
                                this.TargetZ = 0f;
                            }
                        }
                    }
                    if (this.Data.position == 4)
                    {
                        if (Program.Ball.HasReachedGoal())
                        {
                            this.TargetX = this.Data.xk;
                            this.TargetZ = this.Data.zk;
                        }
                        else
                        {
                            this.TargetX = this.Data.xk2;
                            this.TargetZ = this.Data.zk2;
                            if (this.Command == 10 || this.Command == 12)
                            {
                                this.TargetZ = 0f;
                            }
                        }
                    }
                }
                return;
            }
            // Setting the ball to the holder's position on every call is what carries the ball
            // along as the holder moves.
            Program.Ball.SetPosition(this.Data.x, this.Data.y, this.Data.z);
            if (this.Data.position == 0)
            {
                FutsalPlayerAi x = this.FindForwardTarget();
                if (x == null)
                {
                    x = this.FindNearestOpponent();
                }
                this.TargetX = this.Data.x0;
                this.TargetZ = this.Data.z0;
                if (!this.TryTrickShot() && x != null)
                {
                    PlayerData targetData = x.Data;
                    if (Program.Ball != null)
                    {
                        this.PassToPoint(targetData.x, targetData.y, targetData.z);
                    }
                }
            }
            // The position blocks do not return after passing, so the logic further down can still
            // act in the same call.
            if (this.Data.position == 1 || this.Data.position == 2)
            {
                // Position 1 passes to the Opponents position 3 player and position 2 to position
                // 4 (position + 2). The && order means TryTrickShot, and its Command reset, runs
                // only when the partner exists, BallLocked is false and type is under 8.
                FutsalPlayerAi partner = this.Opponents.FindByPosition(this.Data.position + 2);
                this.TargetX = this.Data.GoalX2;
                this.TargetZ = this.Data.z0;
                if (partner != null && !this.BallLocked && this.Data.type < 8 && !this.TryTrickShot())
                {
                    this.PassTo(partner);
                }
            }
            if (this.Data.position == 3)
            {
                this.TargetX = this.Data.GoalX2;
                this.TargetZ = this.Data.zk;
                // Within 3 in x of the -GoalX line and with Random(5 + rand) above 7, position 3
                // passes to the nearest outfield player. Otherwise, once within 1 of its target x
                // or when unlocked, it passes to the position 4 player only if that player is also
                // the nearest outfield one.
                if (Math.Abs(-this.Data.GoalX - this.Data.x) < 3.0 && Geometry.Random(5 + this.Data.rand) > 7)
                {
                    FutsalPlayerAi nearest = this.Opponents.FindNearestOutfield();
                    if (nearest != null && !this.BallLocked && this.Data.type < 8 && !this.TryTrickShot())
                    {
                        this.PassTo(nearest);
                    }
                }
                else if (Math.Abs(this.TargetX - this.Data.x) <= 1.0 || !this.BallLocked)
                {
                    FutsalPlayerAi nearest2 = this.Opponents.FindNearestOutfield();
                    FutsalPlayerAi forward = this.Opponents.FindByPosition(4);
                    if (forward != null && forward == nearest2 && !this.BallLocked && this.Data.type < 8 && !this.TryTrickShot())
                    {
                        this.PassTo(forward);
                    }
                }
            }
            // Position 4 works like position 3, with position 3 as the fixed receiver, and sets
            // its run target only in the else branch. It never calls TryTrickShot, which returns
            // false for position 4 without touching Command anyway.
            if (this.Data.position == 4)
            {
                if (Math.Abs(-this.Data.GoalX - this.Data.x) < 3.0 && Geometry.Random(5 + this.Data.rand) > 7)
                {
                    FutsalPlayerAi nearest3 = this.Opponents.FindNearestOutfield();
                    if (nearest3 != null && !this.BallLocked && this.Data.type < 8)
                    {
                        this.PassToPoint(nearest3.Data.x, nearest3.Data.y, nearest3.Data.z);
                    }
                }
                else
                {
                    this.TargetX = this.Data.GoalX2;
                    this.TargetZ = this.Data.zk;
                    if (this.Data.x >= this.TargetX || !this.BallLocked)
                    {
                        FutsalPlayerAi pivot = this.Opponents.FindByPosition(3);
                        if (pivot != null && !this.BallLocked && this.Data.type < 8)
                        {
                            this.PassTo(pivot);
                        }
                    }
                }
            }
            // Command 10 moves the run to zl and 12 to zr. Marking state 1, with no one nearer the
            // goal, then overrides both with z 0.
            if (this.Command == 10)
            {
                this.TargetZ = this.Data.zl;
            }
            if (this.Command == 12)
            {
                this.TargetZ = this.Data.zr;
            }
            if (this.GetMarkingState() == 1)
            {
                this.TargetZ = 0f;
            }
            if (this.BallLocked)
            {
                return;
            }
            // atTarget marks that the player has reached its target, which unlocks the shot or pass
            // below.
            bool atTarget = false;
            if (this.TargetX == this.Data.x && this.TargetZ == this.Data.z)
            {
                atTarget = true;
            }
            // The first unlocked holder call after a keeper claim tries one forward pass. It
            // clears the flag whether or not a receiver exists and skips the shot logic.
            if (this.PendingPass)
            {
                FutsalPlayerAi forwardTarget = this.FindForwardTarget();
                if (forwardTarget != null && !this.TryTrickShot())
                {
                    this.PassTo(forwardTarget);
                }
                this.PendingPass = false;
                return;
            }
            // When both rolls land this way, the holder keeps the ball this call and nothing below
            // runs.
            if (Geometry.Random(this.Data.rand) <= 4 && Geometry.Random(10) >= 3)
            {
                return;
            }
            FutsalPlayerAi shotPartner = this.FindShotPartner();
            if (shotPartner == this)
            {
                // Shoots when standing on target or when within shoot/(2 + roll) + roll of goal.
                // With shoot 20 and both rolls 0 the range is 10, so a player 9 away shoots;
                // otherwise nothing happens.
                if (atTarget || this.Distance(this.Data.GoalX, 0f, this.Data.x, this.Data.z) < this.Data.shoot / (float)(2 + Geometry.Random(this.Data.rand)) + Geometry.Random(this.Data.rand))
                {
                    this.ShootAt(this.Data.GoalX, 0f, 0f);
                    return;
                }
            }
            else
            {
                // Standing on target, the holder passes straight to the partner; PassTo ignores
                // null. Otherwise it sets a run at (GoalX, 0) and still passes if a partner exists
                // and TryTrickShot declines.
                if (atTarget)
                {
                    this.PassTo(shotPartner);
                    return;
                }
                this.TargetX = this.Data.GoalX;
                this.TargetZ = 0f;
                if (shotPartner != null && !this.TryTrickShot())
                {
                    this.PassTo(shotPartner);
                }
            }
        }
        /// <summary>
        /// Later Command checks overwrite the position-based target, and the last match wins: 1
        /// sends the player to x0/z0, 2 sends position 4 to xk2/zk2, 5 to the ball, and 6 to the
        /// Teammates player with the same position.
        /// </summary>
        public void UpdateSupportTarget()
        {
            FutsalPlayerAi nearest = this.Opponents.FindNearestRegular();
            // The player that FindNearestRegular reports goes straight for the ball and skips
            // every Command override below.
            if (nearest == this)
            {
                this.TargetX = Program.Ball.PosX;
                this.TargetZ = Program.Ball.PosZ;
                return;
            }
            // No position branch below matches position 0, so the keeper keeps x0/z0, and Command
            // 5 is the only override that sends it elsewhere.
            if (this.Data.position == 0)
            {
                this.TargetX = this.Data.x0;
                this.TargetZ = this.Data.z0;
            }
            if (this.IsBallCentral())
            {
                if (nearest.Data.position == 1 || nearest.Data.position == 2)
                {
                    if (this.Data.position == 1)
                    {
                        // MyGoalX × 8/10 puts the player at 80% of its own goal's x; a MyGoalX of
                        // -20 gives x -16.
                        this.TargetX = this.Data.MyGoalX * 8f / 10f;
                        this.TargetZ = 0f;
                    }
                    if (this.Data.position == 2)
                    {
                        this.TargetX = Program.Ball.PosX;
                        this.TargetZ = Program.Ball.PosZ;
                    }
                    if (this.Data.position == 3)
                    {
                        this.TargetX = Program.Ball.PosX;
                        this.TargetZ = Program.Ball.PosZ;
                    }
                    if (this.Data.position == 4)
                    {
                        this.TargetX = this.Data.xk;
                        this.TargetZ = this.Data.zk;
                    }
                }
                else
                {
                    if (this.Data.position == 1 || this.Data.position == 2)
                    {
                        this.TargetX = this.Data.MyGoalX * 8f / 10f;
                        if (this.Data.position == 1)
                        {
                            this.TargetZ = 2f;
                        }
                        if (this.Data.position == 2)
                        {
                            this.TargetZ = -2f;
                        }
                        if (this.Data.position == 1)
                        {
                            // Position 1 swaps its fixed spot for the FindNearestTeammate result
                            // when that player is not the holder.
                            FutsalPlayerAi teammate = this.FindNearestTeammate();
                            if (teammate != null && teammate != Program.Ball.Target)
                            {
                                this.TargetX = teammate.Data.x;
                                this.TargetZ = teammate.Data.z;
                            }
                        }
                    }
                    if (this.Data.position == 3 || this.Data.position == 4)
                    {
                        this.TargetX = this.Data.MyGoalX * 8f / 10f;
                        this.TargetZ = 0f;
                    }
                }
            }
            else
            {
                if (this.Data.position == 1 || this.Data.position == 2)
                {
                    this.TargetX = this.Data.x0;
                    this.TargetZ = this.Data.z0;
                }
                if (this.Data.position == 3)
                {
                    // Reads Ball.Target without a null check, so this assumes someone holds the
                    // ball.
                    if (Program.Ball.Target.Data.position == 0)
                    {
                        this.TargetX = this.Data.x0;
                        this.TargetZ = this.Data.z0;
                    }
                    else
                    {
                        this.TargetX = Program.Ball.PosX;
                        this.TargetZ = Program.Ball.PosZ;
                    }
                }
                if (this.Data.position == 4)
                {
                    this.TargetX = this.Data.x0;
                    this.TargetZ = this.Data.z0;
                }
            }
            if (this.Command == 1)
            {
                this.TargetX = this.Data.x0;
                this.TargetZ = this.Data.z0;
            }
            if (this.Command == 2 && this.Data.position == 4)
            {
                this.TargetX = this.Data.xk2;
                this.TargetZ = this.Data.zk2;
            }
            if (this.Command == 5)
            {
                this.TargetX = Program.Ball.PosX;
                this.TargetZ = Program.Ball.PosZ;
                if (this.Data.position != 0)
                {
                    this.TargetX = Program.Ball.PosX;
                    this.TargetZ = Program.Ball.PosZ;
                }
            }
            if (this.Command == 6 && this.Data.position != 0)
            {
                FutsalPlayerAi marker = this.Teammates.FindByPosition(this.Data.position);
                this.TargetX = marker.Data.x;
                this.TargetZ = marker.Data.z;
            }
        }
        /// <summary>
        /// The player that FindNearestRegular reports chases the ball, but a keeper does so only
        /// within 2 of it. A nearest keeper farther away keeps its old target, because nothing else
        /// here runs for it. Other keepers leave x0/z0 only for a ball within 2, and outfield
        /// players go to xk/zk.
        /// </summary>
        public void UpdateDefenseTarget()
        {
            if (this.Opponents.FindNearestRegular() == this)
            {
                if (this.Data.position == 0)
                {
                    if (this.DistanceToBall() < 2.0)
                    {
                        this.TargetX = Program.Ball.PosX;
                        this.TargetZ = Program.Ball.PosZ;
                        return;
                    }
                }
                else
                {
                    this.TargetX = Program.Ball.PosX;
                    this.TargetZ = Program.Ball.PosZ;
                    return;
                }
            }
            else if (this.Data.position == 0)
            {
                if (this.DistanceToBall() < 2.0)
                {
                    this.TargetX = Program.Ball.PosX;
                    this.TargetZ = Program.Ball.PosZ;
                }
                else
                {
                    this.TargetX = this.Data.x0;
                    this.TargetZ = this.Data.z0;
                }
            }
            else
            {
                if (this.Data.position == 1 || this.Data.position == 2)
                {
                    this.TargetX = this.Data.xk;
                    this.TargetZ = this.Data.zk;
                }
                if (this.Data.position == 3 || this.Data.position == 4)
                {
                    this.TargetX = this.Data.xk;
                    this.TargetZ = this.Data.zk;
                }
            }
        }
        /// <summary>
        /// Sends the ball toward (x, y, z) with force pass×2 and marks it as a pass (Passing). An
        /// unlocked player is blocked while TackleWindow is above teqnic/4; for teqnic 20, that is
        /// a window above 5.
        /// </summary>
        private void PassToPoint(float x, float y, float z)
        {
            // The gate comes before any change to the ball, so a blocked pass leaves the ball, its
            // state and ActionCooldown untouched.
            if (!this.BallLocked && this.TackleWindow - this.Data.teqnic / 4 > 0)
            {
                return;
            }
            if (Program.Ball == null)
            {
                return;
            }
            float txpos = x;
            float tzpos = z;
            // ActionCooldown 5 freezes Move for four calls. While the ball's Step is under 20, it
            // also stops this player from reclaiming its own pass in TryClaimBall.
            this.ActionCooldown = 5;
            Program.Ball.SetGoal(txpos, y, tzpos, this.Data.pass * 2);
            Program.Ball.Approach(null);
            Program.Ball.State = Mover.MoveState.Passing;
        }
        /// <summary>
        /// The range is half the shoot stat plus a random roll. Shoot 20 with a roll of 3 gives 13,
        /// so a distance of 12 returns true.
        /// </summary>
        public bool CanShoot()
        {
            if (this.Distance(this.Data.GoalX, 0f, this.Data.x, this.Data.z) < this.Data.shoot / 2f + Geometry.Random(this.Data.rand))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always aims at (GoalX, 0) with no range check; CanShoot is the separate range test.
        /// </summary>
        public void Shoot()
        {
            this.ShootAt(this.Data.GoalX, 0f, 0f);
        }
        /// <summary>
        /// Same as a pass, but with force shoot×2 and state Shooting, which TryClaimBall checks to block
        /// early reclaims.
        /// </summary>
        public void ShootAt(float x, float y, float z)
        {
            // Unlike PassToPoint, there is no TackleWindow gate and ActionCooldown is left as it
            // is.
            if (Program.Ball == null)
            {
                return;
            }
            float txpos = x;
            float tzpos = z;
            Program.Ball.SetGoal(txpos, y, tzpos, this.Data.shoot * 2);
            Program.Ball.Chase(null);
            Program.Ball.State = Mover.MoveState.Shooting;
        }
        /// <summary>
        /// All four distance helpers measure on x and z only; y never counts.
        /// </summary>
        public float DistanceTo(FutsalPlayerAi other)
        {
            return this.Distance(this.Data.x, this.Data.z, other.Data.x, other.Data.z);
        }
        public float DistanceToBall()
        {
            return this.Distance(this.Data.x, this.Data.z, Program.Ball.PosX, Program.Ball.PosZ);
        }
        public float DistanceToOwnGoal()
        {
            return this.Distance(this.Data.x, this.Data.z, this.Data.MyGoalX, 0f);
        }
        public float DistanceToOpponentGoal()
        {
            return this.Distance(this.Data.x, this.Data.z, this.Data.GoalX, 0f);
        }
        /// <summary>
        /// The test against goalDepth is strict, so a ball exactly goalDepth from GoalX counts as
        /// central.
        /// </summary>
        public bool IsBallCentral()
        {
            if (Math.Abs(this.Data.GoalX - Program.Ball.PosX) < FieldConstants.goalDepth)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the ball's x is within 1 of GoalX, inclusive; z is ignored.
        /// </summary>
        public bool IsBallAtCenterLine()
        {
            if (Math.Abs(this.Data.GoalX - Program.Ball.PosX) <= 1.0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tries to take the ball when close enough. The checks run in a fixed order: pass/shot
        /// protection, own hold, challenge cooldown, state OutOfBounds. Then the keeper duels with the last
        /// toucher; an outfield player takes a free ball, fails on its own team's ball, or duels
        /// the holder.
        /// </summary>
        public bool TryClaimBall()
        {
            // Reach check: the ball must lie within TimingConstants.SpeedFactor on x/z.
            if (this.DistanceToBall() > TimingConstants.SpeedFactor)
            {
                return false;
            }
            // A recovering player can claim only once the ball has travelled 20 steps. Getting
            // past this point clears its cooldown, so Move resumes unless a failure below restarts
            // it.
            if (Program.Ball.Step < 20 && this.ActionCooldown > 0)
            {
                return false;
            }
            this.ActionCooldown = 0;
            // The last passer or shooter cannot take its own ball back during the first 10 steps.
            if (Program.Ball.PreviousTarget == this)
            {
                if (Program.Ball.Step < 10 && Program.Ball.State == Mover.MoveState.Shooting)
                {
                    return false;
                }
                if (Program.Ball.Step < 10 && Program.Ball.State == Mover.MoveState.Passing)
                {
                    return false;
                }
            }
            if (Program.Ball.Target == this)
            {
                return false;
            }
            if (Program.Ball.Target != null && Program.Ball.Target.ChallengeCooldown > 0)
            {
                return false;
            }
            if (Program.Ball.State == Mover.MoveState.OutOfBounds)
            {
                return false;
            }
            // The keeper path has no team check. It duels whatever GetPreviousOrCurrent returns
            // with mode 3, or wins outright when that is null. A win sets TackleWindow 10, which
            // keeps outfield challengers off it and holds back its own pass while above teqnic/4,
            // and sets PendingPass for UpdateAttackTarget.
            if (this.Data.position == 0)
            {
                bool claimed = false;
                FutsalPlayerAi previous = Program.Ball.GetPreviousOrCurrent();
                if (previous == null)
                {
                    claimed = true;
                }
                else
                {
                    claimed = this.RollDuel(3, previous);
                }
                if (claimed)
                {
                    this.TackleWindow = 10;
                    this.PendingPass = true;
                    Program.Ball.Retreat(this);
                    return true;
                }
                // A failed keeper claim costs only a tenth of ActionRecovery, an ActionCooldown of
                // 7 with the default of 70.
                this.StartCooldown();
                return false;
            }
            else
            {
                // An opposing keeper that holds a ball at Step 0 cannot be challenged.
                if (Program.Ball.Target != null && Program.Ball.Target.Data.position == 0 && Program.Ball.Target.Data.team != this.Data.team && Program.Ball.Step == 0)
                {
                    return false;
                }
                // A pass or shot cannot be intercepted by anyone during its first 10 steps.
                if (Program.Ball.State == Mover.MoveState.Passing || Program.Ball.State == Mover.MoveState.Shooting)
                {
                    if (Program.Ball.Step <= 10)
                    {
                        return false;
                    }
                }
                int outcome = Program.Ball.CompareTeam(this.Data.team);
                if (outcome == 0)
                {
                    this.TackleWindow = 20;
                    Program.Ball.Assign(this);
                    return true;
                }
                if (outcome == 2)
                {
                    return false;
                }
                if (outcome == 1)
                {
                    FutsalPlayerAi holder = Program.Ball.Target;
                    bool flag2 = false;
                    if (holder.Data.position == 0 && holder.TackleWindow > 0)
                    {
                        return false;
                    }
                    // The tackle roll comes first (mode 2, tkkle against teqnic). A failed roll
                    // still wins when Random(10) is at most rand, a second chance that grows with
                    // rand.
                    if (this.RollDuel(2, holder))
                    {
                        flag2 = true;
                    }
                    else if (Geometry.Random(10) <= this.Data.rand)
                    {
                        flag2 = true;
                    }
                    if (flag2)
                    {
                        // The winner gets ChallengeCooldownMax, which shields it from an immediate
                        // tackle back. StartCooldown must run before Assign, while Ball.Target is
                        // still the old holder.
                        this.ChallengeCooldown = this.ChallengeCooldownMax;
                        Program.Ball.Target.StartCooldown();
                        Program.Ball.Assign(this);
                        return true;
                    }
                    // On a failed tackle the challenger is frozen, and the holder gets
                    // ChallengeCooldownMax of protection.
                    this.StartCooldown();
                    Program.Ball.Target.ChallengeCooldown = this.ChallengeCooldownMax;
                }
                return false;
            }
        }
        /// <summary>
        /// Each candidate's own pass stat sets the reach. Unlike the Find* scans, position 0 is
        /// included, and the result is null rather than an empty array when no one qualifies.
        /// </summary>
        public FutsalPlayerAi[] GetPassOptions()
        {
            List<FutsalPlayerAi> list = new List<FutsalPlayerAi>();
            for (int i = 0; i < this.Opponents.players.Length; i++)
            {
                FutsalPlayerAi candidate = this.Opponents.players[i];
                if (candidate != this && candidate.Data.reguler && this.DistanceTo(candidate) <= candidate.Data.pass)
                {
                    list.Add(candidate);
                }
            }
            if (list.Count == 0)
            {
                return null;
            }
            FutsalPlayerAi[] array = new FutsalPlayerAi[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                array[i] = list[i];
            }
            return array;
        }
        /// <summary>
        /// A null opponent always wins. Otherwise Random(10) below 4 wins at once, then a new
        /// Random(10) above 7 loses at once. Only then does mode pick a stat contest: 0 keep
        /// against teqnic, 1 pass against teqnic plus Step/3, 2 tkkle against teqnic, 3 a
        /// teqnic-based roll against shoot. Any other mode loses.
        /// </summary>
        public bool RollDuel(int mode, FutsalPlayerAi opponent)
        {
            if (opponent == null)
            {
                return true;
            }
            if (Geometry.Random(10) < 4)
            {
                return true;
            }
            if (Geometry.Random(10) > 7)
            {
                return false;
            }
            if (mode == 0 && this.Data.keep + (float)Geometry.Random(this.Data.rand) > opponent.Data.teqnic - (float)Geometry.Random(opponent.Data.rand))
            {
                return true;
            }
            if (mode == 1 && this.Data.pass + (float)Geometry.Random(this.Data.rand) > opponent.Data.teqnic + (float)Geometry.Random(opponent.Data.rand) + Program.Ball.Step / 3)
            {
                return true;
            }
            // Example for mode 2: tkkle 12 with a roll of 3 gives 15, against teqnic 14 minus a
            // roll of 2, which is 12, so the claimer wins.
            if (mode == 2 && this.Data.tkkle + (float)Geometry.Random(this.Data.rand) > opponent.Data.teqnic - (float)Geometry.Random(opponent.Data.rand))
            {
                return true;
            }
            // Mode 3 grows with the ball's Step, so a longer flight favours the claimer, while
            // Random(teqnic × 2) + 1 always takes off at least 1.
            return mode == 3 && this.Data.teqnic + (float)Geometry.Random(this.Data.rand) + Program.Ball.Step - (Geometry.Random(this.Data.teqnic * 2) + 1) > opponent.Data.shoot + (float)Geometry.Random(opponent.Data.rand);
        }
        /// <summary>
        /// With the default ActionRecovery the cooldown is 70, or 69 frozen Move calls; position 0
        /// gets 7 through integer division.
        /// </summary>
        public void StartCooldown()
        {
            this.ActionCooldown = this.ActionRecovery;
            if (this.Data.position == 0)
            {
                this.ActionCooldown /= 10;
            }
        }
        /// <summary>
        /// Only a star value of 9 or more returns true.
        /// </summary>
        public bool IsStar()
        {
            bool result = false;
            if (this.Data.star > 8)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// The bonus is hissatu minus 5 from 6 upward: 6 gives 1 and 10 gives 5, and anything below
        /// 6 gives 0.
        /// </summary>
        public int GetHissatsuBonus()
        {
            int hissatu = this.Data.hissatu;
            if (hissatu < 6)
            {
                return 0;
            }
            return hissatu - 5;
        }
        public void SetRank(int rank)
        {
            this.SlotRank = rank;
        }
        /// <summary>
        /// Returns false with no side effect when there is no ball or no holder, or for position 4.
        /// Otherwise Command is always cleared, and under Command 2 the ball first goes to the
        /// Opponents position 4 player. It returns true even when PassToPoint's TackleWindow gate
        /// holds that pass back, so the caller then skips its own pass as well.
        /// </summary>
        public bool TryTrickShot()
        {
            bool result = false;
            if (Program.Ball == null)
            {
                return result;
            }
            if (Program.Ball.Target == null)
            {
                return result;
            }
            if (this.Data.position == 4)
            {
                return result;
            }
            if (this.Command == 2)
            {
                FutsalPlayerAi forward = this.Opponents.FindByPosition(4);
                this.PassToPoint(forward.Data.x, forward.Data.y, forward.Data.z);
                result = true;
            }
            this.Command = 0;
            return result;
        }
    }
}
