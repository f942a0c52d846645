/*
 * Shares one SharedState object between processes over a .NET Remoting IPC channel. The serving
 * process calls StartServer to register an IPC port named portName plus the suffix and publish its
 * own sharedState there, and a client calls ConnectToServer, which swaps sharedState for a proxy
 * to that object. Each returns false on any exception and sets the connected flag only on success.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

internal sealed class RemoteChannel
{
    public RemoteChannel.SharedState sharedState = new RemoteChannel.SharedState();
    private string channelSuffix = string.Empty;
    private bool connected;

    /// <summary>
    /// The suffix is appended to the port name in both StartServer and ConnectToServer.
    /// </summary>
    public RemoteChannel(string suffix = "")
    {
        this.channelSuffix = suffix;
    }

    public bool StartServer(string portName)
    {
        try
        {
            ChannelServices.RegisterChannel(new IpcServerChannel(portName + this.channelSuffix), true);
            RemotingServices.Marshal(this.sharedState, StringTable.arc(125146871), typeof(RemoteChannel.SharedState));
            this.connected = true;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public bool ConnectToServer(string portName)
    {
        try
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), true);
            // GetObject does not contact the server, so success here does not prove the server is
            // running. The proxy takes the place of the local state.
            this.sharedState = (RemoteChannel.SharedState) Activator.GetObject(typeof(RemoteChannel.SharedState), StringTable.arc(125146651) + portName + this.channelSuffix + StringTable.arc(125146646));
            this.connected = true;
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public bool IsConnected()
    {
        return this.connected;
    }

    public sealed class SharedState : MarshalByRefObject
    {
        private string[] names;
        private int[] values;
        private bool[] flags;

        public SharedState()
        {
            this.names = new string[10];
            this.values = new int[10];
            this.flags = new bool[10];
        }

        /// <summary>
        /// The shared numbers; slot 0 holds the main window's handle.
        /// </summary>
        public int[] GetValues()
        {
            // Through a proxy the array arrives as a serialized copy, so a client reads a
            // snapshot.
            return this.values;
        }

        public override object InitializeLifetimeService()
        {
            // A null lease means the published object never expires while the server runs.
            return null;
        }
    }
}
