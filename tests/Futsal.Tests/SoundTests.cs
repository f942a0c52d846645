/*
 * Exercises SoundChannel's queueing and handle reuse against a fresh temp voice folder, and
 * LyricsView's spoken menu. The handles returned by Play show both the order of playback and
 * whether a file was loaded again.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

[Collection("program")]
public class SoundTests
{
    private static SoundChannel Channel()
    {
        SoundChannel channel = new SoundChannel();
        // Each channel gets a new GUID-named folder, so no test sees another test's files.
        channel.Folder = Path.Combine(Path.GetTempPath(), "futsal-voice-" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(channel.Folder);
        // Starts the sound library (the stand-in in stubs/) as MainForm_Load does.
        channel.InitSound(IntPtr.Zero);
        return channel;
    }

    [Fact]
    public void VoicesPlayInTheOrderTheyAreQueuedAndEachFileIsLoadedOnce()
    {
        SoundChannel channel = Channel();
        channel.Enqueue("first.wav");
        // The empty entry takes no handle, so second.wav follows first.wav at first + 1.
        channel.Enqueue(string.Empty);
        channel.SpeakParts("both", new[] { "second.wav", "third.wav" }, true);
        // SoundPlayer hands out each new file the next handle, so the handles show the order.
        int first = channel.Play("first.wav");
        Assert.Equal(first + 1, channel.Play("second.wav"));
        Assert.Equal(first + 2, channel.Play("third.wav"));
        Assert.Equal("both", channel.Text);
        // The looping track takes the next handle, first + 3.
        int music = channel.PlayLoop("bgm.wav");
        Assert.Equal(first + 3, music);
        // Speaking first.wav again reuses its handle, so new.wav gets first + 4, not first + 5.
        channel.Speak("again", "first.wav");
        Assert.Equal(first + 4, channel.Play("new.wav"));
    }

    [Fact]
    public void AMenuSpeaksItsTitleThenEachEntryItMovesToAndReportsTheChoice()
    {
        TestWorld.Start();
        using (Form form = new Form())
        {
            LyricsView menu = new LyricsView();
            form.Controls.Add(menu);
            form.Show();
            int chosen = 0;
            menu.SubscribeChosen(id => chosen = id);
            menu.SetTitleAndSubtitle("Title ", "title.wav");
            menu.AddItem("One", "one.wav", 11);
            menu.AddItem("Two", "two.wav", 12);
            menu.Show();
            // The title text runs straight into the first entry's text: "Title " + "One".
            Assert.Equal("Title One", AppState.Navigation.Text);

            Ui.Press(menu, Keys.Down);
            Assert.Equal(1, menu.SelectedIndex);
            Assert.Equal("Two", AppState.Navigation.Text);
            // Down on the last entry stays there, because the menu does not wrap.
            Ui.Press(menu, Keys.Down);
            Assert.Equal(1, menu.SelectedIndex);
            Ui.Press(menu, Keys.Return);
            Assert.Equal(12, chosen);
            // Escape reports -1 to the chosen handler.
            Ui.Press(menu, Keys.Escape);
            Assert.Equal(-1, chosen);
        }
    }
}
