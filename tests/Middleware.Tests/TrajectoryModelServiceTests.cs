using System.Linq;
using TORTELIO.Middleware;
using TORTELIO.Middleware.Models.TrajectoryModel;
using Xunit;

namespace Middleware.Tests;

// Common.Trajectory: TrajectoryModelService.Run through the native stand-in (stubs/ShotSimTORTELIO).
public class TrajectoryModelServiceTests
{
    /// <summary>
    /// Only the speed varies, so each test depends on speed alone.
    /// </summary>
    private static TrajectoryModelParameters Launch(double speed) => new TrajectoryModelParameters
    {
        Speed = speed, PitchRate = 2500, Elevation = 11, Azimuth = 0, YawRate = 0, RollRate = 0,
        Temperature = 75, Pressure = 30, RelativeHumidity = 50, Altitude = 0, Latitude = 33, Longitude = 117
    };

    [Fact]
    public void Run_ReturnsWholeTrajectoryAndMetricsThatAgree()
    {
        var result = TrajectoryModelService.Run(Launch(150));
        var points = result.Points;
        var m = result.trajectoryShotMetrics;

        Assert.True(points.Length > 100);
        // The path starts at the origin at time 0, and time and X strictly increase from point to
        // point.
        Assert.Equal(new[] { 0.0, 0.0, 0.0, 0.0 }, new[] { points[0].Time, points[0].X, points[0].Y, points[0].Z });
        Assert.All(points.Zip(points.Skip(1)), p => Assert.True(p.Second.Time > p.First.Time && p.Second.X > p.First.X));
        var peak = points.OrderByDescending(p => p.Y).First();
        // The peak must be an interior point above 10, not either end.
        Assert.True(peak.Y > 10 && peak != points[0] && peak != points[^1]);
        // The last point is on the ground to 9 decimal places.
        Assert.Equal(0, points[^1].Y, 9);

        Assert.Equal(150, m.Speed);
        Assert.Equal(11, m.Angle);
        // TotalDistance is the last point's X exactly. The metrics must agree with the points to 9
        // places.
        Assert.Equal(points[^1].X, result.TotalDistance);
        Assert.Equal(result.TotalDistance, m.Carry, 9);
        Assert.Equal(points[^1].Time, m.TimeCarry, 9);
        Assert.Equal(peak.Y, m.PeakHeight, 9);
        Assert.Equal(peak.X, m.PeakX, 9);
        // ICarryOut equals the number of points returned.
        Assert.Equal(points.Length, m.ICarryOut);
        // The ball lands steeper than its 11° launch and slower than its 150 launch speed.
        Assert.True(m.CarryAngle > 11 && m.SpeedCarry < 150);
    }

    [Fact]
    public void Run_WithNoTrajectoryFromTheLibrary_ReturnsNoPoints()
    {
        // A launch with no speed gives an empty table: Run answers without points, which the
        // behaviour reports to the client as a failed Common.Trajectory.
        Assert.Null(TrajectoryModelService.Run(Launch(0)).Points);
    }
}
