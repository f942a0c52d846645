/*
 * Draws one match frame into the inherited off-screen Buffer: two side team panels, a clock strip,
 * the pitch with the players whose reguler flag is set, the ball and an optional grid cursor, a
 * message box, then the inherited overlays, and finally renders the buffer. Initialize has to run
 * first, because it lays out every area from the control size before calling ResetMatchState,
 * which places the subtitle below messageArea. Pitch coordinates have their origin at the pitch
 * centre and are scaled so that goalDepth units span half the pitch width and sideWidth units half
 * its height. Callers feed state in through the public fields and the cursor methods.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BariBariFutsal;

internal sealed class MatchView : FrameRenderer
{
	private Rectangle clockArea;

	private Rectangle pitchArea;

	private Rectangle messageArea;

	/// <summary>
	/// Index 0 is the left panel and index 1 the right one; DrawFrame pairs them with Teams[0] and
	/// Teams[1].
	/// </summary>
	private Rectangle[] teamAreas;

	public Mover Ball;

	public Team[] Teams;

	/// <summary>
	/// Counts tenths of a second despite its name: DrawClock takes 600 per minute and 10 per
	/// second.
	/// </summary>
	public int ElapsedSeconds;

	/// <summary>
	/// Disc diameters in pixels; both sprites are centred on their mapped pitch position.
	/// </summary>
	private int playerSize = 50;

	private int ballSize = 20;

	public List<string> Messages;

	public bool ShowScoreTotals;

	private bool cursorVisible;

	/// <summary>
	/// Cursor position in grid cells from the pitch centre; MoveCursorX and MoveCursorY keep it
	/// within plus or minus goalDepth and sideWidth, while ShowCursor sets it unchecked.
	/// </summary>
	private int cursorX;

	private int cursorY;

	public MatchView()
	{
		this.Messages = new List<string>();
	}

	~MatchView()
	{
	}

	public override void ResetMatchState()
	{
		// Uses messageArea.Bottom, so the subtitle sits right under the message box only after
		// Initialize has laid that box out.
		this.SubtitleArea = new Rectangle(this.Surface.Width / 2, this.messageArea.Bottom, this.Surface.Width / 3, this.Surface.Bottom / 3);
		this.CaptionArea = new Rectangle(this.Surface.Width / 4, 50, this.Surface.Width / 2, this.Surface.Bottom / 3 * 2 - 50);
		// The cursor is hidden and parked at cell (-1, -1), so a new match starts without a
		// selection box.
		this.cursorVisible = false;
		this.cursorX = -1;
		this.cursorY = -1;
		// Sets the caption, then hands fifteen table strings to AddModeName in this fixed order.
		this.SetCaption(StringTable.arc(125151065));
		this.AddModeName(StringTable.arc(125151060));
		this.AddModeName(StringTable.arc(125151098));
		this.AddModeName(StringTable.arc(125150859));
		this.AddModeName(StringTable.arc(125150874));
		this.AddModeName(StringTable.arc(125150889));
		this.AddModeName(StringTable.arc(125150906));
		this.AddModeName(StringTable.arc(125150920));
		this.AddModeName(StringTable.arc(125150942));
		this.AddModeName(StringTable.arc(125150947));
		this.AddModeName(StringTable.arc(125150972));
		this.AddModeName(StringTable.arc(125150735));
		this.AddModeName(StringTable.arc(125150751));
		this.AddModeName(StringTable.arc(125150760));
		this.AddModeName(StringTable.arc(125150781));
		this.AddModeName(StringTable.arc(125150786));
	}

	public override void Initialize(UserControl control)
	{
		base.Initialize(control);
		// Example for a control 1200 wide with Bottom 900: clock at x 200, width 800, height 50;
		// pitch at (200, 50) sized 800 x 550; message box at (600, 50) sized 600 x 250; panels 180
		// wide at x 10 and x 1010. Division runs before multiplication, so a width of 1000 gives
		// 1000 / 3 * 2 = 666.
		this.clockArea = new Rectangle(control.Width / 6, 0, control.Width / 3 * 2, 50);
		this.pitchArea = new Rectangle(control.Width / 6, 50, control.Width / 3 * 2, control.Bottom / 3 * 2 - 50);
		// The menu box takes the left half and overlaps the pitch area.
		this.MenuArea = new Rectangle(0, 50, control.Width / 2, control.Bottom / 3 * 2 - 50);
		this.messageArea = new Rectangle(control.Width / 2, 50, control.Width / 2, control.Bottom / 3 - 50);
		this.teamAreas = new Rectangle[2];
		this.teamAreas[0] = new Rectangle(10, 10, control.Width / 6 - 20, control.Bottom / 3 * 2);
		this.teamAreas[1] = new Rectangle(control.Width / 6 * 5 + 10, 10, control.Width / 6 - 20, control.Bottom / 3 * 2);
		// Runs after the areas exist because ResetMatchState derives the subtitle box from
		// messageArea.
		this.ResetMatchState();
	}

	public override bool DrawFrame()
	{
		// Returns false without drawing when there is no buffer, the view is inactive or the base
		// frame refused; only a fully drawn frame returns true.
		if (this.Buffer == null)
		{
			return false;
		}
		if (!this.IsActive)
		{
			return false;
		}
		if (!base.DrawFrame())
		{
			return false;
		}
		// Only the array is checked here; DrawTeamPanel itself skips a null team or one without
		// players or data.
		if (this.Teams != null)
		{
			this.DrawTeamPanel(this.teamAreas[0], this.Teams[0]);
			this.DrawTeamPanel(this.teamAreas[1], this.Teams[1]);
		}
		// Painter order: later calls draw over earlier ones, so the pitch is filled before
		// players, ball and cursor, and the menu, subtitle, score and mode name sit on top of the
		// pitch.
		this.DrawClock(this.clockArea);
		this.DrawGoal(this.pitchArea);
		this.DrawPlayers(this.pitchArea);
		this.DrawBall(this.pitchArea);
		this.DrawCursor(this.pitchArea);
		this.DrawMessages(this.messageArea);
		this.DrawCaption(1);
		this.DrawMenu(this.MenuArea);
		this.DrawSubtitle();
		this.DrawScore();
		this.DrawModeName(1);
		// Render is called once, after every layer has been drawn.
		this.Buffer.Render();
		return true;
	}

	public void DrawMessages(Rectangle area)
	{
		if (this.Messages == null)
		{
			return;
		}
		// A null or empty list draws no box at all.
		if (this.Messages.Count == 0)
		{
			return;
		}
		this.Buffer.Graphics.FillRectangle(this.BoxBrush, area);
		this.Buffer.Graphics.DrawRectangle(this.BoxPen, area.Left, area.Top, area.Width, area.Height);
		for (int i = 0; i < this.Messages.Count; i++)
		{
			// Each message is placed 70 px below the previous one from the box's top-left corner;
			// the text is not clipped to the box height.
			this.Buffer.Graphics.DrawString(this.Messages[i], this.CaptionFont, this.HighlightBrush, area.Left, area.Top + i * 70);
		}
	}

	public void DrawClock(Rectangle area)
	{
		// Example: 1234 gives 2 minutes and 123 % 60 = 3 seconds; the trailing tenth is dropped
		// and minutes have no upper limit.
		int minutes = this.ElapsedSeconds / 600;
		int seconds = this.ElapsedSeconds / 10 % 60;
		string text = minutes.ToString() + StringTable.arc(125150807) + seconds.ToString(StringTable.arc(125150831));
		this.Buffer.Graphics.FillRectangle(this.BoxBrush, area);
		this.Buffer.Graphics.DrawRectangle(this.BoxPen, area.Left, area.Top, area.Width, area.Height);
		this.Buffer.Graphics.DrawString(text, this.ScoreFont, this.TextBrush, area.Left, area.Top);
	}

	public void DrawGoal(Rectangle area)
	{
		// (centerX, centerY) is the pitch centre. The halfway line, the 100 px centre circle and the two
		// 50 x 120 boxes are laid out from it.
		float centerX = area.Left + area.Width / 2f;
		float centerY = area.Top + area.Height / 2f;
		// The fill comes first so the markings, and every later layer, are painted on top of it.
		this.Buffer.Graphics.FillRectangle(this.PitchBrush, area);
		this.Buffer.Graphics.DrawRectangle(this.LinePen, area.Left, area.Top, area.Width, area.Height);
		this.Buffer.Graphics.DrawLine(this.LinePen, centerX, area.Top, centerX, area.Bottom);
		this.Buffer.Graphics.DrawEllipse(this.LinePen, centerX - 50f, centerY - 50f, 100f, 100f);
		this.Buffer.Graphics.DrawRectangle(this.LinePen, area.Left, centerY - 60f, 50f, 120f);
		this.Buffer.Graphics.DrawRectangle(this.LinePen, area.Right - 50, centerY - 60f, 50f, 120f);
	}

	public void DrawPlayers(Rectangle area)
	{
		if (this.Teams == null)
		{
			return;
		}
		if (this.Teams[0].players == null)
		{
			return;
		}
		// Pixel centre of the pitch; each player's scaled offset is added to it.
		int left = (int)(area.Left + area.Width / 2f);
		int top = (int)(area.Top + area.Height / 2f);
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < this.Teams[i].players.Length; j++)
			{
				PlayerData playerData = this.Teams[i].players[j].Data;
				// Players without the reguler flag are not drawn.
				if (playerData.reguler)
				{
					// Example: an 800 px wide pitch with goalDepth 20 maps x = 10 to 400 / 20 * 10
					// = 200 px right of centre; the int cast truncates toward zero.
					int playerX = left + (int)(area.Width / 2f / FieldConstants.goalDepth * playerData.x);
					int playerY = top + (int)(area.Height / 2f / FieldConstants.sideWidth * playerData.z);
					Rectangle rect = new Rectangle(playerX - this.playerSize / 2, playerY - this.playerSize / 2, this.playerSize, this.playerSize);
					// Colour follows each team's tacticIndex, not its array slot: 0 is blue and
					// any other value red.
					if (this.Teams[i].tacticIndex == 0)
					{
						this.Buffer.Graphics.FillEllipse(Brushes.Blue, rect);
					}
					else
					{
						this.Buffer.Graphics.FillEllipse(Brushes.Red, rect);
					}
					// The label starts 5 px up and left of the disc centre.
					this.Buffer.Graphics.DrawString(playerData.position.ToString(), this.SmallFont, this.NumberBrush, playerX - 5, playerY - 5);
				}
			}
		}
	}

	public void DrawBall(Rectangle area)
	{
		if (this.Ball == null)
		{
			return;
		}
		int left = (int)(area.Left + area.Width / 2f);
		int top = (int)(area.Top + area.Height / 2f);
		// Same mapping as DrawPlayers, using the ball's PosX and PosZ.
		int ballX = left + (int)(area.Width / 2f / FieldConstants.goalDepth * this.Ball.PosX);
		int ballY = top + (int)(area.Height / 2f / FieldConstants.sideWidth * this.Ball.PosZ);
		Rectangle rect = new Rectangle(ballX - this.ballSize / 2, ballY - this.ballSize / 2, this.ballSize, this.ballSize);
		this.Buffer.Graphics.FillEllipse(this.BallBrush, rect);
	}

	public void DrawTeamPanel(Rectangle area, Team team)
	{
		if (team == null)
		{
			return;
		}
		if (team.players == null)
		{
			return;
		}
		if (team.data == null)
		{
			return;
		}
		// Vertical layout: 80 px after the name, 80 px after the score line, then 50 px per
		// regular player.
		int top = area.Top;
		this.Buffer.Graphics.FillRectangle(this.PanelBrush, area);
		this.Buffer.Graphics.DrawString(team.data.name, this.SmallFont, this.TextBrush, area.Left + 10, top);
		top += 80;
		// Shows team.SumValues() when totals are on, otherwise the team's tokuten.
		if (this.ShowScoreTotals)
		{
			this.Buffer.Graphics.DrawString(team.SumValues().ToString(), this.SmallFont, this.TextBrush, area.Left + 10, top);
		}
		else
		{
			this.Buffer.Graphics.DrawString(team.data.tokuten.ToString(), this.SmallFont, this.TextBrush, area.Left + 10, top);
		}
		top += 80;
		for (int i = 0; i < team.players.Length; i++)
		{
			PlayerData playerData = team.players[i].Data;
			// Players without the reguler flag take no roster line, so the spacing counts only
			// regulars.
			if (playerData.reguler)
			{
				// The roster line matches by reference against Program.Ball.Target, and the
				// matching player is drawn in the highlight brush.
				if (Program.Ball.Target == team.players[i])
				{
					this.Buffer.Graphics.DrawString(playerData.position.ToString() + StringTable.arc(125149434) + playerData.name, this.SmallFont, this.HighlightBrush, area.Left + 10, top);
				}
				else
				{
					this.Buffer.Graphics.DrawString(playerData.position.ToString() + StringTable.arc(125149434) + playerData.name, this.SmallFont, this.TextBrush, area.Left + 10, top);
				}
				top += 50;
			}
		}
	}

	public void DrawCursor(Rectangle area)
	{
		if (!this.cursorVisible)
		{
			return;
		}
		int centerX = (int)(area.Left + area.Width / 2f);
		int centerY = (int)(area.Top + area.Height / 2f);
		// Cell size uses integer division, so the cursor grid can be slightly smaller than the
		// pitch. For an 800 px pitch with goalDepth 20, each cell is 20 px.
		int cellWidth = area.Width / (FieldConstants.goalDepth * 2);
		int cellHeight = area.Height / (FieldConstants.sideWidth * 2);
		// Example: cellWidth 20 and cursorX 3 put the cell's left edge 60 px right of centre; cell
		// (0, 0) has its top-left corner at the centre.
		int cellLeft = centerX + this.cursorX * cellWidth;
		int cellTop = centerY + this.cursorY * cellHeight;
		this.Buffer.Graphics.DrawRectangle(this.CursorPen, cellLeft, cellTop, cellWidth, cellHeight);
	}

	public void UpdateSelection()
	{
		if (Program.Ball == null)
		{
			return;
		}
		if (Program.Ball.Target == null)
		{
			return;
		}
	}

	public void HideCursor()
	{
		this.cursorVisible = false;
	}

	public void ShowCursor(int x, int y)
	{
		this.cursorVisible = true;
		this.cursorX = x;
		this.cursorY = y;
	}

	/// <summary>
	/// Any positive direction steps right; zero or a negative value steps left. Example with
	/// goalDepth 20: at 20, MoveCursorX(1) gives 21, which is clamped back to 20 and returned.
	/// </summary>
	public int MoveCursorX(int direction)
	{
		if (direction > 0)
		{
			this.cursorX++;
		}
		else
		{
			this.cursorX--;
		}
		if (this.cursorX < -FieldConstants.goalDepth)
		{
			this.cursorX = -FieldConstants.goalDepth;
		}
		if (this.cursorX > FieldConstants.goalDepth)
		{
			this.cursorX = FieldConstants.goalDepth;
		}
		return this.cursorX;
	}

	/// <summary>
	/// Same stepping and clamping as MoveCursorX, bounded by plus or minus sideWidth.
	/// </summary>
	public int MoveCursorY(int direction)
	{
		if (direction > 0)
		{
			this.cursorY++;
		}
		else
		{
			this.cursorY--;
		}
		if (this.cursorY < -FieldConstants.sideWidth)
		{
			this.cursorY = -FieldConstants.sideWidth;
		}
		if (this.cursorY > FieldConstants.sideWidth)
		{
			this.cursorY = FieldConstants.sideWidth;
		}
		return this.cursorY;
	}

	public void AddMessage(string message)
	{
		// The new text shows on the next DrawMessages call, below the earlier ones.
		this.Messages.Add(message);
	}

	public void ClearMessages()
	{
		this.Messages.Clear();
	}
}
