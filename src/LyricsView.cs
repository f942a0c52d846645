/*
 * Shows a keyboard-driven list of item titles on a black background, laid out in columns, and
 * reports the chosen item's id to subscribed ChoiceHandler delegates. Callers fill it with
 * ClearItems and AddItem, set the heading and data path, then call Show. Show resets the
 * selection, plays music from the path if one is set, speaks the heading and first item, and takes
 * focus. Load must run before any items are added, because it creates the lists. On key release
 * the selection moves and is clamped, with sound and speech feedback; a confirm key only counts if
 * a KeyDown reached this control first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public sealed class LyricsView : UserControl
{
	public LyricsView()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// Combines the handler with a snapshot of the field and swaps it in with CompareExchange,
	/// retrying if another thread changed the field in between, so concurrent subscriptions are not
	/// lost.
	/// </summary>
	public void SubscribeChosen(ChoiceHandler handler)
	{
		ChoiceHandler current = this.chosenHandler;
		for (;;)
		{
			ChoiceHandler previous = current;
			ChoiceHandler combined = (ChoiceHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange<ChoiceHandler>(ref this.chosenHandler, combined, previous);
			if (current == previous)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same compare-and-swap retry loop as SubscribeChosen, with Delegate.Remove.
	/// </summary>
	public void UnsubscribeChosen(ChoiceHandler handler)
	{
		ChoiceHandler current = this.chosenHandler;
		for (;;)
		{
			ChoiceHandler previous = current;
			ChoiceHandler removed = (ChoiceHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange<ChoiceHandler>(ref this.chosenHandler, removed, previous);
			if (current == previous)
			{
				break;
			}
		}
	}

	/// <summary>
	/// The lists are created here rather than in the constructor, so ClearItems or AddItem called
	/// before Load would find them null.
	/// </summary>
	private void LyricsView_Load(object sender, EventArgs e)
	{
		this.titles = new List<string>();
		this.details = new List<string>();
		this.ids = new List<int>();
		this.columnOffsets = new List<int>();
		this.InitializeStyle();
		this.ScrollEnabled = false;
	}

	public void ClearItems()
	{
		this.titles.Clear();
		this.details.Clear();
		this.ids.Clear();
		this.columnOffsets.Clear();
	}

	/// <summary>
	/// Needs at least two elements: the title, then the subtitle.
	/// </summary>
	public void SetHeadings(string[] headings)
	{
		this.SetTitleAndSubtitle(headings[0], headings[1]);
	}

	public void SetTitleAndSubtitle(string title, string subtitle)
	{
		this.title = title;
		this.subtitle = subtitle;
	}

	public void SetDataPath(string path)
	{
		this.dataPath = path;
	}

	/// <summary>
	/// Needs three elements; the third is parsed as the item id.
	/// </summary>
	public void AddItemFromArray(string[] values)
	{
		this.AddItem(values[0], values[1], Geometry.ParseInt(values[2]));
	}

	/// <summary>
	/// The titles, details and ids lists stay parallel by index; columnOffsets is rebuilt by
	/// DrawItems instead.
	/// </summary>
	public void AddItem(string title, string detail, int id)
	{
		this.titles.Add(title);
		this.details.Add(detail);
		this.ids.Add(id);
	}

	private void InitializeStyle()
	{
		this.BackColor = Color.Black;
		this.itemFont = new Font(StringTable.arc(125150281), 40f);
		this.normalBrush = new SolidBrush(Color.White);
		this.highlightBrush = new SolidBrush(Color.Yellow);
	}

	private void LyricsView_Paint(object sender, PaintEventArgs e)
	{
		if (!this.Visible)
		{
			return;
		}
		this.DrawItems(e.Graphics);
	}

	public void Repaint()
	{
		using (Graphics graphics = this.CreateGraphics())
		{
			this.DrawItems(graphics);
		}
	}

	/// <summary>
	/// Each item is drawn 70 px below the previous one, and the first sits at y=70 under the title.
	/// Once y+140 exceeds the height, the next item starts a new column 400 px to the right. With
	/// Height 385, the items land at y=70, 140, 210 and 280; since 280+140=420&gt;385,
	/// firstColumnBreak becomes 3 and columnOffsets becomes [0, 410].
	/// </summary>
	public void DrawItems(Graphics graphics)
	{
		int x = 10;
		int y = 0;
		graphics.DrawString(this.title, this.itemFont, this.highlightBrush, 10f, 10f);
		this.columnOffsets.Clear();
		this.columnOffsets.Add(0);
		this.firstColumnBreak = 0;
		for (int i = 0; i < this.titles.Count; i++)
		{
			y += 70;
			if (i == this.SelectedIndex)
			{
				graphics.DrawString(this.titles[i], this.itemFont, this.highlightBrush, x, y);
			}
			else
			{
				graphics.DrawString(this.titles[i], this.itemFont, this.normalBrush, x, y);
			}
			if (y + 140 > base.Height)
			{
				if (this.firstColumnBreak == 0)
				{
					this.firstColumnBreak = i;
				}
				y = 0;
				x += 400;
				this.columnOffsets.Add(x);
			}
		}
	}

	private void LyricsView_KeyUp(object sender, KeyEventArgs e)
	{
		if (!this.Visible)
		{
			return;
		}
		if (e.KeyCode == Keys.Escape)
		{
			this.PlayFeedback(2);
			this.chosenHandler(-1);
			return;
		}
		if (Geometry.IsConfirmKey(e.KeyCode))
		{
			// Guards against a confirm key that was pressed elsewhere and only released over this
			// control.
			if (!this.keyDownPending)
			{
				return;
			}
			this.keyDownPending = false;
			this.PlayFeedback(1);
			this.chosenHandler(this.SelectedId());
			return;
		}
		else
		{
			// Each key test is separate, so one key code can match more than one test.
			this.keyDownPending = false;
			if (Geometry.IsUpKey(e.KeyCode))
			{
				this.SelectedIndex--;
			}
			if (Geometry.IsDownKey(e.KeyCode))
			{
				this.SelectedIndex++;
			}
			if (Geometry.IsPageUpKey(e.KeyCode))
			{
				this.SelectedIndex -= 5;
			}
			if (Geometry.IsPageDownKey(e.KeyCode))
			{
				this.SelectedIndex += 5;
			}
			if (Geometry.IsHomeKey(e.KeyCode))
			{
				this.SelectedIndex = 0;
			}
			if (Geometry.IsEndKey(e.KeyCode))
			{
				this.SelectedIndex = this.titles.Count - 1;
			}
			// Steps the stored value by 50 and clamps it to [-2000, 0]. Only a real change updates
			// MusicVolume and restarts the music; for example, pressing the scroll-to-end key at 0
			// gives -50.
			if (this.ScrollEnabled)
			{
				int previousScroll = AppState.Settings.LastVersion;
				if (Geometry.IsScrollToStartKey(e.KeyCode))
				{
					AppState.Settings.LastVersion = AppState.Settings.LastVersion + 50;
				}
				if (Geometry.IsScrollToEndKey(e.KeyCode))
				{
					AppState.Settings.LastVersion = AppState.Settings.LastVersion - 50;
				}
				if (AppState.Settings.LastVersion > 0)
				{
					AppState.Settings.LastVersion = 0;
				}
				if (AppState.Settings.LastVersion < -2000)
				{
					AppState.Settings.LastVersion = -2000;
				}
				if (previousScroll != AppState.Settings.LastVersion)
				{
					AppState.Session.MusicVolume = AppState.Settings.LastVersion;
					AppState.Session.PlayMusic(this.dataPath);
				}
			}
			// Clamps an out-of-range selection and plays the boundary sound (kind 2) instead of
			// the move sound. For example, pressing Up at index 0 gives -1, which is set back to
			// 0.
			if (this.SelectedIndex < 0)
			{
				this.SelectedIndex = 0;
				this.PlayFeedback(2);
				this.Repaint();
				return;
			}
			if (this.SelectedIndex >= this.titles.Count)
			{
				this.SelectedIndex = this.titles.Count - 1;
				this.PlayFeedback(2);
				this.Repaint();
				return;
			}
			this.PlayFeedback(0);
			this.Repaint();
			return;
		}
	}

	private void LyricsView_MouseMove(object sender, MouseEventArgs e)
	{
	}

	private void LyricsView_KeyPress(object sender, KeyPressEventArgs e)
	{
	}

	/// <summary>
	/// Reports whatever item is currently selected, whatever the pointer position.
	/// </summary>
	private void LyricsView_MouseClick(object sender, MouseEventArgs e)
	{
		AppState.Navigation.Cancel();
		this.PlayFeedback(1);
		this.chosenHandler(this.SelectedId());
	}

	/// <summary>
	/// Indexes item 0 directly, so at least one item must be present. The title and first item
	/// title are joined with no separator.
	/// </summary>
	public new void Show()
	{
		this.SelectedIndex = 0;
		if (!string.IsNullOrEmpty(this.dataPath))
		{
			AppState.Session.PlayMusic(this.dataPath);
		}
		string[] lines = new string[]
		{
			this.subtitle,
			this.details[this.SelectedIndex]
		};
		AppState.Navigation.SpeakParts(this.title + this.titles[this.SelectedIndex], lines);
		this.Visible = true;
		this.Focus();
	}

	/// <summary>
	/// Kind 0 is a move: play a sound, cancel current speech, then speak the selected item. Kind 1
	/// is a confirm, and kind 2 is a cancel or boundary.
	/// </summary>
	private void PlayFeedback(int kind)
	{
		if (kind == 0)
		{
			AppState.SoundPlayer.Play(StringTable.arc(125168732));
			if (this.SelectedIndex > -1)
			{
				AppState.Navigation.Cancel();
				AppState.Navigation.Speak(this.titles[this.SelectedIndex], this.details[this.SelectedIndex]);
			}
		}
		if (kind == 1)
		{
			AppState.SoundPlayer.Play(StringTable.arc(125149338));
		}
		if (kind == 2)
		{
			AppState.SoundPlayer.Play(StringTable.arc(125149352));
		}
	}

	/// <summary>
	/// Returns -1 when the list is empty or the index is past the end.
	/// </summary>
	public int SelectedId()
	{
		if (this.ids.Count == 0)
		{
			return -1;
		}
		if (this.SelectedIndex >= this.ids.Count)
		{
			return -1;
		}
		return this.ids[this.SelectedIndex];
	}

	private void LyricsView_KeyDown(object sender, KeyEventArgs e)
	{
		this.keyDownPending = true;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		// The brushes are disposed under the font's null check because InitializeStyle creates all
		// three together.
		if (disposing && this.itemFont != null)
		{
			this.itemFont.Dispose();
			this.normalBrush.Dispose();
			this.highlightBrush.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		base.SuspendLayout();
		base.AutoScaleDimensions = new SizeF(6f, 12f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Name = StringTable.arc(125168742);
		base.Size = new Size(388, 385);
		base.Load += new EventHandler(this.LyricsView_Load);
		base.Paint += new PaintEventHandler(this.LyricsView_Paint);
		base.MouseMove += new MouseEventHandler(this.LyricsView_MouseMove);
		base.KeyUp += new KeyEventHandler(this.LyricsView_KeyUp);
		base.MouseClick += new MouseEventHandler(this.LyricsView_MouseClick);
		base.KeyPress += new KeyPressEventHandler(this.LyricsView_KeyPress);
		base.KeyDown += new KeyEventHandler(this.LyricsView_KeyDown);
		base.ResumeLayout(false);
	}

	private ChoiceHandler chosenHandler;

	private Font itemFont;

	private SolidBrush normalBrush;

	private SolidBrush highlightBrush;

	private List<string> titles;

	private List<string> details;

	private List<int> ids;

	public int SelectedIndex;

	private string title;

	private string dataPath;

	private string subtitle;

	/// <summary>
	/// Index of the item after which the first column wrapped, or 0 if no wrap happened.
	/// </summary>
	private int firstColumnBreak;

	private List<int> columnOffsets;

	/// <summary>
	/// Set by KeyDown and consumed by KeyUp, pairing the press and release of confirm keys.
	/// </summary>
	private bool keyDownPending;

	public bool ScrollEnabled;

	private IContainer components;

	public int DefaultSpacing = 100;
}
