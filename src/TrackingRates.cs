/*
 * Lists the drive rates a telescope supports as a one-based indexed collection holding a single
 * entry, which also acts as its own enumerator. GetEnumerator returns the instance itself, and
 * MoveNext and Current walk the array through the pos field.
 */
namespace ASCOM.UniversalMeade
{
    using ASCOM;
    using ASCOM.DeviceInterface;
    using ASCOM.Utilities;
    using System;
    using System.Collections;
    using System.IO.Ports;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [ClassInterface(ClassInterfaceType.None), Guid("2e8a8f47-66b1-4e63-8667-df228a3bb96d"), ComVisible(true)]
    public class TrackingRates : ASCOM.DeviceInterface.ITrackingRates, IEnumerable, IEnumerator
    {
        private readonly ASCOM.DeviceInterface.DriveRates[] trackingRates;
        /// <summary>
        /// Each instance is its own enumerator, so calling GetEnumerator restarts an enumeration of
        /// the same instance in progress.
        /// </summary>
        private int pos = -1;

        internal TrackingRates()
        {
            // One entry holding the enum's default, zero, value, since the array is never filled.
            this.trackingRates = new ASCOM.DeviceInterface.DriveRates[1];
        }

        public int Count
        {
            get
            {
                return this.trackingRates.Length;
            }
        }

        public IEnumerator GetEnumerator()
        {
            pos = -1;

            return this;
        }

        public void Dispose()
        {
        }

        public ASCOM.DeviceInterface.DriveRates this[int index]
        {
            get
            {
                // One-based: index 1 returns the only element; 0 or 2 throws.
                return this.trackingRates[index - 1];
            }
        }

        public object Current
        {
            get
            {
                // Throws before the first MoveNext and once MoveNext has passed the end.
                if (pos < 0 || pos >= this.trackingRates.Length)
                {
                    throw new System.InvalidOperationException();
                }

                return this.trackingRates[pos];
            }
        }

        public bool MoveNext()
        {
            // With one entry, the first call moves to 0 and returns true; the second moves to 1
            // and returns false.
            ++pos;

            if (pos >= this.trackingRates.Length)
            {
                return false;
            }

            return true;
        }

        public void Reset()
        {
            pos = -1;
        }
    }
}
