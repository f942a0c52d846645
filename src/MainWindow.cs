/*
 * A Windows Forms main window that, on load, first tries to resume a saved game or open a saved
 * slot in an external viewer, and ends the process if a viewer starts. Otherwise it sets the
 * caption, opens the newest replay once, starts a remote channel and publishes its window handle.
 * BuildMenu wires menu items to handlers that start a game or session, open links and files, or
 * change settings and the selected profile. After a session request, pollTimer drains packed
 * messages from Session each tick and dispatches them by kind to session start, the OnRecordEvent
 * hook or raw forwarding, until EndSession stops it. WndProc hands each window message to
 * AppState.Packets and AppState.Pad before the base handler, and subclasses extend behavior
 * through the virtual hooks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Speech.Synthesis;

public class MainWindow : Form
{
    /// <summary>
    /// Session state that the poll loop and event forwarding share: BeginSession sets isLoaded,
    /// resultCode, sequence and isDirty, EndSession and ResetSession clear isDirty, and
    /// ForwardEvent sends only while isDirty is true.
    /// </summary>
    public WebApiClient Session;
    public SlotTracker Log;

    /// <summary>
    /// When true, MainWindow_Load first tries to resume and then to open the selected profile's
    /// slot; a successful launch exits the process before the rest of loading runs.
    /// </summary>
    public bool CheckOnLoad = true;
    /// <summary>
    /// Environment.TickCount of the last click IsRecentClick accepted; 0 means no click has been
    /// accepted yet.
    /// </summary>
    public int LastTickCount;
    /// <summary>
    /// Appended to the viewer command line by LaunchExternal when not empty, and copied into each
    /// SaveFile; TryLoadSlot empties it when the user picks a slot from the list.
    /// </summary>
    public string ExtraArguments = String.Empty;

    private System.ComponentModel.IContainer components;

    private Timer pollTimer;
    private Timer idleTimer;

    /// <summary>
    /// Started in MainWindow_Load, after which its first shared value holds this window's handle.
    /// </summary>
    private RemoteChannel channel = new RemoteChannel(String.Empty);

    public MainWindow()
    {
        // InitializeComponent creates the timers and hooks Load; Session and Log are then created
        // before any Load or timer handler can run, since the timer handlers use Session.
        InitializeComponent();
        Session = new WebApiClient();
        Log = new SlotTracker();
    }

    // *******************************************************************

    private void MainWindow_Load(object sender, System.EventArgs e)
    {
        // Nothing on load can run without AppState.Settings, and later steps here dereference it.
        if (AppState.Settings == null) { return; }

        if (CheckOnLoad)
        {
            // Both attempts pass false: TryResume then shows no message when nothing is resumable,
            // and TryLoadSlot opens the selected profile's slot directly instead of listing slots.
            if (TryResume(false)) { return; }
            if (TryLoadSlot(false, AppState.Settings.SelectedProfile)) { return; }
        }

        if (AppState.Messages != null)
        {
            // Replaces the caption that InitializeComponent set from the string table.
            Text = AppState.Messages.GetText(1, 1);
        }

        int latest;
        // Zero when the patch folder is missing or holds no matching files.
        latest = LatestSaveIndex();

        // Opens the newest replay only when its index differs from the one stored in
        // AppState.Settings.TotalTime, so an unchanged newest replay is opened only once.
        if ((AppState.Settings != null) && (AppState.Settings.TotalTime != latest))
        {
            AppState.Settings.TotalTime = latest;
            OpenLatestReplay();
        }
        // Subclass hook; it runs before the channel is started.
        RefreshState();


        // Once the server has started, the window handle is published twice: as the channel's
        // first shared value and through Settings.SetCounter.
        channel.StartServer(StringTable.arc(125169367));
        channel.sharedState.GetValues()[0] = (int)Handle;

        AppState.Settings.SetCounter((int)Handle);
    }

    public virtual void RefreshState()
    {

    }

    // *******************************************************************

    public void BuildMenu(MenuStrip menu, int unused)
    {
        // Four top-level menus are added in order, each a parent item whose dropdown children take
        // their text from AppState.Messages group 1 and a click handler; Messages must be set
        // before this runs, and the int parameter is not read.
        ToolStripMenuItem parent = new ToolStripMenuItem();
        parent.Text = AppState.Messages.GetText(1, 3);

        ToolStripMenuItem item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 4);
        item.Click += OnStartGameClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 5);
        item.Click += OnPlayFromStartClick;
        parent.DropDownItems.Add(item);

        menu.Items.Add(parent);

        // ---

        parent = new ToolStripMenuItem();
        parent.Text = AppState.Messages.GetText(1, 6);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 7);
        item.Click += OnModeOneClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 8);
        item.Click += OnModeTwoClick;
        parent.DropDownItems.Add(item);

        menu.Items.Add(parent);

        // ---

        parent = new ToolStripMenuItem();
        parent.Text = AppState.Messages.GetText(1, 20);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 21);
        item.Click += OnSpecialModeClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 22);
        item.Click += OnAltModeClick;
        parent.DropDownItems.Add(item);

        menu.Items.Add(parent);

        // ---

        parent = new ToolStripMenuItem();
        parent.Text = AppState.Messages.GetText(1, 9);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 10);
        item.Click += OnOpenSavedClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 17);
        item.Click += OnInfoClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 11);
        item.Click += OnPresetOneClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 23);
        item.Click += OnPresetTwoClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 12);
        item.Click += OnContinueClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 16);
        item.Click += OnChooseSlotClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        // The only item whose text is formatted with an extra argument passed to GetText.
        item.Text = AppState.Messages.GetText(1, 24, StringTable.arc(125169381));
        item.Click += OnShowSettingsClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 14);
        item.Click += OnResumeClick;
        parent.DropDownItems.Add(item);

        item = new ToolStripMenuItem();
        item.Text = AppState.Messages.GetText(1, 13);
        item.Click += OnToggleFlagClick;
        parent.DropDownItems.Add(item);

        menu.Items.Add(parent);

    }

    public void OnStartGameClick(object sender, System.EventArgs e)
    {
        StartGame();
    }

    public void StartGame()
    {
        // UserName is replaced with a fixed string from the table before settings are saved, and
        // TryResume later looks for the save named after UserName; the profile goes to Packets
        // before the stored count is sent.
        AppState.Settings.UserName = StringTable.arc(125169163);
        AppState.Packets.SetProfile(AppState.Settings.SelectedProfile);
        AppState.Settings.SaveSettings();
        AppState.Packets.SendStoredValue(AppState.Settings.GetStoredCount());
    }

    private void StartWithMode(int mode)
    {
        // A blank Field3Value means no game is started; one StartGame attempt is made, and the mode is not
        // started if Field3Value is still blank.
        if (AppState.Settings.Field3Value == String.Empty)
        {
            StartGame();

            if (AppState.Settings.Field3Value == String.Empty)
            {
                MessageBox.Show(AppState.Messages.GetText(5, 8));
                return;
            }
        }
        // The session request and stored count are sent before pollTimer starts; from then on each
        // tick drains incoming messages until EndSession stops the timer.
        AppState.Packets.StartSession(mode, AppState.Settings.SelectedProfile);
        AppState.Packets.SendStoredValue(AppState.Settings.GetStoredCount());
        pollTimer.Start();
    }

    public void OnPlayFromStartClick(object sender, System.EventArgs e)
    {
        // Clears isDirty and isLoaded, so ForwardEvent drops events until a kind 11 message begins
        // a new session.
        ResetSession();

        // The same blank-Field3Value check StartWithMode makes, run here through the click
        // handler; StartWithMode(0) then checks again.
        if (AppState.Settings.Field3Value == String.Empty)
        {
            OnStartGameClick(null, null);

            if (AppState.Settings.Field3Value == String.Empty)
            {
                MessageBox.Show(AppState.Messages.GetText(5, 8));
                return;
            }
        }
        StartWithMode(0);
    }


    public void OnModeOneClick(object sender, System.EventArgs e)
    {
        // The shell opens the URL Session builds for template 1; OpenFile shows a message and
        // returns false if that fails.
        OpenFile(Session.GetTemplateUrl(1));
    }

    public void OnModeTwoClick(object sender, System.EventArgs e)
    {
        OpenFile(Session.GetTemplateUrl(2));
    }

    public void OnSpecialModeClick(object sender, System.EventArgs e)
    {
        // Both mode items open an address Session builds from a string constant, the secondary one
        // here and the primary one for the alternative mode.
        OpenFile(Session.AppendIdParts(StringConstants.SecondaryValue));
    }

    public void OnAltModeClick(object sender, System.EventArgs e)
    {
        OpenFile(Session.AppendIdParts(StringConstants.PrimaryValue));
    }

    public void OnOpenSavedClick(object sender, System.EventArgs e)
    {
        // Opens a fixed file name under the profile folder with its associated program.
        OpenFile(AppState.ProfileFolder + StringTable.arc(125169157));
    }

    public void OnInfoClick(object sender, System.EventArgs e)
    {
        InfoDialog dialog = new InfoDialog();
        dialog.ShowDialog();
    }
    

    public void OnPresetOneClick(object sender, System.EventArgs e)
    {
        OpenFile(PresetCodes.PresetOneUrl);
    }

    public void OnPresetTwoClick(object sender, System.EventArgs e)
    {
        OpenFile(PresetCodes.PresetTwoUrl);
    }

    // *******************************************************************

    public bool RunMatchSetup(int value1, int value2, int value3, int value4, int value5, int value6, int value7, int value8, int value9, string text1, string text2, string text3, string text4, string text5)
    {
        string playerName = String.Empty;

        // Returns false without submitting anything when no game could be started.
        if (AppState.Settings.Field3Value == String.Empty)
        {
            OnStartGameClick(null, null);

            if (AppState.Settings.Field3Value == String.Empty)
            {
                MessageBox.Show(AppState.Messages.GetText(5, 8));
                return false;
            }
        }

        // Session settings are loaded before the player dialog opens and before the record is
        // submitted.
        Session.LoadSettings();

        PlayerPickDialog pick = new PlayerPickDialog();
        pick.ShowDialog();

        // If the dialog closes without OK, playerName stays empty and the record is still
        // submitted with it.
        if (pick.DialogResult == DialogResult.OK)
        {
            playerName = pick.PlayerName;
        }

        return Session.SubmitDetailedRecord(value1, value2, value3, value4, value5, value6, value7, value8, value9, text1, text2, text3, text4, text5, playerName);
    }

    // *******************************************************************

    public void OnContinueClick(object sender, System.EventArgs e)
    {
        TryContinue();
    }

    public void OnToggleFlagClick(object sender, System.EventArgs e)
    {
        // Flips AutoRestore; the same message is shown in both directions.
        if (AppState.Settings.AutoRestore)
        {
            AppState.Settings.AutoRestore = false;
        }
        else
        {
            AppState.Settings.AutoRestore = true;
        }
        MessageBox.Show(AppState.Messages.GetText(7, 1));
    }

    public void OnShowSettingsClick(object sender, System.EventArgs e)
    {
        Launcher launcher = new Launcher();
        // The voice slot is processed before the image slot, then the launcher refreshes its
        // slots.
        launcher.ProcessSlot(AppState.VoiceSlot);
        launcher.ProcessSlot(AppState.ImageSlotNumber);
        launcher.RefreshSlots();
    }

    public void OnChooseSlotClick(object sender, System.EventArgs e)
    {
        SelectionDialog dialog = new SelectionDialog();
        // The list comes from the profile folders; only an OK result changes SelectedProfile,
        // which StartGame, StartWithMode and the next load's slot attempt use.
        dialog.Items = AppState.GetProfileFolders();
        dialog.ShowDialog();

        if (dialog.DialogResult == DialogResult.OK)
        {
            AppState.Settings.SelectedProfile = dialog.SelectedItem;

            MessageBox.Show(AppState.Messages.GetText(1, 18));
        }
    }

    public void OnResumeClick(object sender, System.EventArgs e)
    {
        // List mode: the user may pick any slot, and ExtraArguments is cleared before launching.
        TryLoadSlot(true, String.Empty);
    }

    public bool LaunchViewer(string fileName)
    {
        // Runs the viewer from the program folder with the game data file; the profile path is the
        // program folder joined with Profile.Name and a fixed suffix.
        return LaunchExternal(fileName, AppState.ProgramFolder, AppState.ProgramFolder + StringTable.arc(125146891) + Profile.Name + StringTable.arc(125169199), DataFileNames.GameFile);
    }

    public bool LaunchViewerInFolder(string fileName, string slot)
    {
        // Each slot gets its own working folder under the base folder; CreateDirectory does
        // nothing if it already exists, and the data name is the Slot prefix followed by the slot
        // name.
        string folder = AppState.BaseFolder + StringTable.arc(125146891) + slot;
        System.IO.Directory.CreateDirectory(folder);
        return LaunchExternal(fileName,
                folder,
                AppState.ProgramFolder + StringTable.arc(125146891) + Profile.Name + StringTable.arc(125169199),
                DataFileNames.Slot + slot);
    }

    public bool LaunchExternal(string fileName, string workFolder, string profilePath, string dataName)
    {
        string folder = workFolder;

        try
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = fileName;
            // The command line is built from fixed table pieces around the working folder, profile
            // path and data name, in that order.
            info.Arguments = StringTable.arc(125169188) + folder + StringTable.arc(125169205) + profilePath + StringTable.arc(125169223) + dataName;

            if (ExtraArguments != String.Empty)
            {
                info.Arguments += StringTable.arc(125169233) + ExtraArguments;
            }

            OperatingSystem os = Environment.OSVersion;

            // On NT-family Windows with a major version above 5, a verb from the table is set on
            // the start info.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major > 5)
            {
                info.Verb = StringTable.arc(125169255);
            }

            Process.Start(info);
        }
        catch (Exception ex)
        {
            // Any start failure shows its message and returns false, leaving the window open for
            // the caller.
            MessageBox.Show(ex.Message);
            return false;
        }

        // Reached only after the viewer has started: the whole process exits with code 0 here.
        Environment.Exit(0);
        return true;
    }

    public void ShowInfo(string first, string second)
    {
        InfoDialog dialog = new InfoDialog();
        dialog.FirstLine = first;
        dialog.SecondLine = second;
        dialog.ShowDialog();
    }


    public void BeginSession(bool loaded, int resultCode, int reserved, int sequence)
    {
        // Settings load first; setting isDirty to true lets ForwardEvent send, and OnSessionBegun
        // then lets subclasses react. The reserved argument is not read.
        Session.LoadSettings();
        Session.isLoaded = loaded;
        Session.resultCode = resultCode;
        Session.sequence = sequence;
        Session.isDirty = true;
        OnSessionBegun();
    }

    public virtual void OnSessionBegun()
    {
    }
    

    public void EndSession()
    {
        // With isDirty false, ForwardEvent drops events; stopping pollTimer ends message draining.
        Session.isDirty = false;
        pollTimer.Stop();
    }

    private void PollTimer_Tick(object sender, System.EventArgs e)
    {
        // Subclass hook, run once per tick before any message is read.
        OnBeforePoll();

        // Drains every queued message in one tick; the loop ends when TryReceivePacked reports
        // none left.
        while (true)
        {
            int[] values;
            int kind = 0;
            int first;
            int second;
            int secondFlag;
            byte[] data;
            int reserved = 0;

            // Reset on each pass so one message's outputs do not carry into the next.
            first = 0;
            second = 0;
            values = new int[0];

            if (!Session.TryReceivePacked(ref kind, ref reserved, ref first, ref second, ref values))
            {
                break;
            }

            // A kind 15 message whose first value is 3 sets the form's DialogResult to Cancel and
            // ends this tick, leaving later messages for the next tick.
            if ((kind == 15) && (values[0] == 3))
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            // Kind 11 starts a session: both Packets flags are cleared, then set only where the
            // matching value is exactly 1. For example, values {1, 0} give IsHost true and
            // SecondFlag false, and BeginSession receives true as the loaded flag.
            if (kind == 11)
            {
                AppState.Packets.SecondFlag = false;
                AppState.Packets.IsHost = false;

                int firstFlag = values[0];
                secondFlag = values[1];

                if (firstFlag == 1)
                {
                    AppState.Packets.IsHost = true;
                }

                if (secondFlag == 1)
                {
                    AppState.Packets.SecondFlag = true;
                }

                AppState.Packets.MarkSession(true);
                BeginSession(AppState.Packets.IsHost, 0, 0, 0);
            }

            // Kind 12 goes to the OnRecordEvent hook with its two numbers and its value array.
            if (kind == 12)
            {
                OnRecordEvent(first, second, values);
            }

            // Kind 18 values are turned into bytes and sent raw; kinds other than 11, 12 and 18,
            // and kind 15 unless its first value is 3, are read and dropped.
            if (kind == 18)
            {
                data = Geometry.ToBytes(values);
                AppState.Packets.SendRaw(data);
            }
        }
    }

    public virtual void OnRecordEvent(int first, int second, int[] values)
    {
    }

    public virtual void OnBeforePoll()
    {
    }

    public void ForwardEvent(int first, int second, int[] values)
    {
        // When AppState.DebugMode is 1, each event is also handed to Logger.Write as one line: first, second,
        // then each value, with a separator before the second and before every value.
        if (AppState.DebugMode == 1)
        {
            int index;
            String joined = String.Empty;

            for (index = 0; index < values.Length; index++)
            {
                joined += StringTable.arc(125150994) + values[index].ToString();
            }

            AppState.Logger.Write(StringTable.arc(125169267) + first.ToString() + StringTable.arc(125150994) + second.ToString() + joined);
        }

        // The logging above happens even when the event is then dropped here for lack of an active
        // session.
        if (!Session.isDirty)
        {
            return;
        }

        Session.SendPacked(first, second, values);
    }

    public bool SetSlot(int index, int value)
    {
        // Stores the value, then compares the first two counters; a match resets both to -1 and
        // returns true. For example, from {-1, -1}, SetSlot(0, 5) gives {5, -1} and false, then
        // SetSlot(1, 5) matches, resets both and returns true.
        Session.counters[index] = value;

        if (Session.counters[0] == Session.counters[1])
        {
            Session.counters[0] = -1;
            Session.counters[1] = -1;
            return true;
        }

        return false;
    }

    public bool OpenFile(String path)
    {
        try
        {
            // Process.Start with a bare path lets the shell open URLs and documents in their
            // associated programs; any failure shows a prefixed message and returns false.
            Process.Start(path);
        }
        catch (Exception ex)
        {
            MessageBox.Show(StringTable.arc(125169027) + ex.Message);
            return false;
        }

        return true;
    }

    // *******************************************************************

    public bool TryContinue()
    {
        // Passes true so the user is told when nothing can be resumed.
        return TryResume(true);
    }

    public bool TryResume(bool showMessage)
    {
        try
        { 
            SaveFile save = new SaveFile();
            save.ExtraArguments = ExtraArguments;
            string target = AppState.UserFolder + StringTable.arc(125169048);

            // Returns quietly when the save for the current UserName cannot be read; only a missing
            // resumable state shows a message, and only when showMessage is set.
            if (!save.Read(DataFileNames.Viewer + StringTable.arc(125146899) + AppState.Settings.UserName))
            {
                return false;
            }

            // The save's location is set to the game data file in the program folder before
            // Holds(0) is asked.
            save.SetLocation(DataFileNames.GameFile, AppState.ProgramFolder);

            if (save.Holds(0))
            {
                // On Yes the viewer file is copied to the target in the user folder and launched;
                // a No answer falls through and returns false.
                if (MessageBox.Show(AppState.Messages.GetText(1, 2), StringTable.arc(125169070), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    save.CopyFile(DataFileNames.Viewer + StringTable.arc(125169082), target);
                    if (!LaunchViewer(target))
                    {
                        return false;
                    }
                    Close();
                    return true;
                }
            }
            else if (showMessage)
            {
                MessageBox.Show(AppState.Messages.GetText(1, 15));
            }
        }
        catch (Exception)
        {
            // Any exception while reading, asking or copying returns false without a message.
            return false;
        }
        
        return false;
    }

    public bool IsRecentClick()
    {
        // Returns true for a call within 500 ms of the last accepted click; rejected calls do not
        // move LastTickCount, so the window runs from the accepted one. For example, after a click
        // accepted at 10000, a call at 10300 returns true, and one at 10600 returns false and
        // becomes the new mark.
        if (LastTickCount > 0)
        {
            if ((LastTickCount + 500) > Environment.TickCount)
            {
                return true;
            }
        }

        LastTickCount = Environment.TickCount;
        return false;
    }

    public bool TryLoadSlot(bool selectFromList, String slot)
    {
        try
        {
            SaveFile save = new SaveFile();

            // Direct mode passes ExtraArguments on to the save; list mode empties ExtraArguments
            // instead, so its launch adds no extra arguments.
            if (!selectFromList)
            {
                save.ExtraArguments = ExtraArguments;
            }

            if (selectFromList)
            {
                ExtraArguments = String.Empty;
            }

            string target = AppState.UserFolder + StringTable.arc(125169048);

            // Both modes read the slot saves of the base folder.
            save.SetLocation(DataFileNames.Slot, AppState.BaseFolder);

            if (!selectFromList)
            {
                // Direct mode needs Holds(1) and the named slot; it then copies the viewer file,
                // marks the slot for resuming and launches in the folder named by SelectedProfile.
                if (!save.Holds(1))
                {
                    return false;
                }

                
                if (!save.SlotExists(slot) && !selectFromList)
                {
                    return false;
                }

                save.CopyFile(DataFileNames.Viewer + StringTable.arc(125169082), target);
                save.MarkResumeSlot(AppState.BaseFolder, slot);
            
                if (!LaunchViewerInFolder(target, AppState.Settings.SelectedProfile))
                {
                    return false;
                }
                Close();
                return true;
            }

            // List mode fills save.Slots for the dialog; cancelling returns false, and OK launches
            // in the chosen slot's folder.
            save.ListSlots(slot);

            SelectionDialog dialog = new SelectionDialog();
            dialog.Items = save.Slots;
            dialog.ShowDialog();

            if (dialog.DialogResult == DialogResult.OK)
            {
                save.CopyFile(DataFileNames.Viewer + StringTable.arc(125169082), target);
                if (!LaunchViewerInFolder(target, dialog.SelectedItem))
                {
                    return false;
                }
                Close();
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
        
        return false;
    }


    // ******************************************************

    public void ResetSession()
    {
        // Clears both session flags, so ForwardEvent stops sending until the next BeginSession.
        Session.isDirty = false;
        Session.isLoaded = false;
    }

    // ******************************************************
    // System Windows Overrides

    protected override void WndProc(ref Message m)
    {
        // Each window message goes first to Packets, which can change it by reference, and then to
        // Pad; either step is skipped while its object is still null.
        if (AppState.Packets != null)
        {
            AppState.Packets.Receive(ref m);
        }

        if (AppState.Pad != null)
        {
            AppState.Pad.HandleMessage(m);
        }

        m.Result = (IntPtr)1;
        base.WndProc(ref m);
    }

    // *******************************************************

    public int LatestSaveIndex()
    {
        string name;
        int latest = 0;
        int current = 0;
        try
        {
            if (!Directory.Exists(AppState.PatchFolder))
            {
                return 0;
            }

            // File names are cut at their first dot and the part before it parsed as a number,
            // keeping the largest; for example, 12.x and 7.x give 12.
            string[] files = Directory.GetFiles(AppState.PatchFolder, StringTable.arc(125169097));

            if (files.Length == 0)
            {
                return 0;
            }

            for (int index = 0; index < files.Length; index++)
            {
                name = files[index];
                name = Path.GetFileName(name);
                name = name.Substring(0, name.IndexOf('.'));
                current = Geometry.ParseInt(name);
                if (latest < current)
                {
                    latest = current;
                }
            }
        }
        catch
        {
        }

        // Any exception during the scan is ignored, and the largest number found before it is
        // returned.
        return latest;
    }

    public void OpenLatestReplay()
    {
        // Rebuilds the file name from TotalTime, which MainWindow_Load has just set to the latest
        // index, and opens it only if it exists.
        string path = AppState.PatchFolder + StringTable.arc(125146891) + AppState.Settings.TotalTime.ToString() + StringTable.arc(125169092);
        if (File.Exists(path))
        {
            OpenFile(path);
        }
    }

    public void DeleteFiles(string[] files)
    {
        // No is the default button and only Yes deletes; the confirmation message follows the
        // delete.
        if (MessageBox.Show(AppState.Messages.GetText(13, 2), String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
        {
            return;
        }

        AppState.Logger.DeleteFiles(files);
        MessageBox.Show(AppState.Messages.GetText(13, 3));
    }

    public virtual bool CanContinue()
    {
        // Returning false here makes IdleTimer_Tick try TryPressBoundKey for each state it reads;
        // a subclass returning true skips that call.
        return false;
    }

    private void IdleTimer_Tick(object sender, System.EventArgs e)
    {
        // Loops while Pad.ReadLatestState() returns true; the continue branch changes nothing.
        while (true)
        {
            if (!AppState.Pad.ReadLatestState())
            {
                break;
            }

            if (!CanContinue() && AppState.Pad.TryPressBoundKey())
            {
                continue;
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components owns both timers, so disposing it disposes them as well.
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Both timers keep their default settings and start disabled; StartWithMode starts pollTimer
    /// and EndSession stops it.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.pollTimer = new System.Windows.Forms.Timer(this.components);
        this.idleTimer = new System.Windows.Forms.Timer(this.components);
        this.SuspendLayout();

        // 
        // pollTimer
        // 
        this.pollTimer.Tick += new EventHandler(PollTimer_Tick);

        // 
        // idleTimer
        // 
        this.idleTimer.Tick += new EventHandler(IdleTimer_Tick);

        // 
        // MainWindow
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

        this.ClientSize = new System.Drawing.Size(520, 394);
        this.Name = StringTable.arc(125169104);
        this.Text = StringTable.arc(125169104);

        this.Load += new System.EventHandler(this.MainWindow_Load);

        this.ResumeLayout(false);
    }
}
