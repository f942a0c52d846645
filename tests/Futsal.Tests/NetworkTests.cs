/*
 * Drives MainForm through the messages its companion program sends and through its HTTP calls.
 * FromCompanion packs a payload into a WM_COPYDATA message in unmanaged memory, hands it to
 * MainWindow's non-public WndProc by reflection, then runs the poll timer once so the form picks
 * up what the message left. One test walks an online session from its start to both team choices.
 * Another sends a record to a local ranking server started from a Python script, and a third
 * checks the page addresses WebApiClient builds. PresetCodes and NetFlags are static, so whatever
 * a test leaves in them is seen by the next test in the collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

[Collection("program")]
public class NetworkTests
{
    /// <summary>
    /// Hands the window a WM_COPYDATA message as the companion sends it (dwData the kind), then
    /// lets the poll timer read it.
    /// </summary>
    private static void FromCompanion(MainForm form, int kind, byte[] bytes)
    {
        // Two unmanaged blocks are allocated: the payload and the COPYDATASTRUCT. The struct is
        // sized as three pointers so the padded 64-bit layout fits.
        IntPtr data = Marshal.AllocHGlobal(bytes.Length);
        IntPtr copy = Marshal.AllocHGlobal(IntPtr.Size * 3);
        try
        {
            Marshal.Copy(bytes, 0, data, bytes.Length);
            // Writes dwData at offset 0 (the kind), cbData at IntPtr.Size (the length) and lpData
            // at twice IntPtr.Size (the payload pointer), which matches the Win32 layout on either
            // pointer size.
            Marshal.WriteIntPtr(copy, 0, (IntPtr)kind);
            Marshal.WriteInt32(copy, IntPtr.Size, bytes.Length);
            Marshal.WriteIntPtr(copy, IntPtr.Size * 2, data);
            object[] message = { Message.Create(form.Handle, 0x004A, IntPtr.Zero, copy) };
            // Both blocks are freed once WndProc returns and before the poll tick, so the form
            // must copy what it needs while handling the message.
            typeof(MainWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, message);
        }
        finally
        {
            Marshal.FreeHGlobal(copy);
            Marshal.FreeHGlobal(data);
        }
        Ui.Call(form, "PollTimer_Tick", null, EventArgs.Empty);
    }

    [Fact]
    public void ACompanionSessionBeginsAndThePeersTeamChoiceStartsTheMatch()
    {
        using (MainForm form = MainWindowTests.Open())
        {
            // Kind 11: the session begins, this side hosting. MainForm then loads the team data
            // (the team file is read back by hidden markers).
            TestWorld.PastHiddenStrings(() => FromCompanion(form, 11, new byte[] { 1, 0 }));
            Assert.True(NetFlags.Online);
            Assert.True(NetFlags.Host);
            // The session is marked dirty, yet nothing has been received from the peer.
            Assert.True(form.Session.isDirty);
            Assert.Empty(AppState.Packets.Received);

            // The host picks the match time; a cancel takes the first of the nine, 3000 ticks.
            Program.Session.Teams = new FixtureBuilder().CreateTeams();
            Ui.Call(form, "ShowScreen", MainForm.Screen2.時間選択);
            // Choose with -1 cancels the time menu.
            MainWindowTests.Choose(form, -1);
            Assert.Equal(3000, Ui.Get<int>(form, "matchTime"));

            // Then the team, which goes to the peer, and waits; a key keeps waiting.
            Assert.Equal(MainForm.Screen2.チーム選択, MainWindowTests.Screen(form));
            // Team 4 is this side's pick. It goes to the peer, and the form then waits.
            MainWindowTests.Choose(form, 4);
            Assert.Equal(MainForm.Screen2.ネット待ち, MainWindowTests.Screen(form));
            form.LastTickCount = 0;
            Ui.Press(Ui.Get<Control>(form, "resultPanel"), Keys.Return);
            Assert.Equal(MainForm.Screen2.ネット待ち, MainWindowTests.Screen(form));

            // Kind 12: the peer's choice (slot, mode, team); with both in, the match starts.
            TestWorld.PastHiddenStrings(() => FromCompanion(form, 12, Geometry.ToBytes(new[] { 0, ViewModes.Single, 9 })));
            Assert.Equal(new[] { 4, 9 }, Ui.Get<int[]>(form, "teamNos"));
            // The online and host flags are static and are cleared here, so later tests start
            // offline.
            NetFlags.Online = false;
            NetFlags.Host = false;
        }
    }

    [Fact]
    public void ARecordSentFromTheRecordsScreenReachesTheRankingServer()
    {
        // The server is told to log to this temp file, and each line read back from it is taken as
        // one request.
        string log = Path.GetTempFileName();
        int port = FreePort();
        using (Process server = Process.Start("python3", Path.Combine(TestWorld.Root, "stubs", "ranking_server.py") + " --port " + port + " --log " + log))
        {
            try
            {
                WaitForPort(port);
                // Points the record address at the /record path of the local server on the chosen
                // port.
                PresetCodes.RecordUrl = "http://127.0.0.1:" + port + "/record";
                using (MainForm form = MainWindowTests.Open())
                {
                    AppState.Settings.Field3Value = "FC Test";
                    MatchScreen match = Ui.Get<MatchScreen>(form, "matchScreen");
                    match.ResetMatchState();
                    Team[] teams = MatchTests.Teams(match);
                    teams[0].SetData(Program.Session.Teams[2]);
                    teams[1].SetData(Program.Session.Teams[5]);
                    // The first side scored 3 and the second 1, and the request is checked for the
                    // 3 below.
                    teams[0].data.tokuten = 3;
                    teams[1].data.tokuten = 1;
                    Ui.Set(form, "playMode", MainForm.PlayMode.その他);
                    Ui.Call(form, "ShowScreen", MainForm.Screen2.ネット記録);
                    // The text "Kenta" answers the dialogs raised while entry 82 is chosen on the
                    // records screen.
                    var dialogs = Ui.AnswerDialogs(form, "Kenta", () => MainWindowTests.Choose(form, 82));
                    // The name is asked for.
                    Assert.Contains(dialogs, text => text.StartsWith("PlayerPickDialog"));
                    Assert.Equal(MainForm.Screen2.TOPメニュー, MainWindowTests.Screen(form));
                }
                // Exactly one request must have been logged. The space in the club name arrives
                // percent-encoded as %20.
                string request = Assert.Single(File.ReadAllLines(log));
                Assert.StartsWith("/record", request);
                Assert.Contains("Kenta", request);
                Assert.Contains("FC%20Test", request);
                Assert.Contains("3", request);
            }
            finally
            {
                // The server is killed and the log deleted even when an assert has failed.
                server.Kill();
                File.Delete(log);
            }
        }
    }

    [Fact]
    public void PageAddressesCarryTheIdPartsAndTheProfile()
    {
        TestWorld.Start();
        PresetCodes.TemplateUrl = "http://127.0.0.1/one";
        PresetCodes.AlternateTemplateUrl = "http://127.0.0.1/two";
        WebApiClient client = new WebApiClient();
        Assert.StartsWith("http://127.0.0.1/one", client.GetTemplateUrl(1));
        Assert.StartsWith("http://127.0.0.1/two", client.GetTemplateUrl(2));
        // Template 1 uses TemplateUrl, template 2 uses the alternate, and the profile name ends
        // the address.
        Assert.EndsWith(Profile.Name, client.GetTemplateUrl(2));
        // No reply at all gives an empty string.
        Assert.Equal(string.Empty, client.FetchWithRetry("http://127.0.0.1:1/none"));
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the system pick a free port, which is read back and released for
        // the server to take.
        TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void WaitForPort(int port)
    {
        // Up to 100 connection attempts are made 50 ms apart, about five seconds in all, before
        // giving up with a TimeoutException.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                {
                    return;
                }
            }
            catch (SocketException)
            {
                System.Threading.Thread.Sleep(50);
            }
        }
        throw new TimeoutException("ranking server stand-in did not start");
    }
}
