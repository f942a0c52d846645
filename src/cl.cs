using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One voice and sound channel. Voices, effects and music are files in the channel's folder
/// (abk), played through SoundPlayer. Voices wait in a queue and play one after another; a loop
/// (the channel's music) plays beside them.
/// </summary>
public sealed class cl
{
    /// <summary>The channel's folder, with its trailing separator.</summary>
    public string abk = string.Empty;
    /// <summary>The music volume handed to the sound library (0 is full, -10000 silent).</summary>
    public int abi;
    /// <summary>The text last spoken.</summary>
    public string Text = string.Empty;

    private readonly SoundPlayer player = new SoundPlayer();
    private readonly List<string> queue = new List<string>();
    private int voiceHandle = -1;
    private int musicHandle = -1;
    private int slotSource;
    private string slotLabel = string.Empty;

    /// <summary>
    /// Where the entry files of the chosen layout lie: the folder, then the layout's own folder
    /// when one was picked from the list.
    /// </summary>
    public string KeyPrefix
    {
        get
        {
            if (this.slotSource == AppState.SlotLayout && this.slotLabel != string.Empty)
            {
                return this.abk + this.slotLabel + "\\";
            }
            return this.abk;
        }
    }

    /// <summary>
    /// Starts the sound library for the window.
    /// </summary>
    public void abn(IntPtr handle)
    {
        this.player.InitSoundDx(handle);
    }

    /// <summary>
    /// The layouts in the channel's folder: one entry a sub-folder.
    /// </summary>
    public List<SlotLayouts.Layout> abn()
    {
        List<SlotLayouts.Layout> entries = new List<SlotLayouts.Layout>();
        if (!Directory.Exists(this.abk))
        {
            return entries;
        }
        string[] folders = Directory.GetDirectories(this.abk);
        Array.Sort(folders, StringComparer.Ordinal);
        foreach (string folder in folders)
        {
            SlotLayouts.Layout entry = new SlotLayouts.Layout();
            entry.Label = Path.GetFileName(folder);
            entries.Add(entry);
        }
        return entries;
    }

    public void abn(int source)
    {
        this.slotSource = source;
    }

    public void abn(SlotLayouts.Layout entry)
    {
        this.slotLabel = entry.Label;
    }

    public void abn(int source, string label)
    {
        this.slotSource = source;
        this.slotLabel = label ?? string.Empty;
    }

    /// <summary>
    /// Cuts what is being said, then says the voices in order.
    /// </summary>
    public void abn(string text, string[] voices)
    {
        this.SpeakParts(text, voices);
    }

    /// <summary>
    /// Whether the folder holds several layouts.
    /// </summary>
    public bool abo()
    {
        return this.abn().Count > 1;
    }

    /// <summary>
    /// Plays an effect once, beside any voice.
    /// </summary>
    public int abo(string name)
    {
        return this.player.Play(this.abk + name);
    }

    /// <summary>
    /// Stops speech and music.
    /// </summary>
    public void abp()
    {
        this.Cancel();
        this.Stop();
    }

    /// <summary>
    /// Makes this an effects channel: its sounds are not in the group that cutting a voice stops.
    /// </summary>
    public void axe()
    {
        this.player.Group = SoundPlayer.NoGroup;
    }

    /// <summary>
    /// Says a menu entry: its title and voice.
    /// </summary>
    public void axh(string title, string voice)
    {
        this.Speak(title, voice);
    }

    /// <summary>
    /// Cuts speech.
    /// </summary>
    public void axi()
    {
        this.Cancel();
    }

    /// <summary>
    /// Plays a screen's music in a loop at the volume abi.
    /// </summary>
    public void axj(string name)
    {
        this.Stop();
        this.PlayLoop(name);
    }

    public void Speak(string text, string voice)
    {
        this.Cancel();
        this.Text = text;
        this.Enqueue(voice);
    }

    /// <summary>
    /// Says the parts in order; the queue is cut first unless keepQueue is set.
    /// </summary>
    public void SpeakParts(string text, string[] parts, bool keepQueue = false)
    {
        if (!keepQueue)
        {
            this.Cancel();
        }
        this.Text = text;
        foreach (string part in parts)
        {
            this.Enqueue(part);
        }
    }

    /// <summary>
    /// Says a voice after those already waiting; an empty name is skipped.
    /// </summary>
    public void Enqueue(string voice)
    {
        if (string.IsNullOrEmpty(voice))
        {
            return;
        }
        this.queue.Add(voice);
        this.Pump();
    }

    /// <summary>
    /// Queues a voice without cutting what is being said.
    /// </summary>
    public void voAsync(string text, string voice)
    {
        this.Text = text;
        this.Enqueue(voice);
    }

    public void Cancel()
    {
        this.queue.Clear();
        if (this.voiceHandle >= 0)
        {
            this.player.StopHandle(this.voiceHandle);
            this.voiceHandle = -1;
        }
    }

    public void FadeOut()
    {
        this.Stop();
    }

    public bool IsPlaying()
    {
        this.Pump();
        return (this.voiceHandle >= 0 && !this.player.IsStopped(this.voiceHandle))
            || (this.musicHandle >= 0 && !this.player.IsStopped(this.musicHandle));
    }

    public int PlayLoop(string name)
    {
        this.musicHandle = this.player.PlayLoop(this.abk + name);
        this.player.SetVolume(this.musicHandle, this.abi);
        return this.musicHandle;
    }

    public int PlayOnce(string name)
    {
        return this.Play(name);
    }

    public int Play(string name)
    {
        return this.player.Play(this.abk + name);
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void Stop()
    {
        if (this.musicHandle >= 0)
        {
            this.player.StopLoopHandle(this.musicHandle);
            this.musicHandle = -1;
        }
    }

    /// <summary>
    /// Stops everything and unloads the channel's sounds.
    /// </summary>
    public void StopAll()
    {
        this.abp();
        this.player.Clear();
    }

    public void SetVolume(int handle, int volume)
    {
        this.player.SetVolume(handle, volume);
    }

    /// <summary>
    /// Starts the next waiting voice once the one speaking has stopped.
    /// </summary>
    private void Pump()
    {
        if (this.voiceHandle >= 0 && !this.player.IsStopped(this.voiceHandle))
        {
            return;
        }
        this.voiceHandle = -1;
        if (this.queue.Count == 0)
        {
            return;
        }
        string voice = this.queue[0];
        this.queue.RemoveAt(0);
        this.voiceHandle = this.player.Play(this.abk + voice);
    }
}
