// Stands in for the ASCOM Platform's Serial port: this machine has no serial device, so the bytes travel
// over TCP to a mount listening on 127.0.0.1 at the port number given as Port.
namespace ASCOM.Utilities
{
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    public enum SerialSpeed
    {
        ps9600 = 9600
    }

    public class Serial
    {
        private TcpClient mLink;

        public SerialSpeed Speed { get; set; }

        public int Port { get; set; }

        public int ReceiveTimeoutMs { get; set; }

        public int ReceiveTimeout
        {
            get
            {
                return ReceiveTimeoutMs / 1000;
            }
            set
            {
                ReceiveTimeoutMs = value * 1000;
            }
        }

        public bool Connected
        {
            get
            {
                return mLink != null;
            }
            set
            {
                if (value && mLink == null)
                {
                    var link = new TcpClient { NoDelay = true };
                    link.Connect(IPAddress.Loopback, Port);
                    mLink = link;
                }
                else if (!value && mLink != null)
                {
                    mLink.Close();
                    mLink = null;
                }
            }
        }

        public void Transmit(string data)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(data);
            mLink.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Drops whatever has arrived and not been read.
        /// </summary>
        public void ClearBuffers()
        {
            var buffer = new byte[256];
            while (mLink.Available > 0)
            {
                mLink.Client.Receive(buffer);
            }
        }

        public byte ReceiveByte()
        {
            return Read(1)[0];
        }

        /// <summary>
        /// Waits up to the timeout for at least one character, then returns all that has arrived.
        /// </summary>
        public string Receive()
        {
            return Encoding.ASCII.GetString(Read(256));
        }

        private byte[] Read(int most)
        {
            var buffer = new byte[most];
            mLink.Client.ReceiveTimeout = ReceiveTimeoutMs;
            // A timeout throws a SocketException.
            int count = mLink.Client.Receive(buffer);
            if (count == 0)
            {
                throw new IOException("The mount closed the link");
            }
            byte[] received = new byte[count];
            System.Array.Copy(buffer, received, count);
            return received;
        }
    }
}
