/*
 * Checks model facts that need little or no mount: each model class's name, sync flags that match
 * a sync method that refuses, and the tracking-rate collection. Only the name test opens a
 * MountLink; the others build MeadeTelescope with no connection. The rate test walks the
 * collection as a plain IEnumerable and through its indexer, then asks for an enumerator's Current
 * before any move.
 */
namespace MeadeDriver.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ASCOM.DeviceInterface;
    using ASCOM.UniversalMeade;
    using Xunit;

    public class ModelTests
    {
        [Fact]
        public void EachModelGivesItsOwnName()
        {
            using (new MountLink())
            {
                // Each class gives its own name, so a subclass that kept its base's name would
                // fail here.
                Assert.Equal("Generic Meade Telescope", new MeadeTelescope().driverName());
                Assert.Equal("Meade Autostar II Telescope", new MeadeAutostarIITelescope().driverName());
                Assert.Equal("LX200GPS", new LX200GPS().driverName());
                Assert.Equal("LX600", new LX600().driverName());
                Assert.Equal("Meade GEM Telescope", new MeadeGEMTelescope().driverName());
                Assert.Equal("LX850", new LX850().driverName());
            }
        }

        [Fact]
        public void SyncFlagsAgreeWithTheSyncMethods()
        {
            var mount = new MeadeTelescope();
            Assert.False(mount.CanSync);
            Assert.False(mount.CanSyncAltAz);
            // A sync call must be refused as unimplemented, matching the false flags above.
            Assert.Throws<ASCOM.MethodNotImplementedException>(() => mount.SyncToCoordinates(1, 2));
        }

        [Fact]
        public void TrackingRatesHoldSiderealOnceWithAOneBasedIndexer()
        {
            ITrackingRates rates = new MeadeTelescope().TrackingRates;
            var enumerated = new List<object>();
            foreach (object rate in (IEnumerable)rates)
            {
                enumerated.Add(rate);
            }
            Assert.Equal(new object[] { DriveRates.driveSidereal }, enumerated);
            // The indexer counts from 1, so with a single rate only index 1 is valid and both 0
            // and 2 throw.
            Assert.Equal(DriveRates.driveSidereal, rates[1]);
            Assert.Throws<IndexOutOfRangeException>(() => rates[0]);
            Assert.Throws<IndexOutOfRangeException>(() => rates[2]);
            IEnumerator enumerator = rates.GetEnumerator();
            // This is System.InvalidOperationException, since ASCOM's class of that name is not
            // imported here; reading Current before MoveNext must throw it.
            Assert.Throws<InvalidOperationException>(() => enumerator.Current);
        }
    }
}
