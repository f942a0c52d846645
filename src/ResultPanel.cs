using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows result lines, speaks them, and reports a released key to its CommandHandler, like
/// LyricsView does for menus.
/// </summary>
public sealed class ResultPanel : UserControl
{
    private CommandHandler commandHandler;
    private readonly List<string> lines = new List<string>();
    private readonly List<string> voices = new List<string>();
    private readonly Font lineFont = new Font(FontFamily.GenericSansSerif, 32f);

    public ResultPanel()
    {
        this.KeyUp += new KeyEventHandler(this.ResultPanel_KeyUp);
        this.Paint += new PaintEventHandler(this.ResultPanel_Paint);
    }

    public void ClearLines()
    {
        this.lines.Clear();
        this.voices.Clear();
    }

    /// <summary>
    /// Adds an entry [text, voice, id] as TextKeyBuilder gives it.
    /// </summary>
    public void AddEntry(string[] entry)
    {
        this.lines.Add(entry[0]);
        this.voices.Add(entry[1]);
    }

    public void AddLine(string line)
    {
        this.lines.Add(line);
    }

    public void AddCommandHandler(CommandHandler handler)
    {
        this.commandHandler += handler;
    }

    /// <summary>
    /// Shows the lines and says them.
    /// </summary>
    public void ShowLines()
    {
        AppState.Navigation.SpeakParts(string.Join(Environment.NewLine, this.lines.ToArray()), this.voices.ToArray());
        this.Invalidate();
    }

    private void ResultPanel_Paint(object sender, PaintEventArgs e)
    {
        for (int i = 0; i < this.lines.Count; i++)
        {
            e.Graphics.DrawString(this.lines[i], this.lineFont, Brushes.White, 10f, 10f + i * 60f);
        }
    }

    private void ResultPanel_KeyUp(object sender, KeyEventArgs e)
    {
        if (this.Visible && this.commandHandler != null)
        {
            this.commandHandler((int)e.KeyCode);
        }
    }
}
