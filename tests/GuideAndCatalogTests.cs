namespace MeadeDriver.Tests
{
    using System;
    using System.Linq;
    using ASCOM;
    using ASCOM.DeviceInterface;
    using ASCOM.UniversalMeade;
    using Xunit;

    public class GuideAndCatalogTests
    {
        [Fact]
        public void PulseGuideSendsTheTimedGuideCommand()
        {
            using (var link = new MountLink())
            {
                var mount = new LX200GPS();
                mount.PulseGuide(GuideDirections.guideSouth, 250);
                // 15 arc seconds a second for a quarter second, read back to the second.
                Assert.Equal(90 - 4.0 / 3600, mount.Declination, 1e-6);
                Assert.Contains(":Mgs0250", link.Commands);
            }
        }

        [Fact]
        public void PulsesOf10000MsOrMoreMoveAndStop()
        {
            using (var link = new MountLink())
            {
                var mount = new LX200GPS();
                mount.PulseGuide(GuideDirections.guideEast, 10000);
                Assert.Equal(90, mount.Declination, 1e-6);
                // The four commands must arrive one after another, each on its own line of the
                // log.
                Assert.Contains(String.Join(Environment.NewLine, ":RG", ":Me", ":Qe", ":Qe"), link.Commands);
                Assert.DoesNotContain(":Mg", link.Commands);
            }
        }

        [Fact]
        public void Lx850SwapsNorthAndSouthOnlyOnTheWestSideOfThePier()
        {
            using (var link = new MountLink('G'))
            {
                var mount = new LX850();
                double siderealTime = mount.SiderealTime;
                // RA = sidereal time - 1 h (mod 24) gives an hour angle of +1 h, for which the
                // test expects pierWest; the second slew, at RA + 1 h, gives -1 h and pierEast.
                mount.SlewToCoordinates((siderealTime + 23) % 24, 60);
                Assert.Equal(PierSide.pierWest, mount.SideOfPier);
                mount.PulseGuide(GuideDirections.guideNorth, 100);
                mount.SlewToCoordinates((siderealTime + 1) % 24, 60);
                Assert.Equal(PierSide.pierEast, mount.SideOfPier);
                mount.PulseGuide(GuideDirections.guideNorth, 100);
                // The first pulse was sent as south and then undone by the slew back to Dec 60;
                // the second adds 15 × 100 / 1000 = 1.5 arc seconds, which reads back to the
                // second as 2.
                Assert.Equal(60 + 2.0 / 3600, mount.Declination, 1e-6);
                string[] guides = link.Commands.Split('\n').Where(line => line.StartsWith(":Mg")).ToArray();
                // The north pulse went out as south on the west side and unchanged on the east.
                Assert.Equal(new[] { ":Mgs0100", ":Mgn0100" }, guides);
            }
        }

        [Fact]
        public void NegativeDurationsAndPulsesWithoutAConnectionAreRefused()
        {
            using (new MountLink())
            {
                var mount = new LX200GPS();
                // A negative duration is refused while connected; once disconnected, even a valid
                // pulse is refused.
                Assert.Throws<InvalidValueException>(() => mount.PulseGuide(GuideDirections.guideNorth, -1));
                SerialComm.connect(false);
                Assert.Throws<NotConnectedException>(() => mount.PulseGuide(GuideDirections.guideNorth, 100));
            }
        }

        [Fact]
        public void CatalogLookupGivesTheObjectsRightAscension()
        {
            using (new MountLink())
            {
                Assert.Equal("00:42:44", new MeadeTelescope().Test("M", "31"));
            }
        }

        [Fact]
        public void UnknownCatalogIsNotValid()
        {
            using (new MountLink())
            {
                // A catalog letter other than M gives this text rather than an exception.
                Assert.Equal("Catalog not valid", new MeadeTelescope().Test("X", "31"));
            }
        }
    }
}
