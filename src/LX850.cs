namespace ASCOM.UniversalMeade
{
    // Important: There are some design issues with the Autostar II meade mounts.
    // 1) The Azimuth turns the wrong direction on non-goto mounts in alt az.
    //    Actually I am not sure about: so Meade does not recommend using ALT AZ on such a mount.
    // 3) For all Autostar II mounts, when you use pulse guide calls it takes 1 second
    //    for the scope to respond (therefore it is recommended that the calibration software 
    //    pulseguides for no less than 3 seconds).  Also once calibrated, the lowest you may set guide out duration to guarantee 
    //    operation is 5 seconds.
    public class LX850 : MeadeGEMTelescope
    {
        /// <summary>
        /// Inherits the pier-side handling and the swapped guide directions from the GEM class;
        /// only the driver name differs.
        /// </summary>
        public LX850() : base()
        {
            this.driverName("LX850");
        }
    }
}
