/*
 * Serialises access to one shared ASCOM serial link to a Meade telescope, using static state only.
 * A port is chosen with port, opened or closed with connect at 9600 baud, and then used by
 * CommandBlind, CommandByte, CommandBool and CommandString, each of which sends '#' before its
 * command. Every command first claims the mBusy flag through waitForNotBusy and claimBusy, which
 * hold off other threads for up to mWaitForNotBusyTimeSeconds, and clears it again before
 * returning or throwing. CommandString reads its reply with readString, which reclaims the flag on
 * the same thread and cuts the reply at its '#' terminator. Messages go to a TraceLogger created
 * in the static constructor.
 */
namespace ASCOM.UniversalMeade
{
    using ASCOM;
    using ASCOM.DeviceInterface;
    using ASCOM.Utilities;
    using System;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows.Forms;

    public class SerialComm
    {
        /// <summary>
        /// True while a command exchange is in progress; set only under s_busyLock by claimBusy,
        /// but cleared directly by the command methods when they finish.
        /// </summary>
        public static bool mBusy;
        private static int s_busyThread; // the thread that last set mBusy
        private static readonly object s_busyLock = new object();
        public static string mPort;
        private static string mName;
        private static Serial m_SharedSerial;
        /// <summary>
        /// One-shot flag: a failed connect or disconnect shows a dialog only if it is set, and
        /// connect clears it after any failure.
        /// </summary>
        public static bool mShowNextConnectException;
        public static int mWaitForNotBusyTimeSeconds; // How long we will wait for a non-busy serial connection
        public static Util mUtil; // Util class on the ASCOM hub - used for waiting a bit of time
        /// <summary>
        /// Port names as found when the class was first used; not refreshed later.
        /// </summary>
        public static string[] ports;
        private static int s_z; // an index for dieagnostics
        public static TraceLogger tl;

        //////// use the console to print the same stuff as we put in the logger //////////
        static void consoleMessage(string s)
        {
            // Needs tl, which the static constructor creates before its first call here.
            Console.WriteLine(s);
            tl.LogMessage("Console Message    >>>> ", s);
        }

        static void consoleMessage(double d)
        {
            Console.WriteLine(d.ToString());
            tl.LogMessage("Console Message    >>>> ", d.ToString());
        }

        private SerialComm()
        {
        }

        /// <summary>
        /// Runs once before the class is first used: sets a 10-second busy wait, snapshots port
        /// names, enables a trace log and builds the shared Serial in the closed state.
        /// </summary>
        static SerialComm()
        {
            mBusy = false;
            mWaitForNotBusyTimeSeconds = 10;
            mUtil = new Util();
            mPort = "";
            mShowNextConnectException = false;
            ports = SerialPort.GetPortNames();

            tl = new TraceLogger("universal", "MeadeSerial");
            tl.Enabled = true;
            tl.LogStart("identifier", "Message");
            tl.LogMessage("Serial", "Starting initialisation");
            consoleMessage("Made a TraceLogger");
            consoleMessage(tl.ToString());
            consoleMessage(tl.Enabled.ToString());
            mName = tl.LogFileName;
            consoleMessage("opening Serial Log File " + mName);
            // Replaces the log file name stored just above, so name() returns this text rather
            // than the log file name.
            mName = "No name set";
            m_SharedSerial = new Serial();
            s_z = 0;
            m_SharedSerial.Connected = false;
        }

        public static Serial SharedSerial
        {
            get
            {
                return m_SharedSerial;
            }
        }

        /// <summary>
        /// Post-increment: successive reads give 0, 1, 2 and so on.
        /// </summary>
        public static int z
        {
            get
            {
                return s_z++;
            }
        }

        public static void port(string s)
        {
            mPort = convertedPort(s);
        }

        public static bool matches(string s)
        {
            return mPort == convertedPort(s);
        }

        /// <summary>
        /// Reduces a port to its number as text: "5" stays "5", while "COM5" fails to parse, leaves
        /// result 0, and the digits after the first three characters are used, giving "5".
        /// Otherwise the second conversion or Substring throws to the caller.
        /// </summary>
        private static string convertedPort(string s)
        {
            int result = 0;

            try
            {
                result = Convert.ToInt32(s);
            }
            catch (Exception)
            {
            }
            if (result == 0)
            {
                result = Convert.ToInt32(s.Substring(3));
            }
            return Convert.ToString(result);
        }

