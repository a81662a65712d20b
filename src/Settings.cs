/*
 * An internal class with only an empty parameterless constructor and no state.
 */
using System.Windows.Forms;


namespace ASCOM.UniversalMeade
{
    internal class Settings
    {
        public Settings()
        {
        }
    }
}
