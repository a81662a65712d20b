// SerialComm is static, so no two tests may run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MeadeDriver.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using ASCOM.UniversalMeade;
    using MeadeMount;

    /// <summary>
    /// Starts the mount stand-in on a free loopback port at or under 32767 (SerialComm takes the
    /// port as an Int16) and connects SerialComm to it, as the example does.
    /// </summary>
    internal sealed class MountLink : IDisposable
    {
        private readonly StringWriter mCommands = new StringWriter();
        private TcpListener mListener;

        public MountLink(char alignment = 'P')
        {
            Start(new Mount(alignment, TextWriter.Synchronized(mCommands)).Serve);
        }

        /// <summary>
        /// Connects SerialComm to a device that the given method plays on the listener.
        /// </summary>
        public MountLink(Action<TcpListener> serve)
        {
            Start(serve);
        }

        private void Start(Action<TcpListener> serve)
        {
            mListener = Listen();
            new Thread(() =>
            {
                try
                {
                    serve(mListener);
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            SerialComm.port("COM" + Port);
            SerialComm.connect(true);
        }

        public int Port { get; private set; }

        /// <summary>
        /// Each command the mount received, one a line.
        /// </summary>
        public string Commands
        {
            get
            {
                return mCommands.ToString();
            }
        }

        public static int FreePort()
        {
            TcpListener listener = Listen();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            SerialComm.connect(false);
            mListener.Stop();
        }

        private static TcpListener Listen()
        {
            for (int port = new Random().Next(20000, 30000); ; port++)
            {
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    return listener;
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
