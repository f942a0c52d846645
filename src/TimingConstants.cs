/// <summary>
/// Static timing settings: delay bounds in milliseconds and a speed factor.
/// </summary>
internal sealed class TimingConstants
{
	public static int MaxDelayMs = 27000;

	public static int MinDelayMs = 3000;

	public static float SpeedFactor = 2f;
}