        public static bool IsConnected()
        {
            return m_SharedSerial.Connected;
        }

        public static void connect(bool state)
        {
            // Returns at once when the link is already in the requested state, so repeated calls
            // do nothing.
            if (m_SharedSerial.Connected)
            {
                if (state)
                {
                    return;
                }
            }

            if (!m_SharedSerial.Connected)
            {
                if (!state)
                {
                    return;
                }
            }

            try
            {
                if (state)
                {
                    // Settings are applied only when opening, before Connected is set true; mPort
                    // must already hold a number that fits Int16, as port() leaves it.
                    m_SharedSerial.Speed = SerialSpeed.ps9600;
                    m_SharedSerial.Port = Convert.ToInt16(mPort);
                    m_SharedSerial.ReceiveTimeoutMs = 500;

                    tl.LogMessage("SerialComm timeout", "1");
                }

                m_SharedSerial.Connected = state;
            }
            catch (Exception)
            {
                // Failures are swallowed here, so callers learn of them only through IsConnected.
                if (mShowNextConnectException)
                {
                    if (state)
                    {
                        MessageBox.Show("Attempt to connect to Meade Telescope on port " + mPort + " failed",
                            "Meade Telescope", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        MessageBox.Show("Attempt to disconnect to Meade Telescope on port " + mPort + " failed",
                            "MaxMount", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }

                // Cleared after any failure, shown or not, so a dialog appears at most once per
                // setting of the flag.
                mShowNextConnectException = false;

                return;
            }
        }

        public static string name()
        {
            return mName;
        }

        /// <summary>
        /// Sends without reading a reply; ClearBuffers afterwards drops any input already received.
        /// </summary>
        public static void CommandBlind(string Command)
        {
            try
            {
                if (waitForNotBusy() == false)
                {
                    throw new Exception("Connect busy for a Command Blind");
                }

                if (SharedSerial.Connected)
                {
                    SharedSerial.Transmit("#");
                    SharedSerial.Transmit(Command);
                    SharedSerial.ClearBuffers();
                }
                else
                {
                    mBusy = false;
                    throw new Exception("Not connected");
                }
            }
            catch (Exception)
            {
                // Every failure, including a busy timeout and not being connected, surfaces as
                // this one exception.
                mBusy = false;
                throw new Exception("Blind Transmit failed");
            }

            mBusy = false;
        }

        /// <summary>
        /// True only when the reply byte is the character '1'; any other byte gives false, and a
        /// failure from CommandByte is rethrown with its message appended.
        /// </summary>
        public static bool CommandBool(string Command)
        {
            bool result;
            byte boolReply;
            result = false;

            try
            {
                boolReply = CommandByte(Command);

                if (boolReply == (byte)'1')
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failure reading a boolean reply  " + ex.Message);
            }

            return result;
        }

        public static byte CommandByte(string Command)
        {
            byte result;
            int tempTimeout;

            result = 0;

            if (SharedSerial.Connected)
            {
                try
                {
                    tl.LogMessage("Transmit byte return", Command);
                    if (waitForNotBusy() == false)
                    {
                        throw new Exception("Connect busy for a Command Byte");
                    }

                    // Buffers are cleared after the '#' and before the command, so anything
                    // received earlier can't be taken as this command's reply.
                    SharedSerial.Transmit("#");
                    SharedSerial.ClearBuffers();
                    SharedSerial.Transmit(Command);

                    // The configured timeout is saved here and put back after the single-byte
                    // read.
                    tempTimeout = SharedSerial.ReceiveTimeoutMs;
                    SharedSerial.ReceiveTimeout = 5; // a byte is a quick response! 
                    result = SharedSerial.ReceiveByte();

                    tl.LogMessage("returned byte is ", result.ToString());

                    SharedSerial.ReceiveTimeoutMs = tempTimeout;
                }
                catch (Exception ex)
                {
                    // Any failure in the exchange, including a busy timeout, closes the link and
                    // releases mBusy before rethrowing with the command text.
                    mBusy = false;
                    SharedSerial.Connected = false;
                    throw new Exception("Failure reading a byte reply   " + Command + "  " + ex.Message);
                }

                // A reply byte of 21 is treated as the mount refusing the command; any other byte
                // is returned as received.
                if (result == 21)
                {
                    mBusy = false;
                    throw new Exception("Telescope is too busy to accept a command");
                }
            }
            else
            {
                SharedSerial.Connected = false;
                mBusy = false;
                throw new Exception("Not connected");
            }

            mBusy = false;

            return result;
        }

        public static string CommandString(string Command)
        {
            string result;
            int count;

            result = "";

            if (SharedSerial.Connected)
            {
                // With count at 1 the loop sends once: the condition takes count to 0, the command
                // goes out, readString fills result, and the next check fails on count whether or
                // not result is empty.
                count = 1;

                for (; result.Length == 0 && count-- > 0; result = readString())
                {
                    try
                    {
                        if (waitForNotBusy() == false)
                        {
                            throw new Exception("Connect busy for a Command String");
                        }

                        SharedSerial.Transmit("#");
                        SharedSerial.ClearBuffers();
                        tl.LogMessage("Sending string command ", Command);
                        SharedSerial.Transmit(Command);
                    }
                    catch (Exception)
                    {
                        mBusy = false;
                        throw new Exception("Problem sending a command");
                    }
                }
            }
            else
            {
                mBusy = false;
                throw new Exception("Not connected");
            }

            mBusy = false;

            return result;
        }

        public static string readString()
        {
            // Called from CommandString while the same thread holds mBusy, which claimBusy lets it
            // reclaim.
            if (waitForNotBusy() == false)
            {
                throw new Exception("Connect busy for read String");
            }

            string inString = "";
            // Reads until a '#' appears or ten Receive calls have been made; a Receive that
            // throws, such as on timeout, is ignored and still counts toward the ten.
            int i = 10; // bit arbitrary!

            while (inString.IndexOf('#') < 0 && i-- > 0)
            {
                try
                {
                    inString += SharedSerial.Receive();
                }
                catch (Exception)
                {
                    mBusy = false; // no more data are coming
                }
            }

            if (inString.Length == 0)
            {
                mBusy = false;
            }

            tl.LogMessage("Receive", inString);

            if (inString.Length > 0 && inString[0] == 21) // is single ACK with no actual data! 
            {
                mBusy = false;
            }

            // A reply made only of the terminator becomes empty, so callers see no data.
            if (inString.Length == 1 && inString[0] == '#')
            {
                tl.LogMessage("Receive", "String of only #");
                inString = "";
            }

            // Drops a leading '#' and cuts at the next one, so "12:34:56#" and "#12:34:56#" become
            // "12:34:56". Text with no '#' after its first character is returned whole.
            if (inString.LastIndexOf('#') > 0)
            {
                if (inString[0] == '#')
                {
                    inString = inString.Substring(1);
                }

                inString = inString.Substring(0, inString.IndexOf('#'));
            }

            // Released on every return, which also ends the claim CommandString made before
            // sending.
            mBusy = false;

            return inString;
        }

        /// <summary>
        /// Sets mBusy for the calling thread, polling every 100 ms for up to
        /// mWaitForNotBusyTimeSeconds (10 by default). Returns false if another thread still holds
        /// it at the end.
        /// </summary>
        private static bool waitForNotBusy()
        {
            bool result;
            var startTime = DateTime.Now;
            var nowTime = DateTime.Now;

            // The first claim is tried before any wait, so an uncontended call returns at once;
            // otherwise a retry follows roughly every 100 ms until the limit.
            for (result = claimBusy(); !result && nowTime.Subtract(startTime).TotalSeconds < mWaitForNotBusyTimeSeconds; result = claimBusy())
            {
                mUtil.WaitForMilliseconds(100);
                nowTime = DateTime.Now;
            }

            return result;
        }

        /// <summary>
        /// The thread that holds mBusy may claim it again, as CommandString does through readString.
        /// </summary>
        private static bool claimBusy()
        {
            lock (s_busyLock)
            {
                // The lock makes the test and set one step, so two threads can't both see mBusy
                // false and claim it.
                if (mBusy && s_busyThread != Thread.CurrentThread.ManagedThreadId)
                {
                    return false;
                }
                mBusy = true;
                s_busyThread = Thread.CurrentThread.ManagedThreadId;
                return true;
            }
        }
    }
}
