using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// The packet channel to the companion program that relays the network match. Packets arrive as
/// WM_COPYDATA messages (dwData the kind, the data the bytes) and wait on ye; packets for the
/// companion go to its window the same way.
/// </summary>
internal sealed class cf
{
    private const int WM_COPYDATA = 0x004A;

    /// <summary>One packet: its kind, a value and its bytes.</summary>
    public sealed class ch
    {
        public int yq;
        public int yt;
        public byte[] yu;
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
    public List<ch> ye = new List<ch>();
    /// <summary>This side hosts the session (the first flag of the kind-11 packet).</summary>
    public bool xy;
    /// <summary>The second flag of the kind-11 packet.</summary>
    public bool xz;
    /// <summary>The companion's window, learnt from the messages it sends.</summary>
    public IntPtr Companion = IntPtr.Zero;
    /// <summary>The profile the companion is told about.</summary>
    public string ProfileName = string.Empty;

    /// <summary>
    /// Takes a WM_COPYDATA message from the companion onto ye; other messages are left alone.
    /// </summary>
    public void yf(ref Message m)
    {
        if (m.Msg != WM_COPYDATA || m.LParam == IntPtr.Zero)
        {
            return;
        }
        CopyData data = (CopyData)Marshal.PtrToStructure(m.LParam, typeof(CopyData));
        ch packet = new ch();
        packet.yq = data.dwData.ToInt32();
        packet.yt = 0;
        packet.yu = new byte[data.cbData];
        if (data.cbData > 0)
        {
            Marshal.Copy(data.lpData, packet.yu, 0, data.cbData);
        }
        this.Companion = m.WParam;
        this.ye.Add(packet);
    }

    /// <summary>
    /// Sends bytes of a kind to the companion's window; false when that window is not known.
    /// </summary>
    public bool yf(byte[] bytes, int kind)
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
    public bool yf(byte[] bytes)
    {
        return this.yf(bytes, 18);
    }

    /// <summary>
    /// Marks the session the companion began: online, and host when xy is set.
    /// </summary>
    public void yf(bool online)
    {
        NetFlags.hm = online;
        NetFlags.hl = online && this.xy;
    }

    /// <summary>
    /// Asks the companion to start a session in a mode for a profile (kind 13).
    /// </summary>
    public bool yf(int mode, string profile)
    {
        byte[] name = System.Text.Encoding.UTF8.GetBytes(profile ?? string.Empty);
        byte[] bytes = new byte[name.Length + 4];
        BitConverter.GetBytes(mode).CopyTo(bytes, 0);
        name.CopyTo(bytes, 4);
        return this.yf(bytes, 13);
    }

    /// <summary>
    /// Hands the companion a stored value (kind 14).
    /// </summary>
    public bool yf(int value)
    {
        return this.yf(BitConverter.GetBytes(value), 14);
    }

    public void awz(string profile)
    {
        this.ProfileName = profile ?? string.Empty;
    }
}

/// <summary>
/// The network session's flags: hm online, hl this side hosts.
/// </summary>
internal static class NetFlags
{
    public static bool hm;
    public static bool hl;
}
