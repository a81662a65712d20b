/*
 * Checks how MeadeTelescope turns mount replies into position, alignment and site values. Each
 * test opens a MountLink for the mount to talk to and disposes it at the end. The tests read
 * coordinates after a slew, feed bare '#' replies to see which readers refuse them, check the
 * raAdjust offset and its wrap past 24 hours, map alignment letters to modes, and round-trip site
 * coordinates while inspecting the commands the link logged.
 */
namespace MeadeDriver.Tests
{
    using System;
    using System.Net.Sockets;
    using ASCOM;
    using ASCOM.DeviceInterface;
    using ASCOM.UniversalMeade;
    using Xunit;

    public class PositionTests
    {
        [Fact]
        public void ReadsWhereTheMountPoints()
        {
            using (new MountLink('A'))
            {
                var mount = new MeadeTelescope();
                // The letter passed to MountLink is the alignment letter, and 'A' is expected to
                // read as alt-az.
                Assert.Equal(AlignmentModes.algAltAz, mount.AlignmentMode);
                double siderealTime = mount.SiderealTime;
                // On the meridian, 15 degrees south of the zenith at the stand-in's latitude of 45.
                mount.SlewToCoordinates(siderealTime, 30);
                Assert.Equal(siderealTime, mount.RightAscension, 0.001);
                Assert.Equal(30, mount.Declination, 1e-6);
                // Altitude is 90 - (45 - 30) = 75 degrees, and azimuth is 180 because the target
                // sits due south on the meridian.
                Assert.Equal(75, mount.Altitude, 0.1);
                Assert.Equal(180, mount.Azimuth, 0.5);
                // A value of 36 is expected to move the reported right ascension by 0.01 hour,
                // which is 36 seconds of time, taken modulo 24.
                mount.raAdjust = 36;
                Assert.Equal((siderealTime + 0.01) % 24, mount.RightAscension, 0.001);
                Assert.InRange(mount.UTCDate, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            }
        }

        [Fact]
        public void EmptyPositionRepliesAreRefused()
        {
            using (new MountLink(AnswerEachCommandWithOnlyAHash))
            {
                var mount = new MeadeTelescope();
                Assert.Throws<InvalidValueException>(() => mount.RightAscension);
                Assert.Throws<InvalidValueException>(() => mount.Declination);
                Assert.Throws<InvalidValueException>(() => mount.Altitude);
                // Azimuth fails differently from the other three readers, with a plain Exception
                // carrying this exact text, so the test pins both the type and the message.
                Assert.Equal("Azimuth Read failed", Assert.Throws<Exception>(() => mount.Azimuth).Message);
            }
        }

        /// <summary>
        /// A mount with nothing to report: the empty reply "#" to every command after the '#' that
        /// the driver sends ahead of it.
        /// </summary>
        private static void AnswerEachCommandWithOnlyAHash(TcpListener listener)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                // Starting last at '#' leaves the driver's leading '#' unanswered. A '#' draws a
                // reply only when it ends a command, so the bytes "#:GR#" get exactly one reply.
                // The loop stops when ReadByte returns -1 at the end of the stream.
                for (int last = '#', b = stream.ReadByte(); b >= 0; last = b, b = stream.ReadByte())
                {
                    if (b == '#' && last != '#')
                    {
                        stream.WriteByte((byte)'#');
                    }
                }
            }
        }

        [Fact]
        public void RaAdjustWrapsPast24Hours()
        {
            using (new MountLink())
            {
                var mount = new MeadeTelescope();
                mount.SlewToCoordinates(23 + 59.0 / 60 + 50.0 / 3600, 60);
                mount.raAdjust = 36;
                // Slewing to 23:59:50 and adding 0.01 hour gives 24.00722, which wraps to 0.00722,
                // that is 0.01 - 10/3600.
                Assert.Equal(0.01 - 10.0 / 3600, mount.RightAscension, 1e-6);
            }
        }

        [Fact]
        public void AlignmentLetterGIsPolarOnTheGenericModelAndGermanPolarOnGem()
        {
            using (new MountLink('G'))
            {
                Assert.Equal(AlignmentModes.algPolar, new MeadeTelescope().AlignmentMode);
                Assert.Equal(AlignmentModes.algGermanPolar, new MeadeGEMTelescope().AlignmentMode);
            }
        }

        [Fact]
        public void SiteRoundTripsThroughTheMount()
        {
            using (var link = new MountLink())
            {
                var mount = new MeadeTelescope();
                mount.SiteLatitude = -33.5;
                mount.SiteLongitude = -75.25;
                Assert.Equal(-33.5, mount.SiteLatitude, 1e-6);
                Assert.Equal(-75.25, mount.SiteLongitude, 1e-6);
                // Meade counts longitude west-positive.
                Assert.Contains(":Sg+75 15", link.Commands);
            }
        }

        [Fact]
        public void EastLongitudeIsReversedAndOutOfRangeSitesAreRefused()
        {
            using (var link = new MountLink())
            {
                var mount = new MeadeTelescope();
                mount.SiteLongitude = 10;
                // East 10 degrees goes out as -10 00, and reading it back undoes the sign flip.
                Assert.Contains(":Sg-10 00", link.Commands);
                Assert.Equal(10, mount.SiteLongitude, 1e-6);
                // Half a degree past either limit is enough to be refused.
                Assert.Throws<InvalidValueException>(() => mount.SiteLatitude = 90.5);
                Assert.Throws<InvalidValueException>(() => mount.SiteLongitude = -180.5);
            }
        }
    }
}
