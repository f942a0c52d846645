using System.Drawing;
using System.Windows.Forms;
using BariBariFutsal;

/// <summary>
/// The standings view MatchPanel draws through: the stage's title, the group's table and the text
/// being read out.
/// </summary>
internal sealed class CommentaryView
{
    /// <summary>Show the points column.</summary>
    public bool flagScore;
    /// <summary>Whether the stage shown is the final.</summary>
    public bool flagTournament;
    /// <summary>The phase shown: 1 group stage, 2 second stage, 3 final.</summary>
    public int nPRCnt;
    /// <summary>The group's title text.</summary>
    public string sPropRes = string.Empty;
    public string Text = string.Empty;
    public LeagData[] Rows = new LeagData[0];

    private Control control;
    private readonly Font font = new Font(FontFamily.GenericSansSerif, 24f);

    public void InitDisp(Control control)
    {
        this.control = control;
    }

    /// <summary>
    /// Starts a new stage: nothing shown yet.
    /// </summary>
    public void InitOP()
    {
        this.Text = string.Empty;
        this.sPropRes = string.Empty;
        this.Rows = new LeagData[0];
    }

    public void ShowText(string text)
    {
        this.Text = text;
        this.dispmenu();
    }

    public void UpdateGraph(LeagData[] rows)
    {
        this.Rows = rows;
        this.dispmenu();
    }

    /// <summary>
    /// Draws the title, the table (name, points, wins, draws, losses, goal difference) and the
    /// text.
    /// </summary>
    public void dispmenu()
    {
        if (this.control == null || !this.control.Visible)
        {
            return;
        }
        using (Graphics g = this.control.CreateGraphics())
        {
            g.Clear(Color.Black);
            g.DrawString(this.sPropRes, this.font, Brushes.Yellow, 10f, 10f);
            float y = 60f;
            foreach (LeagData row in this.Rows)
            {
                if (row == null)
                {
                    continue;
                }
                string line = row.teamname;
                if (this.flagScore)
                {
                    line += "  " + row.katiten + "  " + row.win + "-" + row.draw + "-" + row.lose + "  " + row.sa;
                }
                g.DrawString(line, this.font, Brushes.White, 10f, y);
                y += 40f;
            }
            g.DrawString(this.Text, this.font, Brushes.White, 10f, y + 20f);
        }
    }
}
