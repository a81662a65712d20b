// Stands in for the ASCOM Platform's device interface types: the enums and rate collections the driver uses.
namespace ASCOM.DeviceInterface
{
    using System.Collections;

    public enum TelescopeAxes
    {
        axisPrimary,
        axisSecondary,
        axisTertiary
    }

    /// <summary>
    /// driveSidereal must stay the default value, 0: TrackingRates fills a new array with it.
    /// </summary>
    public enum DriveRates
    {
        driveSidereal = 0
    }

    public enum AlignmentModes
    {
        algAltAz,
        algPolar,
        algGermanPolar
    }

    public enum PierSide
    {
        pierUnknown = -1,
        pierEast = 0,
        pierWest = 1
    }

    public enum GuideDirections
    {
        guideNorth,
        guideSouth,
        guideEast,
        guideWest
    }

    public enum EquatorialCoordinateType
    {
        equLocalTopocentric
    }

    public interface IRate
    {
    }

    public interface IAxisRates
    {
        int Count { get; }

        IRate this[int index] { get; }

        IEnumerator GetEnumerator();

        void Dispose();
    }

    public interface ITrackingRates
    {
        int Count { get; }

        DriveRates this[int index] { get; }

        IEnumerator GetEnumerator();

        void Dispose();
    }
}
