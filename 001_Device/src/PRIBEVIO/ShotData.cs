namespace PRIBEVIO
{
    /// <summary>
    /// Launch conditions of a ball, as the ball launch and last shot messages carry them.
    /// RifleAxisDeg is not on the wire; the flight module sets it.
    /// </summary>
    public class BallLaunch
    {
        public uint TimeSinceContact_ms { get; set; }
        public uint ShotNumber { get; set; }
        /// <summary>
        /// Speeds are in miles per hour: 100 mph is about 44.7 m/s.
        /// </summary>
        public float BallSpeedMPH { get; set; }
        public float LaunchAngleDeg { get; set; }
        public float AzimuthDeg { get; set; }
        /// <summary>
        /// Spin is in revolutions per minute: 3000 rpm is 50 revolutions per second.
        /// </summary>
        public float BackSpinRPM { get; set; }
        public float SideSpinRPM { get; set; }
        public uint LaunchFlags { get; set; }
        /// <summary>
        /// Start positions are in millimetres, so 1 m is 1000.
        /// </summary>
        public float WorldStartXmm { get; set; }
        public float WorldStartYmm { get; set; }
        public float WorldStartZmm { get; set; }
        public float RifleAxisDeg { get; set; }
    }

    /// <summary>
    /// Measured spin of a shot, sent after the ball launch.
    /// </summary>
    public class SpinData
    {
        public uint TimeSinceContact_ms { get; set; }
        public uint ShotNumber { get; set; }
        public float BackSpinRPM { get; set; }
        public float SideSpinRPM { get; set; }
    }

    /// <summary>
    /// Club values use the same unit suffixes as the ball classes: mph, degrees and millimetres.
    /// </summary>
    public class ClubData
    {
        public uint TimeSinceContactMS { get; set; }
        public uint ShotNumber { get; set; }
        public float ClubSpeedMPH { get; set; }
        public float ClubSpeedAtImpactMPH { get; set; }
        public float VerticalPathDeg { get; set; }
        public float HorizontalPathDeg { get; set; }
        public float FaceAngleDeg { get; set; }
        public float LieDeg { get; set; }
        public float LoftDeg { get; set; }
        public float HorizontalImpact_mm { get; set; }
        public float VerticalImpact_mm { get; set; }
        public float FAxisDeg { get; set; }
        public float EffectiveLoftDeg { get; set; }
        /// <summary>
        /// The closing rate is in degrees per second.
        /// </summary>
        public float ClosingRateDegSec { get; set; }
    }

    public class PuttBallLaunch
    {
        public uint TimeSinceContact_ms { get; set; }
        public uint ShotNumber { get; set; }
        public float BallSpeedMPH { get; set; }
        public float LaunchAngleDeg { get; set; }
        public float AzimuthDeg { get; set; }
        public float WorldStartXmm { get; set; }
        public float WorldStartYmm { get; set; }
        public float WorldStartZmm { get; set; }
    }

    public class PuttBallData
    {
        public uint TimeSinceContact_ms { get; set; }
        public uint ShotNumber { get; set; }
        public float BallSpeedMPH { get; set; }
        public float LaunchAngleDeg { get; set; }
        public float LaunchSpinTotalRPM { get; set; }
        public float LaunchSpinAxisDeg { get; set; }
        /// <summary>
        /// Distances are in millimetres: a 3 m putt is 3000.
        /// </summary>
        public float CarryDistance_mm { get; set; }
        public float IdealBallSpinRPM { get; set; }
        public float SkidDistance_mm { get; set; }
        public float FullRollSpinRPM { get; set; }
        public float TotalEstimatedDistance_mm { get; set; }
        public float AzimuthDeflectionDeg { get; set; }
        public float DecelerationAfterRoll_mpss { get; set; }
        public float StimpFt { get; set; }
        public float TimeToFullRollSec { get; set; }
    }

    public class PuttDownSwingData
    {
        /// <summary>
        /// The algorithm the device used; the message carries it as one byte.
        /// </summary>
        public enum AlgorithmType : byte
        {
        }

        /// <summary>
        /// This property is spelled TimeSinceContactMS, unlike TimeSinceContact_ms in the ball
        /// classes. Anything keyed on property names sees two different names.
        /// </summary>
        public uint TimeSinceContactMS { get; set; }
        public uint ShotNumber { get; set; }
        public float ClubSpeedMPH { get; set; }
        public float VerticalPathDeg { get; set; }
        public float HorizontalPathDeg { get; set; }
        public float FaceAngleDeg { get; set; }
        public float LieDeg { get; set; }
        public float LoftDeg { get; set; }
        public float HorizontalImpact_mm { get; set; }
        public float VerticalImpact_mm { get; set; }
        public float ClosingRateDegSec { get; set; }
        /// <summary>
        /// Any byte value casts into this enum and keeps its value, named or not.
        /// </summary>
        public AlgorithmType Algorithm { get; set; }
    }
}
