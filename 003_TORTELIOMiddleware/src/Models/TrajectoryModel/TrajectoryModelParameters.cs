namespace TORTELIO.Middleware.Models.TrajectoryModel;

/// <summary>
/// Each field is passed to ShotSimTORTELIO as a separate argument, in the same order as the fields are
/// declared here.
/// </summary>
public class TrajectoryModelParameters
{
    // Launching data
    public double Speed { get; set; }
    public double PitchRate { get; set; }
    public double Elevation { get; set; }
    public double Azimuth { get; set; }
    public double YawRate { get; set; }
    public double RollRate { get; set; }

    // Environmetal data
    public double Temperature { get; set; }
    public double Pressure { get; set; }
    public double RelativeHumidity { get; set; }
    public double Altitude { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
