/*
 * Base user control for a screen driven by keys, a timer and a queue of timed cues. PreviewKeyDown
 * keys pass a throttle and, unless IsLocked, go to the virtual OnKeyPressed, while the 200 ms
 * timer calls OnTick whenever the control is visible. Play calls OnPlay (skipped when IsReadOnly),
 * logs the cue and enqueues it on Primary, which TryPlay drains unless paused. Secondary is a
 * separate queue that ExportRecording writes out as text, ImportRecording fills from text and
 * CommitSecondary appends to Primary. StartSession creates both queues and starts the timer, so it
 * must run before any queue method that does not check for null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public class MatchControl : UserControl
{
    public bool IsInitialized;
    public EventQueue Primary;
    public EventQueue Secondary;
    public bool IsReadOnly;
    /// <summary>
    /// 0 means no key has been accepted yet, so the first key always passes the throttle.
    /// </summary>
    private int lastTick;
    public int ThrottleInterval;
    public bool ThrottleEnabled = true;
    public bool IsLocked;
    private bool paused;
    public int[] History;
    private IContainer components;
    private Timer timer;

    public MatchControl()
    {
        this.InitializeComponent();
        this.History = new int[100];
    }

    public void ResumePlay()
    {
        this.paused = false;
        // Clears Primary rather than shifting its timestamps as SetPaused(false) does.
        this.Rewind();
    }

    private void MatchControl_Load(object sender, EventArgs e)
    {
    }

    public bool IsThrottled()
    {
        if ((this.ThrottleInterval > 0) && this.ThrottleEnabled)
        {
            // Example: lastTick 5000, interval 150 means keys before tick 5150 are rejected. The
            // difference stays right when TickCount wraps, about every 24.9 days.
            if ((this.lastTick != 0) && ((Environment.TickCount - this.lastTick) < this.ThrottleInterval))
            {
                return true;
            }
            this.lastTick = Environment.TickCount;
        }
        // DisableThrottle lasts for one call only; this line turns the throttle back on
        // afterwards.
        this.ThrottleEnabled = true;
        return false;
    }

    public void DisableThrottle()
    {
        this.ThrottleEnabled = false;
    }

    public void HandlePreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        // The throttle is checked before IsLocked, so a key accepted while locked still restarts
        // the interval.
        if (this.IsThrottled())
        {
            return;
        }
        if (!this.IsLocked)
        {
            this.OnKeyPressed(e.KeyCode);
        }
    }

    public void StartSession()
    {
        this.Primary = new EventQueue();
        this.Secondary = new EventQueue();
        this.IsInitialized = true;
        if (!this.IsReadOnly)
        {
            // In read-only mode the timer never starts, so OnTick is not called.
            this.timer.Start();
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        if (base.Visible)
        {
            this.OnTick(sender, e);
        }
    }

    public bool TryPlay(ref CueKind kind, ref int value1, ref int value2, ref int value3, ref int value4, ref bool flag)
    {
        if (this.paused)
        {
            // While paused nothing is dequeued; queued cues wait until SetPaused(false) or
            // ResumePlay.
            return false;
        }
        return this.Primary.TryDequeue(ref kind, ref value1, ref value2, ref value3, ref value4, ref flag);
    }

    public void Queue(CueKind kind, int value1)
    {
        // Each value that is not given is filled with -1.
        this.Queue(kind, value1, -1, -1, -1);
    }

    public void Queue(CueKind kind, int value1, int value2)
    {
        this.Queue(kind, value1, value2, -1, -1);
    }

    public void Queue(CueKind kind, int value1, int value2, int value3)
    {
        this.Queue(kind, value1, value2, value3, -1);
    }

    public void Queue(CueKind kind, int value1, int value2, int value3, int value4)
    {
        this.Primary.RemoveMatching(kind, value1, value2, value3, value4);
    }

    public void Play(CueKind kind, int value1, int value2, int value3, int value4, int value5)
    {
        // OnPlay is skipped in read-only mode, but the cue is still logged and queued.
        if (!this.IsReadOnly)
        {
            this.OnPlay(kind, value1, value2, value3, value4, value5);
        }
        this.PlayLogged(kind, value1, value2, value3, value4, value5);
    }

    public void Play(CueKind kind, int value1, int value5)
    {
        // value2, value3 and value4 become 0.
        this.Play(kind, value1, 0, 0, value5);
    }

    public void Play(CueKind kind, int value1, int value2, int value3, int value5)
    {
        this.Play(kind, value1, value2, value3, 0, value5);
    }

    public void PlayLogged(CueKind kind, int value1, int value5)
    {
        this.PlayLogged(kind, value1, 0, 0, value5);
    }

    public void PlayLogged(CueKind kind, int value1, int value2, int value3, int value5)
    {
        this.PlayLogged(kind, value1, value2, value3, 0, value5);
    }

    public void PlayLogged(CueKind kind, int value1, int value2, int value3, int value4, int value5)
    {
        if (this.IsReadOnly)
        {
            // Read-only mode stores 0 for value5 in both the log and the queue.
            value5 = 0;
        }
        AppState.Logger.Write(StringTable.arc(125168678) + kind.ToString() + StringTable.arc(125150994) + value1.ToString() + StringTable.arc(125150994) + value2.ToString() + StringTable.arc(125150994) + value3.ToString() + StringTable.arc(125150994) + value4.ToString() + StringTable.arc(125150994) + value5.ToString());
        this.Primary.Enqueue(kind, value1, value2, value3, value4, value5);
    }

    public void Rewind()
    {
        if (this.Primary != null)
        {
            this.Primary.ClearAll();
        }
    }

    public void StopPlayback()
    {
        if (this.Primary != null)
        {
            this.Primary.ResetTimestamps();
        }
    }

    public int GetPosition()
    {
        if (this.Primary != null)
        {
            return this.Primary.GetCount();
        }
        return 0;
    }

    public int GetSecondaryPosition()
    {
        return this.Secondary.GetCount();
    }

    public virtual void OnKeyPressed(Keys key)
    {
    }

    public virtual void OnPlay(CueKind kind, int value1, int value2, int value3, int value4, int value5)
    {
    }

    public virtual void OnTick(object sender, EventArgs e)
    {
    }

    public void PlaySecondary(CueKind kind, int value1, int value2, int value3, int value4)
    {
        this.Secondary.Enqueue(kind, value1, value2, value3, value4, 0);
    }

    public void CommitSecondary()
    {
        this.Primary.AppendFrom(this.Secondary);
        // Secondary is emptied after its events are appended, so a second commit adds nothing.
        this.Secondary.ClearAll();
    }

    public string ExportRecording()
    {
        string result = string.Empty;
        CueKind kind = CueKind.なし;
        int value1 = 0;
        int value2 = 0;
        int value3 = 0;
        int value4 = 0;
        bool flag = false;
        // Dequeuing empties Secondary, so a recording can be exported only once; value5 and flag
        // are not written.
        while (this.Secondary.TryDequeue(ref kind, ref value1, ref value2, ref value3, ref value4, ref flag))
        {
            string line = string.Empty;
            int kindValue = (int) kind;
            line = kindValue.ToString() + StringTable.arc(125150994);
            line = (line + value1.ToString() + StringTable.arc(125150994)) + value2.ToString() + StringTable.arc(125150994);
            line = (line + value3.ToString() + StringTable.arc(125150994)) + value4.ToString();
            result = result + line + StringTable.arc(125151018);
        }
        return result;
    }

    public bool ImportRecording(string text)
    {
        string[] fields;
        string[] lines = text.Split(new char[] { '\r' });
        bool imported = false;
        // Secondary is cleared before parsing, even if the text yields no usable line.
        this.Secondary.ClearAll();
        for (int i = 0; i < lines.Length; i++)
        {
            fields = lines[i].Split(new char[] { ',' });
            // Parsing stops at the first line with fewer than two fields, such as the empty piece
            // after a trailing separator, and every later line is ignored.
            if (fields.Length < 2)
            {
                break;
            }
            // Each line is one event of kind and four values, as ExportRecording writes it; missing
            // values read as 0.
            Array.Resize(ref fields, 5);
            // A line with more than five fields is cut to five by the resize above.
            this.Secondary.Enqueue((CueKind) Geometry.ParseInt(fields[0]), Geometry.ParseInt(fields[1]), Geometry.ParseInt(fields[2]), Geometry.ParseInt(fields[3]), Geometry.ParseInt(fields[4]), 0);
            imported = true;
        }
        return imported;
    }

    public void SetPaused(bool value)
    {
        this.SetPaused(value, Environment.TickCount);
    }

    public void SetPaused(bool value, int tickCount)
    {
        this.paused = value;
        if (!this.paused && (this.Primary != null))
        {
            // On resume, Primary's timestamps are shifted by the given tick count, which the
            // one-argument overload takes from Environment.TickCount.
            this.Primary.ShiftTimestamps(tickCount);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.timer = new Timer(this.components);
        base.SuspendLayout();
        this.timer.Interval = 200;
        this.timer.Tick += new EventHandler(this.Timer_Tick);
        base.AutoScaleDimensions = new SizeF(6f, 12f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Name = StringTable.arc(125168688);
        base.Load += new EventHandler(this.MatchControl_Load);
        base.PreviewKeyDown += new PreviewKeyDownEventHandler(this.HandlePreviewKeyDown);
        base.ResumeLayout(false);
    }
}
