/*
 * Tracks one moving point on the field: its position, a goal it steps toward, and which
 * FutsalPlayerAi it is currently and previously tied to. Callers set a goal with SetGoal and then
 * call Advance once per tick. Each call moves the point Frames/30 units along the straight line to
 * the goal, and Clamp keeps it within ±goalDepth on X and ±sideWidth on Z. Chase, Approach and
 * Retreat hand over a new target through Assign, which moves the old target into PreviousTarget.
 * The query methods read both targets and return -1 or null where one is missing.
 */
using System;
using BariBariFutsal;

internal sealed partial class Mover
{
  public float PosX;
  public float PosY;
  public float PosZ;
  public float GoalX;
  public float GoalY;
  public float GoalZ;
  public FutsalPlayerAi Target;
  public FutsalPlayerAi PreviousTarget;
  public int Frames;
  public int Step;
  private Team route;
  public Mover.MoveState State;

  public void Reset()
  {
    this.PosX = 0.0f;
    this.PosY = 0.0f;
    this.PosZ = 0.0f;
    this.State = Mover.MoveState.None;
    this.Step = 0;
  }

  /// <summary>
  /// Frames is cleared, so Advance leaves a freshly placed point where it is until SetGoal supplies
  /// a new frame count.
  /// </summary>
  public void SetPosition(float x, float y, float z)
  {
    this.PosX = x;
    this.PosY = y;
    this.PosZ = z;
    this.Frames = 0;
    this.Clamp(0);
  }

  /// <summary>
  /// X is limited to ±goalDepth and Z to ±sideWidth; Y is left as it is.
  /// </summary>
  public void Clamp(int x)
  {
    if (this.PosX < -FieldConstants.goalDepth)
      this.PosX = -FieldConstants.goalDepth;
    if (this.PosX > FieldConstants.goalDepth)
      this.PosX = FieldConstants.goalDepth;
    if (this.PosZ < -FieldConstants.sideWidth)
      this.PosZ = -FieldConstants.sideWidth;
    if (this.PosZ <= FieldConstants.sideWidth)
      return;
    this.PosZ = FieldConstants.sideWidth;
  }

  /// <summary>
  /// Assign runs first and sets State to Assigned and Step to 0; the next two lines overwrite both,
  /// so Step starts at 1 and Advance counts it up.
  /// </summary>
  public void Chase(FutsalPlayerAi x)
  {
    this.Assign(x);
    this.State = Mover.MoveState.Chase;
    this.Step = 1;
  }

  /// <summary>
  /// Step stays at 0 here, so Advance does not count steps while retreating.
  /// </summary>
  public void Retreat(FutsalPlayerAi x)
  {
    this.Assign(x);
    this.State = Mover.MoveState.Retreat;
  }

  public void Approach(FutsalPlayerAi x)
  {
    this.Assign(x);
    this.State = Mover.MoveState.Approach;
    this.Step = 1;
  }

  /// <summary>
  /// PreviousTarget is replaced only when a current target exists, so assigning after a null target
  /// keeps the older previous one.
  /// </summary>
  public void Assign(FutsalPlayerAi x)
  {
    if (this.Target != null)
      this.PreviousTarget = this.Target;
    this.Target = x;
    this.State = Mover.MoveState.Assigned;
    this.Step = 0;
  }

  public void SavePrevious(FutsalPlayerAi x) => this.PreviousTarget = this.Target;

  public void SetRoute(Team x) => this.route = x;

  public Team GetRoute() => this.route;

  /// <summary>
  /// Returns 0 without a target, 2 when the target's team equals x, and 1 otherwise.
  /// </summary>
  public int CompareTeam(int x)
  {
    if (this.Target == null)
      return 0;
    return this.Target.Data.team != x ? 1 : 2;
  }

