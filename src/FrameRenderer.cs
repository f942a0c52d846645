using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A double-buffered drawing surface over the match control, with the in-match menu, caption,
/// subtitle, score text and mode name drawn over the frame. MatchView draws the match itself.
/// </summary>
internal class FrameRenderer
{
    /// <summary>The frame buffer: draw on its Graphics, then Render() shows it.</summary>
    public BufferedGraphics Buffer;
    /// <summary>The control drawn on.</summary>
    public UserControl Surface;
    /// <summary>Set once the match is ready to be drawn.</summary>
    public bool IsActive;

    public Pen BoxPen = new Pen(Color.White, 2f);
    public Pen LinePen = new Pen(Color.White, 3f);
    public Pen CursorPen = new Pen(Color.Yellow, 3f);
    public Font CaptionFont = new Font(FontFamily.GenericSansSerif, 28f);
    public Font SmallFont = new Font(FontFamily.GenericSansSerif, 20f);
    public Font ScoreFont = new Font(FontFamily.GenericSansSerif, 32f);
    public Brush TextBrush = new SolidBrush(Color.White);
    public Brush HighlightBrush = new SolidBrush(Color.Yellow);
    public Brush NumberBrush = new SolidBrush(Color.White);
    public Brush BoxBrush = new SolidBrush(Color.Black);
    public Brush PanelBrush = new SolidBrush(Color.FromArgb(32, 32, 32));
    public Brush BallBrush = new SolidBrush(Color.White);
    public Brush PitchBrush = new SolidBrush(Color.DarkGreen);

    /// <summary>The menu's area.</summary>
    public Rectangle MenuArea;
    /// <summary>The caption's area.</summary>
    public Rectangle CaptionArea;
    /// <summary>The subtitle's area.</summary>
    public Rectangle SubtitleArea;

    private readonly List<string> menuTexts = new List<string>();
    private readonly List<string> menuVoices = new List<string>();
    private readonly List<int> menuValues = new List<int>();
    private readonly List<string> modeNames = new List<string>();
    private int selectedIndex = -1;
    private int mode;
    private string caption = string.Empty;
    private string subtitle = string.Empty;
    private string scoreText = string.Empty;

    public virtual void Initialize(UserControl control)
    {
        this.Surface = control;
        if (this.Buffer != null)
        {
            this.Buffer.Dispose();
        }
        Rectangle area = new Rectangle(0, 0, Math.Max(1, control.Width), Math.Max(1, control.Height));
        this.Buffer = BufferedGraphicsManager.Current.Allocate(control.CreateGraphics(), area);
    }

    public virtual void ResetMatchState()
    {
        this.ClearMenu();
        this.modeNames.Clear();
        this.mode = 0;
        this.caption = string.Empty;
        this.subtitle = string.Empty;
        this.scoreText = string.Empty;
    }

    /// <summary>
    /// Clears the frame; false while there is nothing to draw on.
    /// </summary>
    public virtual bool DrawFrame()
    {
        if (this.Buffer == null)
        {
            return false;
        }
        this.Buffer.Graphics.Clear(Color.Black);
        return true;
    }

    /// <summary>
    /// Adds one menu entry made of phrases, each [text, voice, value] as TextKeyBuilder gives
    /// them: the texts are joined, the first phrase gives the voice and the value.
    /// </summary>
    public void AddMenuItem(params string[][] parts)
    {
        string text = string.Empty;
        foreach (string[] part in parts)
        {
            text += part[0];
        }
        this.menuTexts.Add(text);
        this.menuVoices.Add(parts.Length > 0 ? parts[0][1] : string.Empty);
        this.menuValues.Add(parts.Length > 0 ? Geometry.ParseInt(parts[0][2]) : -1);
    }

    public void ClearMenu()
    {
        this.menuTexts.Clear();
        this.menuVoices.Clear();
        this.menuValues.Clear();
        this.selectedIndex = -1;
    }

    public void ClearSelection()
    {
        this.selectedIndex = -1;
    }

    public int GetMenuCount()
    {
        return this.menuTexts.Count;
    }

    public int GetSelectedIndex()
    {
        return this.selectedIndex;
    }

    public string GetSelectedText()
    {
        return this.selectedIndex < 0 ? string.Empty : this.menuTexts[this.selectedIndex];
    }

    public string GetSelectedVoice()
    {
        return this.selectedIndex < 0 ? string.Empty : this.menuVoices[this.selectedIndex];
    }

    /// <summary>
    /// The chosen entry's value; -1 with nothing chosen.
    /// </summary>
    public int GetSelectedValue()
    {
        return this.selectedIndex < 0 ? -1 : this.menuValues[this.selectedIndex];
    }

    /// <summary>
    /// 1 steps back, anything else forward; the first step chooses the first entry, and the ends
    /// hold.
    /// </summary>
    public void MoveSelection(int direction)
    {
        if (this.menuTexts.Count == 0)
        {
            return;
        }
        if (this.selectedIndex < 0)
        {
            this.selectedIndex = 0;
            return;
        }
        this.selectedIndex += direction == 1 ? -1 : 1;
        this.selectedIndex = Math.Max(0, Math.Min(this.menuTexts.Count - 1, this.selectedIndex));
    }

    public void SetCaption(string text)
    {
        this.caption = text;
    }

    public void SetSubtitle(string text)
    {
        this.subtitle = text;
    }

    public void SetScoreText(string text)
    {
        this.scoreText = text;
    }

    /// <summary>
    /// Chooses which of the mode names AddModeName(string) added is shown.
    /// </summary>
    public void SetMode(int value)
    {
        this.mode = value;
    }

    /// <summary>
    /// Adds a mode name.
    /// </summary>
    public void AddModeName(string name)
    {
        this.modeNames.Add(name);
    }

    /// <summary>
    /// Draws the menu in the area, the chosen entry highlighted.
    /// </summary>
    public void DrawMenu(Rectangle area)
    {
        for (int i = 0; i < this.menuTexts.Count; i++)
        {
            Brush brush = i == this.selectedIndex ? this.HighlightBrush : this.TextBrush;
            this.Buffer.Graphics.DrawString(this.menuTexts[i], this.SmallFont, brush, area.Left, area.Top + i * 30);
        }
    }

    /// <summary>
    /// Draws the mode name at the given line of the caption's area.
    /// </summary>
    public void DrawModeName(int line)
    {
        if (this.mode >= 0 && this.mode < this.modeNames.Count)
        {
            this.Buffer.Graphics.DrawString(this.modeNames[this.mode], this.SmallFont, this.TextBrush, this.CaptionArea.Left, this.CaptionArea.Top + line * 40);
        }
    }

    /// <summary>
    /// Draws the caption at the given line of the caption's area.
    /// </summary>
    public void DrawCaption(int line)
    {
        this.Buffer.Graphics.DrawString(this.caption, this.CaptionFont, this.TextBrush, this.CaptionArea.Left, this.CaptionArea.Top + line * 40);
    }

    /// <summary>
    /// Draws the subtitle in its area.
    /// </summary>
    public void DrawSubtitle()
    {
        this.Buffer.Graphics.DrawString(this.subtitle, this.CaptionFont, this.HighlightBrush, this.SubtitleArea);
    }

    /// <summary>
    /// Draws the score text at the top of the caption's area.
    /// </summary>
    public void DrawScore()
    {
        this.Buffer.Graphics.DrawString(this.scoreText, this.ScoreFont, this.TextBrush, this.CaptionArea.Left, this.CaptionArea.Top);
    }
}
