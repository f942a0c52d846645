using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One voice and sound channel. Voices, effects and music are files in the channel's folder
/// (Folder), played through SoundPlayer. Voices wait in a queue and play one after another; a loop
/// (the channel's music) plays beside them.
/// </summary>
public sealed class SoundChannel
{
    /// <summary>The channel's folder, with its trailing separator.</summary>
    public string Folder = string.Empty;
    /// <summary>The music volume handed to the sound library (0 is full, -10000 silent).</summary>
    public int MusicVolume;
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
                return this.Folder + this.slotLabel + "\\";
            }
            return this.Folder;
        }
    }

    /// <summary>
    /// Starts the sound library for the window.
    /// </summary>
    public void InitSound(IntPtr handle)
    {
        this.player.InitSoundDx(handle);
    }

    /// <summary>
    /// The layouts in the channel's folder: one entry a sub-folder.
    /// </summary>
    public List<SlotLayouts.Layout> GetLayouts()
    {
        List<SlotLayouts.Layout> entries = new List<SlotLayouts.Layout>();
        if (!Directory.Exists(this.Folder))
        {
            return entries;
        }
        string[] folders = Directory.GetDirectories(this.Folder);
        Array.Sort(folders, StringComparer.Ordinal);
        foreach (string folder in folders)
        {
            SlotLayouts.Layout entry = new SlotLayouts.Layout();
            entry.Label = Path.GetFileName(folder);
            entries.Add(entry);
        }
        return entries;
    }

    public void SetSlotSource(int source)
    {
        this.slotSource = source;
    }

    public void SetLayout(SlotLayouts.Layout entry)
    {
        this.slotLabel = entry.Label;
    }

    public void SetSlot(int source, string label)
    {
        this.slotSource = source;
        this.slotLabel = label ?? string.Empty;
    }

    /// <summary>
    /// Whether the folder holds several layouts.
    /// </summary>
    public bool HasSeveralLayouts()
    {
        return this.GetLayouts().Count > 1;
    }

    /// <summary>
    /// Stops speech and music.
    /// </summary>
    public void StopSpeechAndMusic()
    {
        this.Cancel();
        this.Stop();
    }

    /// <summary>
    /// Makes this an effects channel: its sounds are not in the group that cutting a voice stops.
    /// </summary>
    public void MakeEffectsChannel()
    {
        this.player.Group = SoundPlayer.NoGroup;
    }

    /// <summary>
    /// Plays a screen's music in a loop at the volume MusicVolume.
    /// </summary>
    public void PlayMusic(string name)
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
    public void SpeakQueued(string text, string voice)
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
        this.musicHandle = this.player.PlayLoop(this.Folder + name);
        this.player.SetVolume(this.musicHandle, this.MusicVolume);
        return this.musicHandle;
    }

    public int PlayOnce(string name)
    {
        return this.Play(name);
    }

    public int Play(string name)
    {
        return this.player.Play(this.Folder + name);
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
        this.StopSpeechAndMusic();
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
        this.voiceHandle = this.player.Play(this.Folder + voice);
    }
}
