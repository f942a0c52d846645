using System;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Shared helpers: random numbers, number parsing, the field distance, key tests and packing of
/// int arrays into bytes and back.
/// </summary>
internal static class Geometry
{
    private static readonly System.Random random = new System.Random();

    /// <summary>
    /// A number from 0 to range - 1; 0 when range is not positive.
    /// </summary>
    public static int Random(int range)
    {
        if (range <= 0)
        {
            return 0;
        }
        return random.Next(range);
    }

    /// <summary>
    /// A skill rolled around a rating: from three quarters of it up to a quarter above it.
    /// </summary>
    public static int RandomSkill(int rating)
    {
        return rating - rating / 4 + Random(rating / 2 + 1);
    }

    /// <summary>
    /// 0 for text that is not an integer.
    /// </summary>
    public static int ParseInt(string text)
    {
        int value;
        if (text == null || !int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
        {
            return 0;
        }
        return value;
    }

    public static float ParseFloat(string text)
    {
        float value;
        if (text == null || !float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
        {
            return 0f;
        }
        return value;
    }

    /// <summary>
    /// Distance on the field between (x1, z1) and (x2, z2).
    /// </summary>
    public static float Distance(float x1, float z1, float x2, float z2)
    {
        return (float)Math.Sqrt((x1 - x2) * (x1 - x2) + (z1 - z2) * (z1 - z2));
    }

    /// <summary>
    /// Four little-endian bytes per int.
    /// </summary>
    public static byte[] ToBytes(int[] values)
    {
        byte[] bytes = new byte[values.Length * 4];
        Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
        return bytes;
    }

    public static int[] ToInts(byte[] bytes)
    {
        int[] values = new int[bytes.Length / 4];
        Buffer.BlockCopy(bytes, 0, values, 0, values.Length * 4);
        return values;
    }

    /// <summary>
    /// The digit a number key stands for, 0 to 9; -1 for any other key.
    /// </summary>
    public static int DigitOf(Keys key)
    {
        if (key >= Keys.D0 && key <= Keys.D9)
        {
            return key - Keys.D0;
        }
        if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
        {
            return key - Keys.NumPad0;
        }
        return -1;
    }

    public static bool MatchesKey(Keys key, string name)
    {
        return string.Equals(key.ToString(), name, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsUpKey(Keys key)
    {
        return key == Keys.Up || key == Keys.NumPad8;
    }

    public static bool IsDownKey(Keys key)
    {
        return key == Keys.Down || key == Keys.NumPad2;
    }

    public static bool IsLeftKey(Keys key)
    {
        return key == Keys.Left || key == Keys.NumPad4;
    }

    public static bool IsRightKey(Keys key)
    {
        return key == Keys.Right || key == Keys.NumPad6;
    }

    /// <summary>
    /// Enter, Space and Z (the pad's A button) choose.
    /// </summary>
    public static bool IsConfirmKey(Keys key)
    {
        return key == Keys.Return || key == Keys.Space || key == Keys.Z;
    }

    public static bool IsEscapeKey(Keys key)
    {
        return key == Keys.Escape;
    }

    public static bool IsQuitKey(Keys key)
    {
        return key == Keys.Escape;
    }

    public static bool IsCommandKey(Keys key)
    {
        return key == Keys.X;
    }

    public static bool IsFirstInfoKey(Keys key)
    {
        return key == Keys.C || key == Keys.F1;
    }

    public static bool IsSecondInfoKey(Keys key)
    {
        return key == Keys.V || key == Keys.F2;
    }

    public static bool IsPositionKey(Keys key)
    {
        return key == Keys.F3;
    }

    public static bool IsMenuKey(Keys key)
    {
        return key == Keys.F4;
    }

    public static bool IsPauseKey(Keys key)
    {
        return key == Keys.A || key == Keys.Pause;
    }

    /// <summary>
    /// Scrolls the view towards its start.
    /// </summary>
    public static bool IsScrollToStartKey(Keys key)
    {
        return key == Keys.Right;
    }

    /// <summary>
    /// Scrolls the view towards its end.
    /// </summary>
    public static bool IsScrollToEndKey(Keys key)
    {
        return key == Keys.Left;
    }

    public static bool IsPageUpKey(Keys key)
    {
        return key == Keys.PageUp;
    }

    public static bool IsPageDownKey(Keys key)
    {
        return key == Keys.PageDown;
    }

    public static bool IsHomeKey(Keys key)
    {
        return key == Keys.Home;
    }

    public static bool IsEndKey(Keys key)
    {
        return key == Keys.End;
    }
}
