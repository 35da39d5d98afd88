/*
 * Holds a shot's summary as 37 doubles, the same count as the fields of Struct0_T and with mostly
 * the same names. Several names are spelled differently there, such as peaky for PeakHeight and
 * grndid for GroundId, and the order differs too, so values can't be copied between the two by
 * position.
 */
namespace TORTELIO.Middleware.Models.TrajectoryModel;

public class TrajectoryShotMetrics
{
    public double Speed { get; set; }
    public double Angle { get; set; }
    public double Spin { get; set; }
    public double Total { get; set; }
    public double Carry { get; set; }
    public double PeakHeight { get; set; }
    public double CarryAngle { get; set; }
    public double DevCarry { get; set; }
    public double DevTotal { get; set; }
    public double ICarryOut { get; set; }
    public double ITotalOut { get; set; }
    /// <summary>
    /// ShotId comes after ITotalOut here, while shotid is the first field of Struct0_T; it is a
    /// double in both.
    /// </summary>
    public double ShotId { get; set; }
    public double SpeedCarry { get; set; }
    public double SpinCarry { get; set; }
    public double TimeCarry { get; set; }
    public double Bounces { get; set; }
    public double FirstBounce { get; set; }
    public double TotalBounce { get; set; }
    public double SpeedRoll { get; set; }
    public double SpinRoll { get; set; }
    public double NoSlipRoll { get; set; }
    public double Slip { get; set; }
    public double TotalRoll { get; set; }
    public double PeakX { get; set; }
    public double PeakAngle { get; set; }
    public double NPeakAngle { get; set; }
    public double TotalBNR { get; set; }
    public double Window85Height { get; set; }
    public double Window85LR { get; set; }
    public double Window85Target { get; set; }
    public double Ratio85 { get; set; }
    public double LandAngleZ { get; set; }
    public double LandAngleX { get; set; }
    public double AeroId { get; set; }
    public double GroundId { get; set; }
    public double IX { get; set; }
    public double TotalUSGA { get; set; }
}
