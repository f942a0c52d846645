using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// The packet channel to the companion program that relays the network match. Packets arrive as
/// WM_COPYDATA messages (dwData the kind, the data the bytes) and wait on Received; packets for the
/// companion go to its window the same way.
/// </summary>
internal sealed class PacketChannel
{
    private const int WM_COPYDATA = 0x004A;

    /// <summary>One packet: its kind, a value and its bytes.</summary>
    public sealed class Packet
    {
        public int Kind;
        public int Value;
        public byte[] Bytes;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct CopyData
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyData data);

    /// <summary>The packets received and not yet read.</summary>
    public List<Packet> Received = new List<Packet>();
    /// <summary>This side hosts the session (the first flag of the kind-11 packet).</summary>
    public bool IsHost;
    /// <summary>The second flag of the kind-11 packet.</summary>
    public bool SecondFlag;
    /// <summary>The companion's window, learnt from the messages it sends.</summary>
    public IntPtr Companion = IntPtr.Zero;
    /// <summary>The profile the companion is told about.</summary>
    public string ProfileName = string.Empty;

    /// <summary>
    /// Takes a WM_COPYDATA message from the companion onto Received; other messages are left alone.
    /// </summary>
    public void Receive(ref Message m)
    {
        if (m.Msg != WM_COPYDATA || m.LParam == IntPtr.Zero)
        {
            return;
        }
        CopyData data = (CopyData)Marshal.PtrToStructure(m.LParam, typeof(CopyData));
        Packet packet = new Packet();
        packet.Kind = data.dwData.ToInt32();
        packet.Value = 0;
        packet.Bytes = new byte[data.cbData];
        if (data.cbData > 0)
        {
            Marshal.Copy(data.lpData, packet.Bytes, 0, data.cbData);
        }
        this.Companion = m.WParam;
        this.Received.Add(packet);
    }

    /// <summary>
    /// Sends bytes of a kind to the companion's window; false when that window is not known.
    /// </summary>
    public bool Send(byte[] bytes, int kind)
    {
        if (this.Companion == IntPtr.Zero)
        {
            return false;
        }
        GCHandle pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            CopyData data = new CopyData();
            data.dwData = (IntPtr)kind;
            data.cbData = bytes.Length;
            data.lpData = pinned.AddrOfPinnedObject();
            SendMessage(this.Companion, WM_COPYDATA, IntPtr.Zero, ref data);
            return true;
        }
        finally
        {
            pinned.Free();
        }
    }

    /// <summary>
    /// Raw bytes for the companion (kind 18).
    /// </summary>
    public bool SendRaw(byte[] bytes)
    {
        return this.Send(bytes, 18);
    }

    /// <summary>
    /// Marks the session the companion began: online, and host when IsHost is set.
    /// </summary>
    public void MarkSession(bool online)
    {
        NetFlags.Online = online;
        NetFlags.Host = online && this.IsHost;
    }

    /// <summary>
    /// Asks the companion to start a session in a mode for a profile (kind 13).
    /// </summary>
    public bool StartSession(int mode, string profile)
    {
        byte[] name = System.Text.Encoding.UTF8.GetBytes(profile ?? string.Empty);
        byte[] bytes = new byte[name.Length + 4];
        BitConverter.GetBytes(mode).CopyTo(bytes, 0);
        name.CopyTo(bytes, 4);
        return this.Send(bytes, 13);
    }

    /// <summary>
    /// Hands the companion a stored value (kind 14).
    /// </summary>
    public bool SendStoredValue(int value)
    {
        return this.Send(BitConverter.GetBytes(value), 14);
    }

    public void SetProfile(string profile)
    {
        this.ProfileName = profile ?? string.Empty;
    }
}

/// <summary>
/// The network session's flags: Online when a session runs, Host when this side hosts it.
/// </summary>
internal static class NetFlags
{
    public static bool Online;
    public static bool Host;
}
