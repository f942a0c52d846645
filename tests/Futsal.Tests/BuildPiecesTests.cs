/*
 * Unit tests of helpers that need no window: ScheduleParser's slot pick and name lookups over
 * records built by Record, SlotTracker's check that all slots agree, and KeySequence's entry of
 * values key by key. Each test makes its own object, so nothing carries over between them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BariBariFutsal;
using Xunit;

public class BuildPiecesTests
{
    /// <summary>
    /// Builds a record from four numbers and a text; the tests put -1 in positions a record leaves
    /// unused.
    /// </summary>
    private static ScheduleRecord Record(int a, int b, int c, int d, string text)
    {
        return new ScheduleRecord { First = a, Second = b, Third = c, Fourth = d, Text = text };
    }

    [Fact]
    public void PickRandomSlotChoosesAmongMatchingRecordsAndGivesOneWithNoMatch()
    {
        var parser = new ScheduleParser();
        var records = new List<ScheduleRecord>
        {
            Record(3, -1, -1, 7, "a"),
            Record(3, -1, -1, 8, "b"),
            Record(4, -1, -1, 9, "c"),
        };
        // PickSlot picks at random among matching records, so twenty draws check that it only
        // yields 7 or 8, the Fourth values of the two records whose First is 3.
        for (int i = 0; i < 20; i++)
        {
            Assert.Contains(parser.PickSlot(records, 3), new[] { 7, 8 });
        }
        Assert.Equal(9, parser.PickSlot(records, 4));
        // No record has First 5, so the result is 1.
        Assert.Equal(1, parser.PickSlot(records, 5));
    }

    [Fact]
    public void FindNameMatchesAllFourNumbersAndTrimsTheText()
    {
        var parser = new ScheduleParser();
        var records = new List<ScheduleRecord> { Record(2, 5, -1, -1, "  five"), Record(2, -1, -1, -1, "two") };
        Assert.Equal("five", parser.FindNameByStage(records, 2, 5));
        Assert.Equal("two", parser.FindName(records, 2));
        // Stage 6 matches no record, and the result is the empty string.
        Assert.Equal(string.Empty, parser.FindNameByStage(records, 2, 6));
    }

    [Fact]
    public void SlotTrackerReportsOnceEverySlotAgreesAndThenClears()
    {
        var tracker = new SlotTracker();
        tracker.Initialize(2);
        // Slot 1 is still unset, so false. Slot 1's 5 then disagrees with slot 0's 4, and only its
        // 4 makes both agree. That report empties the tracker, so HasAnyValue turns false.
        Assert.False(tracker.Record(0, 4));
        Assert.True(tracker.HasAnyValue());
        Assert.False(tracker.Record(1, 5));
        Assert.True(tracker.Record(1, 4));
        Assert.False(tracker.HasAnyValue());
    }

    [Fact]
    public void KeySequenceTakesThreeValuesOrTwoAfterAHighFirst()
    {
        var sequence = new KeySequence();
        sequence.Activate();
        // Top-row and keypad digits both count, and Q is refused as out of range. The third value
        // completes the entry and deactivates the sequence.
        Assert.Equal(KeySequence.InputResult.OK, sequence.ProcessKey(Keys.D3));
        Assert.Equal(KeySequence.InputResult.範囲外, sequence.ProcessKey(Keys.Q));
        Assert.Equal(KeySequence.InputResult.OK, sequence.ProcessKey(Keys.NumPad1));
        Assert.Equal(KeySequence.InputResult.完了, sequence.ProcessKey(Keys.D2));
        Assert.False(sequence.IsActive());
        int first = 0, second = 0, third = 0;
        sequence.ReadAndReset(ref first, ref second, ref third);
        Assert.Equal(new[] { 3, 1, 2 }, new[] { first, second, third });

        sequence.Activate();
        // Through ProcessStep, 8 followed by 4 completes with two values, but unlike the key path
        // the sequence stays active.
        sequence.ProcessStep(8);
        Assert.Equal(KeySequence.InputResult.完了, sequence.ProcessStep(4));
        Assert.True(sequence.IsActive());


        sequence.Activate();
        // A step of 0 clears the entry, and a digit key afterwards gives no result.
        Assert.Equal(KeySequence.InputResult.クリア, sequence.ProcessStep(0));
        Assert.Equal(KeySequence.InputResult.なし, sequence.ProcessKey(Keys.D1));
    }
}
