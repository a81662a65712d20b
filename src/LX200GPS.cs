/*
 * Gives the Autostar II telescope driver the name LX200GPS, with no other changes.
 */
namespace ASCOM.UniversalMeade
{
    public class LX200GPS : MeadeAutostarIITelescope
    {
        public LX200GPS() : base()
        {
            this.driverName("LX200GPS");
        }
    }
}
