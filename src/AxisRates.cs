/*
 * Reports the rates at which each telescope axis can be moved, as a one-based, enumerable
 * collection; for all three named axes the list is empty, so Count is zero and enumeration yields
 * nothing.
 */
namespace ASCOM.UniversalMeade
{
    using ASCOM;
    using ASCOM.DeviceInterface;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    [Guid("341811b6-42f9-45e8-970e-59d641b42043"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class AxisRates : ASCOM.DeviceInterface.IAxisRates, IEnumerable
    {
        private readonly Rate[] rates;
        private ASCOM.DeviceInterface.TelescopeAxes axis;

        /// <summary>
        /// Each of the three named axes gets a fresh empty array; any other value of axis leaves
        /// rates null.
        /// </summary>
        internal AxisRates(ASCOM.DeviceInterface.TelescopeAxes axis)
        {
            this.axis = axis;
            switch (axis)
            {
                case ASCOM.DeviceInterface.TelescopeAxes.axisPrimary:
                    this.rates = new Rate[0];
                    return;
                case ASCOM.DeviceInterface.TelescopeAxes.axisSecondary:
                    this.rates = new Rate[0];
                    return;
                case ASCOM.DeviceInterface.TelescopeAxes.axisTertiary:
                    this.rates = new Rate[0];
                    return;
            }
        }

        public int Count
        {
            get
            {
                return this.rates.Length;
            }
        }

        public void Dispose()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return rates.GetEnumerator();
        }

        public IRate this[int index]
        {
            get
            {
                // Indices are one-based, so index 1 reads element 0; with the empty arrays every
                // index is out of range.
                return this.rates[index - 1];
            }
        }
    }
}
