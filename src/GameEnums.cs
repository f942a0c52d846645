/// <summary>
/// The channel a match cue is played on.
/// </summary>
public enum CueKind
{
    /// <summary>
    /// なし is 0, so a CueKind field that has not been set holds it.
    /// </summary>
    なし,
    システム,
    実況,
    実況2,
    実況チーム,
    効果音,
    BGM,
    アニメ,
    オープニング,
    クリア
}

public enum MatchPhase
{
    /// <summary>
    /// NotStarted is 0, the value a new MatchPhase field starts with.
    /// </summary>
    NotStarted,
    Opening,
    FirstHalf,
    HalfTime,
    SecondHalf,
    SetPiece,
    Shootout,
    Finished
}

public enum AttackPlan
{
    /// <summary>
    /// None is 0 and so the default plan.
    /// </summary>
    None,
    Kickoff,
    Attack,
    Defend,
    Stopped
}

public enum SelectionMode
{
    None,
    PlayerOrder,
    Formation,
    MarkTarget,
    MovePosition,
    PlayerInfo
}

public delegate void CommandHandler(int command);

public delegate void MatchEventHandler(int kind, int value, int[] data);

public delegate void ChoiceHandler(int id);

internal sealed partial class Mover
{
    public enum MoveState
    {
        /// <summary>
        /// None is 0, the state a MoveState field holds until one is set.
        /// </summary>
        None,
        Chase,
        Retreat,
        Approach,
        Assigned,
        OutOfBounds,
        Shooting,
        Passing
    }
}
