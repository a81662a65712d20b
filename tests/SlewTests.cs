/*
 * Drives slews, target checks, alt-az commands and parking through MeadeTelescope and LX200GPS
 * against a MountLink. The tests cover an asynchronous slew that is aborted and a synchronous slew
 * that returns only when finished. They also cover refusals for unset targets and for targets
 * below the horizon, the commands an alt-az request leaves in the link log, and a park that
 * returns to the position saved by SetPark.
 */
namespace MeadeDriver.Tests
{
    using System;
    using ASCOM;
    using ASCOM.UniversalMeade;
    using Xunit;

    public class SlewTests
    {
        [Fact]
        public void SlewsToTheTargetAndAborts()
        {
            using (new MountLink())
            {
                var mount = new MeadeTelescope();
                double ra = mount.SiderealTime;
                mount.TargetRightAscension = ra;
                mount.TargetDeclination = 60;
                mount.SlewToTargetAsync();
                Assert.True(mount.Slewing);
                mount.AbortSlew();
                Assert.False(mount.Slewing);
                // Declination still reads the starting 90 degrees, so the aborted slew left the
                // mount where it began.
                Assert.Equal(90, mount.Declination, 1e-6);
                mount.SlewToCoordinates(ra, 60);
                // SlewToCoordinates returns only after the slew ends, and it also records the
                // coordinates as the target.
                Assert.False(mount.Slewing);
                Assert.Equal(ra, mount.RightAscension, 0.001);
                Assert.Equal(60, mount.Declination, 1e-6);
                Assert.Equal(ra, mount.TargetRightAscension, 0.001);
            }
        }

        [Fact]
        public void UnsetTargetsAndTargetsBelowTheHorizonAreRefused()
        {
            using (new MountLink())
            {
                var mount = new MeadeTelescope();
                Assert.Throws<ValueNotSetException>(() => mount.TargetRightAscension);
                Assert.Throws<ValueNotSetException>(() => mount.TargetDeclination);
                // Twelve hours from sidereal time is the meridian below the pole. At latitude 45,
                // declination -30 culminates there at 45 - 30 - 90 = -75 degrees, below the
                // horizon.
                double lowerCulmination = (mount.SiderealTime + 12) % 24;
                var refusal = Assert.Throws<ASCOM.InvalidOperationException>(() => mount.SlewToCoordinates(lowerCulmination, -30));
                Assert.Equal("Object Below Horizon", refusal.Message);
                Assert.False(mount.Slewing);
            }
        }

        [Fact]
        public void AltAzTargetsReachTheMountAndTheAltAzSlewIsNotImplemented()
        {
            using (var link = new MountLink())
            {
                var mount = new LX200GPS();
                mount.Altitude = 30.5;
                mount.Azimuth = 200.25;
                Assert.Throws<MethodNotImplementedException>(() => mount.SlewToAltAz(180, 45));
                Assert.Equal(180, mount.TargetAzimuth);
                Assert.Equal(45, mount.TargetAltitude);
                // The property setters send degrees and minutes, so 0.5 degree becomes 30 and 0.25
                // becomes 15. The SlewToAltAz attempt sends degrees, minutes and seconds.
                Assert.Contains(":Sa+30 30", link.Commands);
                Assert.Contains(":Sz+200 15", link.Commands);
                Assert.Contains(":Sz+180 00:00", link.Commands);
                Assert.Contains(":Sa+45 00:00", link.Commands);
                // No equatorial target or slew command may follow the alt-az request.
                Assert.DoesNotContain(":Sr", link.Commands);
                Assert.DoesNotContain(":MS", link.Commands);
            }
        }

        [Fact]
        public void ParksAtTheSetPositionAndRefusesAbortAndUnpark()
        {
            using (new MountLink())
            {
                var mount = new LX200GPS();
                mount.SetPark();
                mount.SlewToCoordinates(mount.SiderealTime, 60);
                mount.Park();
                Assert.True(mount.AtPark);
                // SetPark ran before the slew, so Park returns to that first position, which reads
                // as RA 0 and declination 90.
                Assert.Equal(0, mount.RightAscension, 1e-6);
                Assert.Equal(90, mount.Declination, 1e-6);
                Assert.Throws<Exception>(() => mount.AbortSlew());
                Assert.Throws<MethodNotImplementedException>(() => mount.Unpark());
            }
        }
    }
}
