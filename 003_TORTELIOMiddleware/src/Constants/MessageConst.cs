/*
 * Groups message names as string constants in nested static classes, and each value spells the
 * group name, a dot and then the member name, so Device.Club is "Device.Club". Because they are
 * const, the values are copied into calling code at compile time, so an edit reaches other
 * assemblies only after those are rebuilt.
 */
namespace TORTELIO.Middleware.Constants;

public static class MessageConst
{
    /// <summary>
    /// Application and Connection both declare Close, and only the group prefix tells the two
    /// strings apart, so a reference must name the nested class.
    /// </summary>
    public static class Application
    {
        public const string Close = "Application.Close";
        public const string Version = "Application.Version";
        public const string Shutdown = "Application.Shutdown";
    }

    public static class Common
    {
        public const string Error = "Common.Error";
        public const string Message = "Common.Message";
        public const string Trajectory = "Common.Trajectory";
    }

    public static class Connection
    {
        public const string Open = "Connection.Open";
        public const string Close = "Connection.Close";
        public const string Ping = "Connection.Ping";
        public const string Pong = "Connection.Pong";
    }

    /// <summary>
    /// Each Device value is distinct and carries the "Device." prefix, so an exact string
    /// comparison tells any two entries apart, both within this group and across groups.
    /// </summary>
    public static class Device
    {
        public const string Connect = "Device.Connect";
        public const string Disconnect = "Device.Disconnect";
        public const string Collection = "Device.Collection";
        public const string Assert = "Device.Assert";
        public const string PuttDownSwing = "Device.PuttDownSwing";
        public const string PuttBall = "Device.PuttBall";
        public const string PuttBallLaunch = "Device.PuttBallLaunch";
        public const string Club = "Device.Club";
        public const string Spin = "Device.Spin";
        public const string BallLaunch = "Device.BallLaunch";
        public const string Info = "Device.Info";
        public const string Status = "Device.Status";
        public const string Altimeter = "Device.Altimeter";
        public const string Time = "Device.Time";
        public const string HitZone = "Device.HitZone";
        public const string LatestShot = "Device.LatestShot";
        public const string PuttingMode = "Device.PuttingMode";
        public const string SleepMode = "Device.SleepMode";
        public const string TrackMode = "Device.TrackMode";
        public const string SubscriptionInfo = "Device.SubscriptionInfo";
        public const string Version = "Device.Version";
    }

}
