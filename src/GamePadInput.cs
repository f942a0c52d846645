/*
 * Turns packets from a native gamepad library into button flags and scaled axis values, and turns
 * those values into keyboard and mouse input through SendInput. InitializeDevice registers a
 * window handle with the library and keeps the value it returns. HandleMessage queues each
 * WM_COPYDATA packet tagged with that value, and ReadLatestState decodes the newest one into the
 * public button and axis fields. TryPressBoundKey and MoveCursorWithStick only read those fields,
 * so ReadLatestState has to run first on each poll. Each button's key binding can be read or set
 * by index, saved to a snapshot and restored, and the bound keys can be collected in a watch list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

sealed class GamePadInput
{
  /// <summary>
  /// Windows message id for passing a block of data between processes; HandleMessage ignores every
  /// other message.
  /// </summary>
  private const int WM_COPYDATA = 0x004A;

  /// <summary>
  /// Set to true only by InitializeDevice, when DllInit returns a positive value; the finalizer
  /// re-enables the device only when this is true.
  /// </summary>
  public bool Connected;
  /// <summary>
  /// Value returned by DllInit. HandleMessage keeps only packets whose DwData equals it, so it also
  /// works as the tag that identifies the sender.
  /// </summary>
  public int InitResult;
  /// <summary>
  /// Packets queued by HandleMessage in arrival order; ReadLatestState decodes the last one and
  /// then empties the list.
  /// </summary>
  public List<PadState> PendingPadStates;
  /// <summary>
  /// Keys gathered by WatchKey with duplicates removed, read back by position through
  /// GetWatchedKey.
  /// </summary>
  public List<Keys> WatchedKeys;

  /// <summary>
  /// Pressed flags decoded from the newest packet's button mask; each keeps its value until the
  /// next ReadLatestState call that returns true.
  /// </summary>
  public bool DpadUp;
  public bool DpadDown;
  public bool DpadLeft;
  public bool DpadRight;
  public bool StartButton;
  public bool BackButton;
  public bool LeftThumbButton;
  public bool RightThumbButton;
  public bool LeftShoulder;
  public bool RightShoulder;
  public bool ButtonA;
  public bool ButtonB;
  public bool ButtonX;
  public bool ButtonY;

  /// <summary>
  /// Triggers are scaled from raw 0–255 to 0..1. Sticks are divided by 32767, which gives roughly
  /// -1..1; a raw -32768 comes out slightly below -1.
  /// </summary>
  public float LeftTrigger;
  public float RightTrigger;
  public float LeftThumbX;
  public float LeftThumbY;
  public float RightThumbX;
  public float RightThumbY;

  /// <summary>
  /// Key sent in place of the default navigation key when the matching button is pressed; Keys.None
  /// means the button is unbound.
  /// </summary>
  public Keys DpadUpKey;
  public Keys DpadDownKey;
  public Keys DpadLeftKey;
  public Keys DpadRightKey;
  public Keys StartKey;
  public Keys BackKey;
  public Keys LeftThumbKey;
  public Keys RightThumbKey;
  public Keys LeftShoulderKey;
  public Keys RightShoulderKey;
  public Keys ButtonAKey;
  public Keys ButtonBKey;
  public Keys ButtonXKey;
  public Keys ButtonYKey;

  /// <summary>
  /// Snapshot taken by ReleaseHeldKeys and copied back by RestorePreviousKeys.
  /// </summary>
  public Keys PreviousDpadUpKey;
  public Keys PreviousDpadDownKey;
  public Keys PreviousDpadLeftKey;
  public Keys PreviousDpadRightKey;
  public Keys PreviousStartKey;
  public Keys PreviousBackKey;
  public Keys PreviousLeftThumbKey;
  public Keys PreviousRightThumbKey;
  public Keys PreviousLeftShoulderKey;
  public Keys PreviousRightShoulderKey;
  public Keys PreviousButtonAKey;
  public Keys PreviousButtonBKey;
  public Keys PreviousButtonXKey;
  public Keys PreviousButtonYKey;

  /// <summary>
  /// Stays -1 until the first packet is decoded, then holds the packet number of the latest packet
  /// read.
  /// </summary>
  public int PacketNumber = -1;

  /// <summary>
  /// Entry points of the native gamepad library. InitializeDevice catches any exception from
  /// DllInit; the other wrappers call their entry points directly without a try block.
  /// </summary>
  [DllImport("YamXInput.dll", EntryPoint = "DllInit")]
  public static extern int DllInit(IntPtr hWnd);
  [DllImport("YamXInput.dll", EntryPoint = "DllEnable")]
  public static extern void DllEnable(bool enable);
  [DllImport("YamXInput.dll", EntryPoint = "DllEnd")]
  public static extern void DllEnd();
  [DllImport("YamXInput.dll", EntryPoint = "DllVibration")]
  public static extern bool DllVibration(int pad, int left, int right, int time, int mode);
  /// <summary>
  /// Map type 0 converts a virtual-key code to its hardware scan code.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
  private static extern int MapVirtualKey(int code, int mapType);
  /// <summary>
  /// The first array element is passed by reference, so the native side reads count consecutive
  /// InputEvent structs of the given size.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "SendInput")]
  private static extern int SendInput(int count, ref InputEvent inputs, int size);

  /// <summary>
  /// Only the two lists are created here; every binding starts as Keys.None and every flag starts
  /// as false by default.
  /// </summary>
  public GamePadInput()
  {
    PendingPadStates = new List<PadState>();
    WatchedKeys = new List<Keys>();
  }
  /// <summary>
  /// The finalizer turns a connected device back on so input is not left disabled when this
  /// object is collected.
  /// </summary>
  ~GamePadInput()
  {
    if (Connected) SetDeviceEnabled(true);
  }
  /// <summary>
  /// Unbinds every button but leaves the Previous snapshot untouched, so RestorePreviousKeys can
  /// still bring the old bindings back.
  /// </summary>
  public void ClearKeyBindings()
  {
    DpadUpKey = Keys.None;
    DpadDownKey = Keys.None;
    DpadLeftKey = Keys.None;
    DpadRightKey = Keys.None;
    StartKey = Keys.None;
    BackKey = Keys.None;
    LeftThumbKey = Keys.None;
    RightThumbKey = Keys.None;
    LeftShoulderKey = Keys.None;
    RightShoulderKey = Keys.None;
    ButtonAKey = Keys.None;
    ButtonBKey = Keys.None;
    ButtonXKey = Keys.None;
    ButtonYKey = Keys.None;
  }
  /// <summary>
  /// Adds every bound key to WatchedKeys (WatchKey skips keys already in the list), then copies the
  /// current bindings into the Previous fields. Calling this before changing bindings lets
  /// RestorePreviousKeys undo those changes.
  /// </summary>
  public void ReleaseHeldKeys()
  {
    if (DpadUpKey != Keys.None) WatchKey(DpadUpKey);
    if (DpadDownKey != Keys.None) WatchKey(DpadDownKey);
    if (DpadLeftKey != Keys.None) WatchKey(DpadLeftKey);
    if (DpadRightKey != Keys.None) WatchKey(DpadRightKey);
    if (StartKey != Keys.None) WatchKey(StartKey);
    if (BackKey != Keys.None) WatchKey(BackKey);
    if (LeftThumbKey != Keys.None) WatchKey(LeftThumbKey);
    if (RightThumbKey != Keys.None) WatchKey(RightThumbKey);
    if (LeftShoulderKey != Keys.None) WatchKey(LeftShoulderKey);
    if (RightShoulderKey != Keys.None) WatchKey(RightShoulderKey);
    if (ButtonAKey != Keys.None) WatchKey(ButtonAKey);
    if (ButtonBKey != Keys.None) WatchKey(ButtonBKey);
    if (ButtonXKey != Keys.None) WatchKey(ButtonXKey);
    if (ButtonYKey != Keys.None) WatchKey(ButtonYKey);

    PreviousDpadUpKey = DpadUpKey;
    PreviousDpadDownKey = DpadDownKey;
    PreviousDpadLeftKey = DpadLeftKey;
    PreviousDpadRightKey = DpadRightKey;
    PreviousStartKey = StartKey;
    PreviousBackKey = BackKey;
    PreviousLeftThumbKey = LeftThumbKey;
    PreviousRightThumbKey = RightThumbKey;
    PreviousLeftShoulderKey = LeftShoulderKey;
    PreviousRightShoulderKey = RightShoulderKey;
    PreviousButtonAKey = ButtonAKey;
    PreviousButtonBKey = ButtonBKey;
    PreviousButtonXKey = ButtonXKey;
    PreviousButtonYKey = ButtonYKey;
  }
  /// <summary>
  /// Copies the snapshot back. Before the first ReleaseHeldKeys call the snapshot is all Keys.None,
  /// so calling this then unbinds everything.
  /// </summary>
  public void RestorePreviousKeys()
  {
    DpadUpKey = PreviousDpadUpKey;
    DpadDownKey = PreviousDpadDownKey;
    DpadLeftKey = PreviousDpadLeftKey;
    DpadRightKey = PreviousDpadRightKey;
    StartKey = PreviousStartKey;
    BackKey = PreviousBackKey;
    LeftThumbKey = PreviousLeftThumbKey;
    RightThumbKey = PreviousRightThumbKey;
    LeftShoulderKey = PreviousLeftShoulderKey;
    RightShoulderKey = PreviousRightShoulderKey;
    ButtonAKey = PreviousButtonAKey;
    ButtonBKey = PreviousButtonBKey;
    ButtonXKey = PreviousButtonXKey;
    ButtonYKey = PreviousButtonYKey;
  }
  /// <summary>
  /// The Contains check keeps the list free of duplicates, and keys keep their insertion order for
  /// GetWatchedKey.
  /// </summary>
  public void WatchKey(Keys key)
  {
    if (WatchedKeys.Contains(key) == false)
    {
      WatchedKeys.Add(key);
    }
  }
  /// <summary>
  /// Returns Keys.None for any index at or past Count; for example, with two watched keys, index 2
  /// gives Keys.None.
  /// </summary>
  public Keys GetWatchedKey(int index)
  {
    if (index >= WatchedKeys.Count) return Keys.None;
    return WatchedKeys[index];
  }
  /// <summary>
  /// A positive result marks the device as connected. Any exception, such as the DLL failing to
  /// load, is swallowed and leaves both Connected and InitResult unchanged.
  /// </summary>
  public void InitializeDevice(IntPtr handle)
  {
    try
    {
      InitResult = DllInit(handle);
      if (InitResult > 0) Connected = true;
    }
    catch
    {
    }
  }
  /// <summary>
  /// Passes the flag straight to the library; the finalizer calls this with true.
  /// </summary>
  public void SetDeviceEnabled(bool enable)
  {
    DllEnable(enable);
  }
  public void ShutdownDevice()
  {
    DllEnd();
  }
  /// <summary>
  /// Returns true for every WM_COPYDATA message, even when the packet is dropped because of a wrong
  /// tag or a failed read, and false for every other message. An accepted payload is copied from
  /// the sender's pointer into a PadState and queued.
  /// </summary>
  public bool HandleMessage(Message m)
  {
    if (m.Msg != WM_COPYDATA) return false;

    try
    {
      CopyDataStruct data = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
      // DwData is cast to int before the comparison; for example, a tag of 3 from DllInit accepts
      // only packets whose DwData is 3.
      if ((int)data.DwData == InitResult)
      {
        // The memory is read as PadState's eight consecutive ints.
        PadState state = (PadState)Marshal.PtrToStructure(data.LpData, typeof(PadState));
        PendingPadStates.Add(state);
      }
    }
    catch
    {
    }
    return true;
  }
  /// <summary>
  /// Only the newest packet is read; the older ones are dropped with it.
  /// </summary>
  public bool ReadLatestState()
  {
    // When nothing is queued, the flags and axes keep their previous values and the method returns
    // false.
    int count = PendingPadStates.Count;
    if (count == 0) return false;

    PadState state = PendingPadStates[count - 1];
    // Each flag tests one bit of the mask; for example, mask 4097 (1 + 4096) sets DpadUp and
    // ButtonA and clears every other flag.
    int buttons = state.Buttons;

    DpadUp = HasButton(buttons, PadButton.DpadUp);
    DpadDown = HasButton(buttons, PadButton.DpadDown);
    DpadLeft = HasButton(buttons, PadButton.DpadLeft);
    DpadRight = HasButton(buttons, PadButton.DpadRight);
    StartButton = HasButton(buttons, PadButton.Start);
    BackButton = HasButton(buttons, PadButton.Back);
    LeftThumbButton = HasButton(buttons, PadButton.LeftThumb);
    RightThumbButton = HasButton(buttons, PadButton.RightThumb);
    LeftShoulder = HasButton(buttons, PadButton.LeftShoulder);
    RightShoulder = HasButton(buttons, PadButton.RightShoulder);
    ButtonA = HasButton(buttons, PadButton.A);
    ButtonB = HasButton(buttons, PadButton.B);
    ButtonX = HasButton(buttons, PadButton.X);
    ButtonY = HasButton(buttons, PadButton.Y);

    PacketNumber = state.PacketNumber;
    // Example: a raw trigger of 128 gives about 0.50, and a raw stick value of -16384 gives about
    // -0.50.
    LeftTrigger = state.LeftTriggerRaw / 255f;
    RightTrigger = state.RightTriggerRaw / 255f;
    LeftThumbX = state.ThumbLXRaw / 32767f;
    LeftThumbY = state.ThumbLYRaw / 32767f;
    RightThumbX = state.ThumbRXRaw / 32767f;
    RightThumbY = state.ThumbRYRaw / 32767f;

    PendingPadStates.Clear();
    return true;
  }
  /// <summary>
  /// Indexes 0–13 each map to a text from StringTable; any other index returns an empty string.
  /// </summary>
  public string GetButtonName(int index)
  {
    string name = string.Empty;
    if (index == 0) name = StringTable.Get(125146681);
    if (index == 1) name = StringTable.Get(125146672);
    if (index == 2) name = StringTable.Get(125146701);
    if (index == 3) name = StringTable.Get(125146714);
    if (index == 4) name = StringTable.Get(125145102);
    if (index == 5) name = StringTable.Get(125146710);
    if (index == 6) name = StringTable.Get(125147022);
    if (index == 7) name = StringTable.Get(125149213);
    if (index == 8) name = StringTable.Get(125146733);
    if (index == 9) name = StringTable.Get(125146745);
    if (index == 10) name = StringTable.Get(125146742);
    if (index == 11) name = StringTable.Get(125146501);
    if (index == 12) name = StringTable.Get(125146539);
    if (index == 13) name = StringTable.Get(125146559);
    return name;
  }
  /// <summary>
  /// The index order is D-pad up, down, left, right, then A, B, X, Y, Start, Back, left thumb,
  /// right thumb, left shoulder, right shoulder. SetKeyBinding uses the same order, and an index
  /// outside 0–13 returns Keys.None.
  /// </summary>
  public Keys GetKeyBinding(int index)
  {
    Keys key = Keys.None;
    if (index == 0) key = DpadUpKey;
    if (index == 1) key = DpadDownKey;
    if (index == 2) key = DpadLeftKey;
    if (index == 3) key = DpadRightKey;
    if (index == 4) key = ButtonAKey;
    if (index == 5) key = ButtonBKey;
    if (index == 6) key = ButtonXKey;
    if (index == 7) key = ButtonYKey;
    if (index == 8) key = StartKey;
    if (index == 9) key = BackKey;
    if (index == 10) key = LeftThumbKey;
    if (index == 11) key = RightThumbKey;
    if (index == 12) key = LeftShoulderKey;
    if (index == 13) key = RightShoulderKey;
    return key;
  }
  /// <summary>
  /// An index outside 0–13 changes nothing.
  /// </summary>
  public void SetKeyBinding(int index, Keys key)
  {
    if (index == 0) DpadUpKey = key;
    if (index == 1) DpadDownKey = key;
    if (index == 2) DpadLeftKey = key;
    if (index == 3) DpadRightKey = key;
    if (index == 4) ButtonAKey = key;
    if (index == 5) ButtonBKey = key;
    if (index == 6) ButtonXKey = key;
    if (index == 7) ButtonYKey = key;
    if (index == 8) StartKey = key;
    if (index == 9) BackKey = key;
    if (index == 10) LeftThumbKey = key;
    if (index == 11) RightThumbKey = key;
    if (index == 12) LeftShoulderKey = key;
    if (index == 13) RightShoulderKey = key;
  }
  /// <summary>
  /// Picks one key and sends it as a press followed by a release. Later checks overwrite earlier
  /// ones: first come the defaults, then each pressed button's binding, so the last bound button in
  /// the order below wins. Example: D-pad up bound to W, with A also pressed and unbound, gives Up,
  /// then Return, then W, and W is sent.
  /// </summary>
  public bool TryPressBoundKey()
  {
    Keys key = Keys.None;

    // Any nonzero stick value counts, with no dead zone. Because later lines win, a diagonal stick
    // sends Left or Right rather than Up or Down.
    if (DpadUp || LeftThumbY > 0f) key = Keys.Up;
    if (DpadDown || LeftThumbY < 0f) key = Keys.Down;
    if (DpadLeft || LeftThumbX < 0f) key = Keys.Left;
    if (DpadRight || LeftThumbX > 0f) key = Keys.Right;
    if (ButtonA) key = Keys.Return;
    if (ButtonB) key = Keys.Escape;

    if (DpadUp && DpadUpKey != Keys.None) key = DpadUpKey;
    if (DpadDown && DpadDownKey != Keys.None) key = DpadDownKey;
    if (DpadLeft && DpadLeftKey != Keys.None) key = DpadLeftKey;
    if (DpadRight && DpadRightKey != Keys.None) key = DpadRightKey;
    if (StartButton && StartKey != Keys.None) key = StartKey;
    if (BackButton && BackKey != Keys.None) key = BackKey;
    if (LeftThumbButton && LeftThumbKey != Keys.None) key = LeftThumbKey;
    if (RightThumbButton && RightThumbKey != Keys.None) key = RightThumbKey;
    if (LeftShoulder && LeftShoulderKey != Keys.None) key = LeftShoulderKey;
    if (RightShoulder && RightShoulderKey != Keys.None) key = RightShoulderKey;
    if (ButtonA && ButtonAKey != Keys.None) key = ButtonAKey;
    if (ButtonB && ButtonBKey != Keys.None) key = ButtonBKey;
    if (ButtonX && ButtonXKey != Keys.None) key = ButtonXKey;
    if (ButtonY && ButtonYKey != Keys.None) key = ButtonYKey;

    // Sends nothing and returns false when neither a default key nor a bound key applies.
    if (key != Keys.None)
    {
      PressKey(key);
      return true;
    }
    return false;
  }
  public void Vibrate(int pad, int left, int right, int time, int mode)
  {
    DllVibration(pad, left, right, time, mode);
  }
  /// <summary>
  /// True when any bit of the button's mask is set in buttons.
  /// </summary>
  private bool HasButton(int buttons, PadButton button)
  {
    if ((buttons & (int)button) != 0) return true;
    return false;
  }
  /// <summary>
  /// Each stick value is multiplied by 10 and truncated toward zero, so deflections below 0.1 do
  /// not move the cursor. The left stick moves the cursor ten times farther per unit than the right
  /// stick: left X 0.55 gives dx 5 and a 50-pixel step, while right X 0.55 gives a 5-pixel step.
  /// Pressing the left stick clicks once; pressing the right stick clicks twice.
  /// </summary>
  public void MoveCursorWithStick(Form form)
  {
    MoveCursor((int)(LeftThumbX * 10f), (int)(LeftThumbY * 10f), 10, form);
    MoveCursor((int)(RightThumbX * 10f), (int)(RightThumbY * 10f), 1, form);

    if (LeftThumbButton)
    {
      ClickMouse();
    }
    if (RightThumbButton)
    {
      ClickMouse();
      ClickMouse();
    }
  }
  /// <summary>
  /// A positive dy moves the cursor up, because screen Y grows downward while stick Y is positive
  /// upward.
  /// </summary>
  private void MoveCursor(int dx, int dy, int speed, Form form)
  {
    if (dx == 0 && dy == 0) return;

    Screen screen = Screen.FromControl(form);
    int posx = Cursor.Position.X;
    int posy = Cursor.Position.Y;
    int stepx = Math.Abs(dx) * speed;
    int stepy = Math.Abs(dy) * speed;

    if (dx > 0) posx += stepx;
    else if (dx < 0) posx -= stepx;

    if (dy > 0) posy -= stepy;
    else if (dy < 0) posy += stepy;

    // The cursor is clamped to the bounds of the screen holding the form.
    if (posx < screen.Bounds.Left) posx = screen.Bounds.Left;
    if (posy < screen.Bounds.Top) posy = screen.Bounds.Top;
    if (posx > screen.Bounds.Right) posx = screen.Bounds.Right;
    if (posy > screen.Bounds.Bottom) posy = screen.Bounds.Bottom;

    Cursor.Position = new Point(posx, posy);
  }
  /// <summary>
  /// Per the SendInput mouse flag values, sends a left button down followed by a left button up,
  /// both in one batch.
  /// </summary>
  private void ClickMouse()
  {
    InputEvent[] inputs = new InputEvent[2];

    inputs[0].Type = 0;
    inputs[0].Mouse.Flags = 2;
    inputs[0].Mouse.Dx = Cursor.Position.X;
    inputs[0].Mouse.Dy = Cursor.Position.Y;

    inputs[1].Type = 0;
    inputs[1].Mouse.Flags = 4;
    inputs[1].Mouse.Dx = Cursor.Position.X;
    inputs[1].Mouse.Dy = Cursor.Position.Y;

    SendInput(inputs.Length, ref inputs[0], Marshal.SizeOf(inputs[0]));
  }
  public void BuildEnterKeyInput()
  {
    InputEvent[] inputs = new InputEvent[2];
    short vk = 13;

    inputs[0].Type = 1;
    inputs[0].Keyboard.VirtualKey = vk;
    inputs[0].Keyboard.ScanCode = (short)MapVirtualKey(vk, 0);
    inputs[0].Keyboard.Flags = 1;

    inputs[1].Type = 1;
    inputs[1].Keyboard.VirtualKey = vk;
    inputs[1].Keyboard.ScanCode = (short)MapVirtualKey(vk, 0);
    inputs[1].Keyboard.Flags = 3;
  }
  public void PressKey(Keys key)
  {
    SendKey(key, false);
  }
  /// <summary>
  /// The cast keeps only the low 16 bits of the Keys value, so modifier flags are dropped; for
  /// example, Keys.Shift | Keys.A sends a plain A. Use withShift to hold Shift instead.
  /// </summary>
  public void SendKey(Keys key, bool withShift)
  {
    SendVirtualKey((short)key, withShift);
  }
  public void PressVirtualKey(short key)
  {
    SendVirtualKey(key, false);
  }
  /// <summary>
  /// Builds two or four keyboard events in this order: Shift down if requested, key down, key up,
  /// then Shift up if requested. All of them go out in a single SendInput call. The array is sized
  /// for the four-event case, and count tells SendInput how many entries are filled. Virtual key 16
  /// is Shift.
  /// </summary>
  public void SendVirtualKey(short key, bool withShift)
  {
    InputEvent[] inputs = new InputEvent[4];
    int count = 0;

    if (withShift)
    {
      inputs[count].Type = 1;
      inputs[count].Keyboard.VirtualKey = 16;
      inputs[count].Keyboard.ScanCode = (short)MapVirtualKey(inputs[count].Keyboard.VirtualKey, 0);
      // Flag 1 marks the press and flag 3 adds the key-up bit for the release; both values also
      // mark the key as extended.
      inputs[count].Keyboard.Flags = 1;
      count++;
    }

    inputs[count].Type = 1;
    inputs[count].Keyboard.VirtualKey = key;
    inputs[count].Keyboard.ScanCode = (short)MapVirtualKey(inputs[count].Keyboard.VirtualKey, 0);
    inputs[count].Keyboard.Flags = 1;
    count++;

    inputs[count].Type = 1;
    inputs[count].Keyboard.VirtualKey = key;
    inputs[count].Keyboard.ScanCode = (short)MapVirtualKey(inputs[count].Keyboard.VirtualKey, 0);
    inputs[count].Keyboard.Flags = 3;
    count++;

    if (withShift)
    {
      inputs[count].Type = 1;
      inputs[count].Keyboard.VirtualKey = 16;
      inputs[count].Keyboard.ScanCode = (short)MapVirtualKey(inputs[count].Keyboard.VirtualKey, 0);
      inputs[count].Keyboard.Flags = 3;
      count++;
    }

    SendInput(count, ref inputs[0], Marshal.SizeOf(inputs[0]));
  }

  /// <summary>
  /// Single-bit masks that HasButton tests against PadState.Buttons.
  /// </summary>
  private enum PadButton
  {
    DpadUp = 1,
    DpadDown = 2,
    DpadLeft = 4,
    DpadRight = 8,
    Start = 16,
    Back = 32,
    LeftThumb = 64,
    RightThumb = 128,
    LeftShoulder = 256,
    RightShoulder = 512,
    A = 4096,
    B = 8192,
    X = 16384,
    Y = 32768
  }

  /// <summary>
  /// Field order matches the Win32 COPYDATASTRUCT: tag, byte count, then data pointer.
  /// </summary>
  private struct CopyDataStruct
  {
    public IntPtr DwData;
    public int CbData;
    public IntPtr LpData;
  }

  /// <summary>
  /// Mouse and Keyboard share offset 4 as a union; Type (0 for mouse, 1 for keyboard) tells
  /// SendInput which one to read.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  private struct InputEvent
  {
    [FieldOffset(0)]
    public int Type;

    [FieldOffset(4)]
    public MouseInputData Mouse;

    [FieldOffset(4)]
    public KeyboardInputData Keyboard;
  }

  private struct MouseInputData
  {
    public int Dx;
    public int Dy;
    public int MouseData;
    public int Flags;
    public int Time;
    public IntPtr ExtraInfo;
  }

  private struct KeyboardInputData
  {
    public short VirtualKey;
    public short ScanCode;
    public int Flags;
    public int Time;
    public IntPtr ExtraInfo;
  }

  /// <summary>
  /// Filled directly from the packet memory by PtrToStructure, so the field order must match the
  /// sender's layout.
  /// </summary>
  public struct PadState
  {
    public int PacketNumber;
    public int Buttons;
    public int LeftTriggerRaw;
    public int RightTriggerRaw;
    public int ThumbLXRaw;
    public int ThumbLYRaw;
    public int ThumbRXRaw;
    public int ThumbRYRaw;
  }
}
