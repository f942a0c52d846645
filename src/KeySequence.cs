/*
 * Collects up to three digit entries, one per key, after Activate arms it. ProcessKey turns a key
 * into a digit, and ProcessStep advances Stage from 0 to 1 to 2, storing FirstValue, SecondValue
 * and ThirdValue in turn. A first digit above 6 makes the sequence finish after two entries. The
 * caller reads the result with ReadAndReset or ReadAltAndReset, which also disarm it.
 */
using System.Windows.Forms;

public sealed class KeySequence
{
    private bool active;
    public int Stage;
    public int FirstValue;
    public int AltFirstValue;
    public int Offset;
    public int SecondValue;
    public int ThirdValue;
    private bool shortSequence;

    public KeySequence.InputResult ProcessKey(Keys key)
    {
        if (!this.active)
        {
            // Keys are ignored until Activate; Reset, a 0 first entry and a third entry all disarm
            // it.
            return KeySequence.InputResult.なし;
        }
        int value = Geometry.DigitOf(key);
        // A negative result from Geometry.DigitOf is answered with 範囲外 and leaves Stage unchanged.
        if (value < 0)
        {
            return KeySequence.InputResult.範囲外;
        }
        return this.ProcessStep(value);
    }

    public KeySequence.InputResult ProcessStep(int value)
    {
        if (this.Stage == 0)
        {
            // A 0 as the first entry clears everything, including active, so later keys return なし
            // until Activate is called again.
            if (value == 0)
            {
                this.Reset();
                return KeySequence.InputResult.クリア;
            }
            // Example: a first entry of 7 sets shortSequence, so the second entry already returns
            // 完了; a first entry of 6 or less needs three entries.
            if (value > 6)
            {
                this.shortSequence = true;
            }
            this.FirstValue = value;
            this.Stage++;
            return KeySequence.InputResult.OK;
        }
        if (this.Stage == 1)
        {
            this.SecondValue = value;
            // In the short case Stage stays 1 and active stays true, so a further entry overwrites
            // SecondValue and returns 完了 again.
            if (this.shortSequence)
            {
                return KeySequence.InputResult.完了;
            }
            this.Stage++;
            return KeySequence.InputResult.OK;
        }
        if (this.Stage == 2)
        {
            this.ThirdValue = value;
            this.active = false;
            return KeySequence.InputResult.完了;
        }
        // Only reachable if the public Stage field was set above 2 from outside.
        return KeySequence.InputResult.範囲外;
    }

    public void ReadAndReset(ref int first, ref int second, ref int third)
    {
        first = this.FirstValue;
        second = this.SecondValue;
        third = this.ThirdValue;
        this.Reset();
    }

    public void ReadAltAndReset(ref int first, ref int second, ref int third)
    {
        first = this.AltFirstValue;
        second = this.SecondValue;
        third = this.ThirdValue;
        this.Reset();
    }

    public void Reset()
    {
        this.Stage = 0;
        this.FirstValue = 0;
        this.AltFirstValue = 0;
        this.Offset = 0;
        this.SecondValue = 0;
        this.ThirdValue = 0;
        this.active = false;
        this.shortSequence = false;
    }

    public void Activate()
    {
        this.Reset();
        this.active = true;
    }

    public bool IsActive()
    {
        return this.active;
    }

    public int GetStage()
    {
        return this.Stage;
    }

    public enum InputResult
    {
        なし,
        範囲外,
        OK,
        完了,
        クリア
    }
}
