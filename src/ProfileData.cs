/*
 * Plain record of a score, owner kind, level, experience, wins and losses.
 */
using System.Runtime.Remoting;

public sealed class ProfileData
{
	public int Score;

	public CueKind Owner;

	public int Level;

	public int Experience;

	public int Wins;

	public int Losses;
}
