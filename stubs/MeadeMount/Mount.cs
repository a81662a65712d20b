// Stands in for a Meade mount, a device: it listens on 127.0.0.1 at the TCP port given on its command
// line and answers the driver's commands from what it was told, printing each command it receives.
// Usage: MeadeMount <port> [A|P|G]  (the alignment letter answered to the ACK byte; P by default)
namespace MeadeMount
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;

    public class Mount
    {
        private static readonly Dictionary<int, double[]> Messier = new Dictionary<int, double[]>
        {
            { 1, new[] { 5.5756, 22.0145 } },
            { 13, new[] { 16.6949, 36.4613 } },
            { 31, new[] { 0.7123, 41.2692 } },
            { 42, new[] { 5.5881, -5.3911 } },
        };

        private readonly char mAlignment;
        private readonly TextWriter mLog;
        private double mRA, mDec = 90, mTargetRA, mTargetDec, mTargetAlt, mTargetAz;
        private double mLatitude = 45, mLongitudeWest, mParkRA, mParkDec = 90, mGuideRate = 15;
        private double mSlewRA, mSlewDec;
        private DateTime? mSlewEnd;

        public Mount(char alignment, TextWriter log)
        {
            mAlignment = alignment;
            mLog = log;
        }

        public static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Mount stand-in listening on 127.0.0.1:" + args[0]);
            new Mount(args.Length > 1 ? args[1][0] : 'P', Console.Out).Serve(listener);
        }

        /// <summary>
        /// Serves one connection after another until the listener stops.
        /// </summary>
        public void Serve(TcpListener listener)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.NoDelay = true;
                    try
                    {
                        Talk(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Talk(NetworkStream stream)
        {
            var command = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0; b = stream.ReadByte())
            {
                string reply = null;
                if (b == 6)
                {
                    mLog.WriteLine("ACK");
                    reply = mAlignment + "#";
                }
                else if (b != '#')
                {
                    command.Append((char)b);
                }
                else if (command.Length > 0)
                {
                    mLog.WriteLine(command);
                    reply = Answer(command.ToString());
                    command.Clear();
                }
                if (reply != null)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private string Answer(string command)
        {
            // A slew here ends by jumping to its target once its fixed second has passed, and this
            // is checked only when a command arrives; a real Meade mount crosses the sky at its
            // slew speed.
            if (mSlewEnd != null && DateTime.UtcNow >= mSlewEnd)
            {
                mRA = mSlewRA;
                mDec = mSlewDec;
                mSlewEnd = null;
            }
            string code = command.Length > 3 ? command.Substring(0, 3) : command;
            double value = Parse(command.Substring(code.Length));
            switch (code)
            {
                case ":GR": return Format(mRA, "", 2, ":", ":");
                case ":GD": return Format(mDec, "+", 2, "*", "'");
                case ":Gr": return Format(mTargetRA, "", 2, ":", ":");
                case ":Gd": return Format(mTargetDec, "+", 2, "*", "'");
                case ":GS": return Format(SiderealTime(), "", 2, ":", ":");
                case ":GA": return Format(Altitude(mRA, mDec), "+", 2, "*", "'");
                case ":GZ": return Format(Azimuth(), "", 3, "*", "'");
                case ":Gt": return Format(mLatitude, "+", 2, "*", null);
                case ":Gg": return Format(mLongitudeWest, "+", 3, "*", null);
                case ":Gm": return Format(HourAngle(mRA) * 15, "+", 3, "*", "'");
                case ":Sr": return Store(ref mTargetRA, value, 0, 24);
                case ":Sd": return Store(ref mTargetDec, value, -90, 90);
                case ":Sa": return Store(ref mTargetAlt, value, -90, 90);
                case ":Sz": return Store(ref mTargetAz, value, 0, 360);
                case ":St": return Store(ref mLatitude, value, -90, 90);
                case ":Sg": return Store(ref mLongitudeWest, value, -180, 180);
                case ":MS":
                    if (Altitude(mTargetRA, mTargetDec) < 0)
                    {
                        return "1Object Below Horizon#";
                    }
                    Slew(mTargetRA, mTargetDec);
                    return "0";
                case ":D": return mSlewEnd != null ? "|#" : "#";
                // Clearing the slew leaves the position where the slew started, whereas a real
                // mount stops wherever it has got to.
                case ":Q": mSlewEnd = null; return null;
                case ":hS": mParkRA = mRA; mParkDec = mDec; return null;
                // Parking here is only a slew to the stored place, and RA then stays fixed as if
                // still tracking, while a real mount stops tracking once parked.
                case ":hP": Slew(mParkRA, mParkDec); return null;
                case ":Rg": mGuideRate = value; return null;
                case ":Mg": Guide(command); return null;
                case ":Ls": return command == ":LsM" ? "1#" : "0#";
                case ":LS":
                    double[] star;
                    if (Messier.TryGetValue((int)value, out star))
                    {
                        mTargetRA = star[0];
                        mTargetDec = star[1];
                    }
                    return "#";
                default: return null;
            }
        }

        private static string Store(ref double field, double value, double min, double max)
        {
            if (double.IsNaN(value) || value < min || value > max)
            {
                return "0";
            }
            field = value;
            return "1";
        }

        private void Slew(double ra, double dec)
        {
            mSlewRA = ra;
            mSlewDec = dec;
            mSlewEnd = DateTime.UtcNow.AddSeconds(1);
        }

        /// <summary>
        /// ":Mgn0250" moves the position north by the guide rate (arc seconds a second) for 250 ms.
        /// </summary>
        private void Guide(string command)
        {
            // The whole guide move lands at once when the command arrives, with no wait for the
            // pulse's length, unlike a real mount, which moves for the time given.
            double degrees = mGuideRate * int.Parse(command.Substring(4), CultureInfo.InvariantCulture) / 1000 / 3600;
            switch (command[3])
            {
                case 'n': mDec += degrees; break;
                case 's': mDec -= degrees; break;
                case 'e': mRA = (mRA + degrees / 15) % 24; break;
                case 'w': mRA = (mRA - degrees / 15 + 24) % 24; break;
            }
        }

        private double SiderealTime()
        {
            double days = (DateTime.UtcNow - new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)).TotalDays;
            double lst = (18.697374558 + 24.06570982441908 * days - mLongitudeWest / 15) % 24;
            return lst < 0 ? lst + 24 : lst;
        }

        /// <summary>
        /// In hours, from -12 to +12.
        /// </summary>
        private double HourAngle(double ra)
        {
            return (SiderealTime() - ra + 36) % 24 - 12;
        }

        private double Altitude(double ra, double dec)
        {
            double h = Radians(HourAngle(ra) * 15), d = Radians(dec), lat = Radians(mLatitude);
            return Degrees(Math.Asin(Math.Sin(d) * Math.Sin(lat) + Math.Cos(d) * Math.Cos(lat) * Math.Cos(h)));
        }

        /// <summary>
        /// From north through east.
        /// </summary>
        private double Azimuth()
        {
            double h = Radians(HourAngle(mRA) * 15), d = Radians(mDec), lat = Radians(mLatitude);
            double south = Degrees(Math.Atan2(Math.Sin(h), Math.Cos(h) * Math.Sin(lat) - Math.Tan(d) * Math.Cos(lat)));
            return (south + 540) % 360;
        }

        private static double Radians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        private static double Degrees(double radians)
        {
            return radians * 180 / Math.PI;
        }

        /// <summary>
        /// A sign, then numbers with any separators between them: "+45 30:00" gives 45.5.
        /// </summary>
        private static double Parse(string text)
        {
            MatchCollection numbers = Regex.Matches(text, @"\d+(\.\d+)?");
            if (numbers.Count == 0)
            {
                return double.NaN;
            }
            double value = 0, scale = 1;
            foreach (Match number in numbers)
            {
                value += double.Parse(number.Value, CultureInfo.InvariantCulture) / scale;
                scale *= 60;
            }
            return text.TrimStart().StartsWith("-") ? -value : value;
        }

        /// <summary>
        /// "+45*30'00#" for 45.5 with sign "+", two digits, "*" and "'"; without seconds when the
        /// second separator is null.
        /// </summary>
        private static string Format(double value, string plus, int digits, string first, string second)
        {
            int unit = second == null ? 60 : 3600;
            long total = (long)Math.Round(Math.Abs(value) * unit);
            string text = (value < 0 ? "-" : plus) + (total / unit).ToString(new string('0', digits)) + first
                + (total / (unit / 60) % 60).ToString("00");
            return text + (second == null ? "" : second + (total % 60).ToString("00")) + "#";
        }
    }
}
