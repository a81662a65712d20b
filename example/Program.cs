// The client's part, as an ASCOM client uses the driver: connect, create a mount class and call it.
// Usage: Example <port> <model> [right ascension hours] [declination degrees]
namespace Example
{
    using System;
    using System.Globalization;
    using ASCOM.DeviceInterface;
    using ASCOM.UniversalMeade;

    public static class Program
    {
        public static int Main(string[] args)
        {
            // The port is set before connect(true), and the check below decides whether any mount
            // call is made.
            SerialComm.port(args[0]);
            SerialComm.connect(true);
            // A failed connection ends the run with exit code 1 before the mount class is created.
            if (!SerialComm.IsConnected())
            {
                Console.WriteLine("Not connected to a mount on " + args[0]);
                return 1;
            }
            Console.WriteLine("Connected on " + args[0]);
            // args[1] names a class in the driver's assembly, so "LX200GPS" gives
            // ASCOM.UniversalMeade.LX200GPS. GetType with true throws on an unknown name, the cast
            // throws unless the class is MeadeTelescope or derives from it, and Activator needs a
            // public parameterless constructor.
            var mount = (MeadeTelescope)Activator.CreateInstance(typeof(MeadeTelescope).Assembly.GetType("ASCOM.UniversalMeade." + args[1], true));

            // Sent as written, around the mount class, to print the reply without its conversion.
            Show("Raw :GR#", () => SerialComm.CommandString(":GR#"));
            Show("Driver", () => mount.driverName() + ", can park " + mount.CanPark + ", can pulse guide " + mount.CanPulseGuide
                + ", tracking rates " + mount.TrackingRates.Count);
            Show("Alignment mode", () => mount.AlignmentMode);
            Show("RA / Dec", () => mount.RightAscension + " h / " + mount.Declination + " deg");
            Show("Alt / Az", () => mount.Altitude + " / " + mount.Azimuth + " deg");
            Show("Sidereal time", () => mount.SiderealTime + " h, UTC " + mount.UTCDate);
            Show("Site", () => mount.SiteLatitude + " / " + mount.SiteLongitude + " deg");
            // Both values parse with the invariant culture, so "5.5" reads the same on any locale;
            // by default the target sits on the meridian, at the current sidereal time, and at Dec
            // 45.
            double ra = args.Length > 2 ? double.Parse(args[2], CultureInfo.InvariantCulture) : mount.SiderealTime;
            double dec = args.Length > 3 ? double.Parse(args[3], CultureInfo.InvariantCulture) : 45;
            // Every step runs through Show, so a refused step prints its message and the steps
            // after it still run.
            Show("Slew to " + ra + " h / " + dec + " deg", () =>
            {
                mount.SlewToCoordinates(ra, dec);
                return "now at " + mount.RightAscension + " h / " + mount.Declination + " deg";
            });
            Show("Alt/Az slew to 180 / 45 deg", () =>
            {
                mount.SlewToAltAz(180, 45);
                return "done";
            });
            Show("Pulse guide north 250 ms", () =>
            {
                mount.PulseGuide(GuideDirections.guideNorth, 250);
                return "Dec now " + mount.Declination + " deg";
            });
            Show("Catalog M 31", () => mount.Test("M", "31") + " (target RA)");
            Show("Set park, park", () =>
            {
                mount.SetPark();
                mount.Park();
                return "at park " + mount.AtPark;
            });
            // The type test passes for MeadeGEMTelescope and any class deriving from it.
            if (mount is MeadeGEMTelescope)
            {
                Show("Side of pier", () => mount.SideOfPier);
            }
            // The link is closed and 0 is returned even when steps above were refused.
            SerialComm.connect(false);
            return 0;
        }

        /// <summary>
        /// Prints the call's result, or the message of what it threw, and goes on.
        /// </summary>
        private static void Show(string job, Func<object> call)
        {
            try
            {
                Console.WriteLine(job + ": " + call());
            }
            catch (Exception ex)
            {
                Console.WriteLine(job + ": refused: " + ex.Message);
            }
        }
    }
}
