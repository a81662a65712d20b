/*
 * Gives the Autostar II telescope driver the name LX600, with no other changes.
 */
namespace ASCOM.UniversalMeade
{
    public class LX600 : MeadeAutostarIITelescope
    {
        public LX600() : base()
        {
            this.driverName("LX600");
        }
    }
}
