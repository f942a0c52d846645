/*
 * Wraps a native sound library, mapping each sound file name to an integer handle that the native
 * calls use. The handle is the name's index in a static list shared by all instances. InitSoundDx
 * must succeed before Load or Play does anything, and Clear empties that list together with the
 * native side so the indices stay matched. Play, PlayLoop and PlayAndWait load a sound on first
 * use and then start it; the other methods act on a handle returned earlier.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public sealed class SoundPlayer
{
  /// <summary>
  /// The one-argument overloads use this per-instance group. It copies DefaultGroup when the
  /// instance is created, so later changes to DefaultGroup don't reach existing instances.
  /// </summary>
  public int Group = SoundPlayer.DefaultGroup;

  [DllImport("YamSounddx.dll", EntryPoint = "InitSoundDx")]
  public static extern bool InitSoundDx(IntPtr p0, int p1);

  [DllImport("YamSounddx.dll", EntryPoint = "LoadSoundDx")]
  public static extern long LoadSoundDx(string p0, int p1, int p2);

  [DllImport("YamSounddx.dll", EntryPoint = "PlaySoundDx")]
  public static extern int PlaySoundDx(int p0);

  [DllImport("YamSounddx.dll", EntryPoint = "PlaySoundLoopDx")]
  public static extern int PlaySoundLoopDx(int p0);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayStopDx")]
  public static extern long PlayStopDx(int p0);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayStopLoopDx")]
  public static extern long PlayStopLoopDx(int p0);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayClearDx")]
  public static extern void PlayClearDx();

  [DllImport("YamSounddx.dll", EntryPoint = "PlayGetStatusDx")]
  public static extern int PlayGetStatusDx(int p0);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayPanDx")]
  public static extern void PlayPanDx(int p0, int p1);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayVolumeDx")]
  public static extern void PlayVolumeDx(int p0, int p1);

  [DllImport("YamSounddx.dll", EntryPoint = "PlayPitchDx")]
  public static extern void PlayPitchDx(int p0, int p1);

  [DllImport("YamSounddx.dll", EntryPoint = "ChgSoundSeiteki")]
  public static extern void ChgSoundSeiteki();

  [DllImport("YamSounddx.dll", EntryPoint = "SetCutVoice")]
  public static extern void SetCutVoice(int p0);

  private static List<string> loadedNames;
  private static bool initialized = false;
  public static int DefaultGroup = 1;
  public static int NoGroup = 0;

  public void InitSoundDx(IntPtr x)
  {
    if (SoundPlayer.initialized)
      return;
    // If init fails, the flag stays false, so a later call tries again and creates the list anew.
    SoundPlayer.initialized = SoundPlayer.InitSoundDx(x, 6287);
    SoundPlayer.loadedNames = new List<string>();
  }

  public int Load(string x) => this.Load(x, this.Group);

  /// <summary>
  /// Returns -1 when not initialized. A name already in the list returns its index without
  /// reloading, so y only takes effect the first time that name is loaded.
  /// </summary>
  public int Load(string x, int y)
  {
    if (!SoundPlayer.initialized)
      return -1;
    int x1 = SoundPlayer.loadedNames.IndexOf(x);
    if (x1 < 0)
    {
      SoundPlayer.loadedNames.Add(x);
      // The new handle is the next index: the first name gets 0, the second 1.
      x1 = SoundPlayer.loadedNames.Count - 1;
      SoundPlayer.LoadSoundDx(x, x1, y);
    }
    return x1;
  }

  public int Play(string x) => this.Play(x, this.Group);

  /// <summary>
  /// Returns 0 when not initialized, the same value as the handle of the first loaded sound.
  /// </summary>
  public int Play(string x, int y)
  {
    if (!SoundPlayer.initialized)
      return 0;
    int x1 = this.Load(x, y);
    SoundPlayer.PlaySoundDx(x1);
    return x1;
  }

  public int PlayLoop(string x) => this.PlayLoop(x, this.Group);

  public int PlayLoop(string x, int y)
  {
    if (!SoundPlayer.initialized)
      return 0;
    int x1 = this.Load(x, y);
    SoundPlayer.PlaySoundLoopDx(x1);
    return x1;
  }

  public int PlayAndWait(string x) => this.PlayAndWait(x, this.Group);

  /// <summary>
  /// Blocks the calling thread, checking every 50 ms, until the native status reads 0.
  /// </summary>
  public int PlayAndWait(string x, int y)
  {
    if (!SoundPlayer.initialized)
      return 0;
    int x1 = this.Load(x, y);
    SoundPlayer.PlaySoundDx(x1);
    while (SoundPlayer.PlayGetStatusDx(x1) != 0)
      System.Threading.Thread.Sleep(50);
    return x1;
  }

  public int PlayHandle(int x)
  {
    if (!SoundPlayer.initialized)
      return 0;
    SoundPlayer.PlaySoundDx(x);
    return x;
  }

  /// <summary>
  /// Also returns true when not initialized, so a caller's wait loop ends.
  /// </summary>
  public bool IsStopped(int x)
  {
    return !SoundPlayer.initialized || SoundPlayer.PlayGetStatusDx(x) == 0;
  }

  public void PlayHandleAndWait(int x)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlaySoundDx(x);
    while (SoundPlayer.PlayGetStatusDx(x) != 0)
      System.Threading.Thread.Sleep(50);
  }

  public void SetPan(int x, int y)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlayPanDx(x, y);
  }

  public void SetVolume(int x, int y)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlayVolumeDx(x, y);
  }

  public void SetPitch(int x, int y)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlayPitchDx(x, y);
  }

  public void StopHandle(int x)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlayStopDx(x);
  }

  public void StopLoopHandle(int x)
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.PlayStopLoopDx(x);
  }

  /// <summary>
  /// After this, the next Load numbers handles from 0 again, so handles obtained earlier no longer
  /// match their names.
  /// </summary>
  public void Clear()
  {
    if (!SoundPlayer.initialized)
      return;
    SoundPlayer.loadedNames.Clear();
    SoundPlayer.PlayClearDx();
  }

  public void CutVoice(int x) => SoundPlayer.SetCutVoice(x);
}
