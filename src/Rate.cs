namespace ASCOM.UniversalMeade
{
    using ASCOM.DeviceInterface;

    /// <summary>
    /// One axis rate, as AxisRates hands it out. No axis offers any, so it holds nothing.
    /// </summary>
    public class Rate : IRate
    {
    }
}
