/*
 * Provides two small helpers: a ranked row that prints as its rank, a separator and its label, and
 * a timed queue of cues. Enqueue stamps each entry with Environment.TickCount plus a delay and up
 * to four integer arguments. TryDequeue then returns the first due entry and removes it, so
 * callers poll it repeatedly. A Score of 0 marks an entry as due at once, and ResetTimestamps uses
 * this to flush the queue. Entries are reference objects, so queues joined by AppendFrom share
 * them.
 */
using System;
using System.Collections.Generic;

internal sealed class RankedItem
{
    public int rank;
    public string label;
    public int weight;
    public int bonus;

    public override string ToString()
    {
        // weight and bonus play no part in the text; only rank and label do.
        return rank.ToString() + StringTable.arc(125149434) + label;
    }
}
public sealed class EventQueue
{
	#region Constructor
	public EventQueue()
	{
        this.items = new List<ProfileData>();
	}
	#endregion

	#region Method
	public int GetCount()
	{
		return this.items.Count;
	}

	public void ClearAll()
	{
		this.items.Clear();
	}

	private List<ProfileData> GetItems()
	{
		return this.items;
	}
	
	/// <summary>
	/// Copies references, not entries: both queues then hold the same objects, so ResetTimestamps
	/// or ShiftTimestamps on one also changes what the other sees.
	/// </summary>
	public void AppendFrom(EventQueue other)
	{
		this.items.AddRange(other.GetItems());
	}

	/// <summary>
	/// With every Score at 0, each entry becomes due on the next TryDequeue calls and comes back
	/// with immediate set.
	/// </summary>
	public void ResetTimestamps()
	{
		for (int i = 0; i < this.items.Count; i++)
		{
			this.items[i].Score = 0;
		}
	}
	
	/// <summary>
	/// Rebases the times so the first entry's Score becomes start and the rest keep their spacing:
	/// Scores 1000 and 1500 with start 200 become 200 and 700. A start of 0 turns the first entry
	/// into an immediate one.
	/// </summary>
	public void ShiftTimestamps(int start)
	{
		int first = -1;
        for (int i = 0; i < this.items.Count; i++)
        {
            if (first < 0)
            {
                first = this.items[i].Score;
            }
            this.items[i].Score = this.items[i].Score - first + start;
        }
	}

    /// <summary>
    /// The shorter overloads fill the missing arguments with 0 and all pass through the
    /// six-argument form.
    /// </summary>
    public void Enqueue(CueKind cue, int first, int delay)
    {
        this.Enqueue(cue, first, 0, 0, delay);
    }
	
	public void Enqueue(CueKind cue, int first, int second, int third, int delay)
	{
		this.Enqueue(cue, first, second, third, 0, delay);
	}
	
	public void Enqueue(CueKind cue, int first, int second, int third, int fourth, int delay)
	{
        ProfileData entry = new ProfileData();
		// Stored as an absolute due tick, so a delay of 0 makes the entry due on the next poll.
		entry.Score = Environment.TickCount + delay;
		entry.Owner = cue;
		entry.Level = first;
		entry.Experience = second;
		entry.Wins = third;
		entry.Losses = fourth;
		
		this.items.Add(entry);
	}

    public bool TryDequeue(ref CueKind cue, ref int first, ref int second, ref int third, ref int fourth, ref bool immediate)
    {
        immediate = false;
        
        for (int i = 0; i < this.items.Count; i++)
        {
            ProfileData entry = this.items[i];
            // Entries are checked in insertion order, and the first due entry wins even if a later
            // one is older.
            // The difference stays right when TickCount wraps, about every 24.9 days.
            if (Environment.TickCount - entry.Score >= 0 || entry.Score == 0)
            {
                cue = entry.Owner;
                first = entry.Level;
                second = entry.Experience;
                third = entry.Wins;
                fourth = entry.Losses;
                if (entry.Score == 0)
                {
                    immediate = true;
                }
                this.items.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// A negative argument acts as a wildcard for that field, so (cue, -1, -1, -1, -1) removes
	/// every entry for cue. The loop runs backwards so that RemoveAt does not shift entries still
	/// to be checked.
	/// </summary>
	public void RemoveMatching(CueKind cue, int first, int second, int third, int fourth)
	{
        for (int i = this.items.Count - 1; i > -1; i--)
		{
            ProfileData entry = this.items[i];
			if (entry.Owner == cue)
			{
				if (first < 0 || entry.Level == first)
				{
					if (second < 0 || entry.Experience == second)
					{
						if (third < 0 || entry.Wins == third)
						{
							if (fourth < 0 || entry.Losses == fourth)
							{
								this.items.RemoveAt(i);
							}
						}
					}
				}
			}
		}
    }
	#endregion
	
	#region Field
    private List<ProfileData> items;
	#endregion
}
