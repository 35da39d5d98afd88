namespace PRIBEVIO
{
    /// <summary>
    /// Ball data measured at the screen, turned into a BallLaunch by FlightEquation.
    /// </summary>
    public class ImpactData
    {
        public double TimeFromContactToScreenMs { get; set; }
        public int ShotID { get; set; }
        public double SpeedMetersPerSecondAtScreen { get; set; }
        public double ElevationDegreesAtScreen { get; set; }
        public double AzimuthDegreesAtScreen { get; set; }
        public double BackSpinRpm { get; set; }
        public double SideSpinRpm { get; set; }
        public double RifleAxisDeg { get; set; }
    }
}