  public void Advance()
  {
    // The scale makes each move Frames/30 long. For example, Frames 60 with the goal 3 away on X
    // and 4 on Z gives distance 5, scale 0.4, and steps of 1.2 and 1.6.
    float stepScale = this.Frames / 30f / (float) Math.Sqrt(Math.Pow((double) this.GoalX - (double) this.PosX, 2.0) + Math.Pow((double) this.GoalZ - (double) this.PosZ, 2.0));
    float stepX = stepScale * Math.Abs(this.GoalX - this.PosX);
    float stepZ = stepScale * Math.Abs(this.GoalZ - this.PosZ);
    // Only Chase and Approach start Step at 1, so only they are counted here.
    if (this.Step > 0.0)
      ++this.Step;
    if (this.GoalX != this.PosX)
    {
      // A positive X step below 0.001 is raised to 0.001 so that tiny X gaps still close.
      if (stepX > 0.0 && stepX < 1.0 / 1000.0)
        stepX = 1f / 1000f;
      if (this.GoalX < this.PosX)
        stepX *= -1f;
      this.PosX += stepX;
    }
    if (this.GoalZ != this.PosZ)
    {
      if (this.GoalZ < this.PosZ)
        stepZ *= -1f;
      this.PosZ += stepZ;
    }
    this.Clamp(0);
  }

  public void SetGoal(float x, float y, float z, int frames)
  {
    this.Frames = frames;
    this.GoalX = x;
    this.GoalY = y;
    this.GoalZ = z;
  }

  /// <summary>
  /// Returns false once the state is OutOfBounds; otherwise true when Z is on or beyond a sideline,
  /// which after Clamp means exactly on it.
  /// </summary>
  public bool IsOutsideZ()
  {
    if (this.State == Mover.MoveState.OutOfBounds)
      return false;
    return this.PosZ >= FieldConstants.sideWidth || this.PosZ <= -FieldConstants.sideWidth;
  }

  /// <summary>
  /// Returns true only on the first call where X is at or past ±goalDepth. It then sets the state
  /// to OutOfBounds, so later calls return false.
  /// </summary>
  public bool CheckOutOfBounds()
  {
    if (this.State == Mover.MoveState.OutOfBounds)
      return false;
    if (this.PosX < FieldConstants.goalDepth && this.PosX > -FieldConstants.goalDepth)
      return false;
    this.State = Mover.MoveState.OutOfBounds;
    return true;
  }

  public FutsalPlayerAi GetPreviousOrCurrent() => this.PreviousTarget == null ? this.Target : this.PreviousTarget;

  public FutsalPlayerAi GetCurrentOrPrevious() => this.Target == null ? this.PreviousTarget : this.Target;

  public int GetTargetNo()
  {
    return this.Target != null ? this.Target.Data.no : -1;
  }

  public int GetTargetPosition()
  {
    return this.Target != null ? this.Target.Data.position : -1;
  }

  public int GetPreviousNo()
  {
    return this.PreviousTarget != null ? this.PreviousTarget.Data.no : -1;
  }

  /// <summary>
  /// The previous target's shoot count minus Step: shoot 5 and Step 3 gives 2. Returns 1 when there
  /// is no previous target.
  /// </summary>
  public int GetRemainingShots()
  {
    return this.PreviousTarget != null ? this.PreviousTarget.Data.shoot - this.Step : 1;
  }

  /// <summary>
  /// The float distance is truncated toward zero.
  /// </summary>
  public int GetDistance() => (int) Geometry.Distance(this.PosX, this.PosZ, this.GoalX, this.GoalZ);

  public bool IsPreviousInRange()
  {
    return this.State == Mover.MoveState.Approach && this.PreviousTarget != null && Math.Abs(this.PreviousTarget.Data.GoalX - this.PreviousTarget.Data.x) < 4.0;
  }

  /// <summary>
  /// Compares the target's own x,z with its GoalX at z 0, and counts anything under 2 units as
  /// reached.
  /// </summary>
  public bool HasReachedGoal()
  {
    return this.Target != null && Geometry.Distance(this.Target.Data.x, this.Target.Data.z, this.Target.Data.GoalX, 0.0f) < 2.0;
  }

  /// <summary>
  /// Also true when there is no target at all.
  /// </summary>
  public bool IsTargetAway()
  {
    return this.Target == null || Geometry.Distance(this.Target.Data.x, this.Target.Data.z, this.PosX, this.PosZ) > 1.0;
  }
}
