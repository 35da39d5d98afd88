using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIBEVIO;
using Xunit;
using Path = PRIBEVIO.FlightEquation.PathType;

// FlightEquation.deviceReady is one flag shared by every instance, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIBEVIO.Tests
{
    public class FlightEquationTests
    {
        static BallLaunch Drive(float azimuth = 0f, float backSpin = 2700f) =>
            new BallLaunch { ShotNumber = 1, BallSpeedMPH = 150f, LaunchAngleDeg = 12f, AzimuthDeg = azimuth, BackSpinRPM = backSpin };

        // The licence stand-in refuses module 1, so each test below it sets the module's own flag.
        static FlightEquation Ready(BallType type = BallType.ConsumerGradeGolfball)
        {
            FlightEquation.deviceReady = true;
            return new FlightEquation { BallType = type };
        }

        static BallPosition Landing(BallPosition[] path) => path.First(p => p.Time_seconds > 0.1 && p.Y_meters < 0);

        static double Speed(BallPosition p) => Math.Sqrt(p.Vx_mps * p.Vx_mps + p.Vy_mps * p.Vy_mps + p.Vz_mps * p.Vz_mps);

        [Fact]
        public void LicenceRefusesTheModuleAndTheJobsWaitForIt()
        {
            FlightEquation.deviceReady = false;
            Exception own = Assert.Throws<Exception>(() => FlightEquationAPI.Initialize("too short"));
            Exception refused = Assert.ThrowsAny<Exception>(() => FlightEquationAPI.Initialize("0123456789ABCDEF"));
            Assert.NotEqual(own.Message, refused.Message);
            Assert.False(FlightEquation.deviceReady);
            Assert.Throws<Exception>(() => new FlightEquation());

            FlightEquation fe = Ready();
            Assert.Throws<Exception>(() => fe.SetSpin(null));
            Assert.Contains("failed to be created", Assert.Throws<Exception>(() => fe.SetSpin(new SpinData { BackSpinRPM = 3000f })).Message);
        }

        [Fact]
        public void SynchronousFlightFromLaunchAndFromImpact()
        {
            FlightEquation fe = Ready();
            BallPosition[] path = fe.GetTrajectorySynchronous(Drive(5f));
            BallPosition land = Landing(path), peak = fe.GetPeakPosition();
            double carry = fe.GetCarry();
            Assert.InRange(carry, 200.0, 260.0);
            Assert.Equal(Math.Tan(5.0 * Math.PI / 180.0), land.X_meters / land.Z_meters, 2);
            Assert.InRange(peak.Z_meters, 1.0, land.Z_meters);
            Assert.Equal(path.Max(p => p.Y_meters), peak.Y_meters);

            var segments = fe.GetSegments(0.0, 1.0, 0.1);
            Assert.Equal(10, segments.Count);
            Assert.Equal(0.9, segments[9].Time_seconds, 3);
            Assert.Equal(fe.GetPositionAtTime(0.9).Z_meters, segments[9].Z_meters, 6);

            // The same drive measured at the screen in m/s, turned the other way.
            BallPosition[] mirrored = fe.GetTrajectorySynchronous(new ImpactData { ShotID = 2, SpeedMetersPerSecondAtScreen = 150.0 * 0.44704, ElevationDegreesAtScreen = 12.0, AzimuthDegreesAtScreen = -5.0, BackSpinRpm = 2700.0 });
            Assert.InRange(fe.GetCarry(), carry - 0.5, carry + 0.5);
            Assert.Equal(-land.X_meters, Landing(mirrored).X_meters, 0);
        }

        [Fact]
        public void AsynchronousFlightThenMeasuredSpin()
        {
            FlightEquation fe = Ready();
            var done = new BlockingCollection<bool>();
            fe.FlightComplete += (s, e) => done.Add(e.HasSpin);
            Assert.Empty(fe.GetAllPositions());

            fe.GetTrajectoryAsynchronous(Drive(0f, 1500f));
            Assert.True(done.TryTake(out bool hasSpin, 10000));
            Assert.False(hasSpin);
            BallPosition[] spinLess = fe.GetAllPositions();
            Assert.NotEmpty(spinLess);
            Assert.Empty(fe.GetAllPositions(Path.WithSpin));

            fe.SetSpin(new SpinData { ShotNumber = 1, BackSpinRPM = 4000f });
            Assert.True(done.TryTake(out hasSpin, 10000));
            Assert.True(hasSpin);
            BallPosition[] withSpin = fe.GetAllPositions(Path.WithSpin);
            Assert.True(withSpin.Max(p => p.Y_meters) > spinLess.Max(p => p.Y_meters) + 5.0);
            Assert.Equal(withSpin.Max(p => p.Y_meters), fe.GetPeakPosition().Y_meters);

            BallPosition a = fe.GetPositionAtTime(1.5), b = fe.GetPositionAtTime(1.5, Path.WithSpin);
            Assert.Equal(1.5, a.Time_seconds, 3);
            Assert.InRange(fe.GetPositionAtTime(1.5, Path.Blended).Y_meters, Math.Min(a.Y_meters, b.Y_meters), Math.Max(a.Y_meters, b.Y_meters));
            // Once the blend has run its 2.5 s, the blended path is the spin path.
            Assert.Equal(fe.GetPositionAtTime(5.0, Path.WithSpin).Y_meters, fe.GetPositionAtTime(5.0, Path.Blended).Y_meters, 1);
        }

        [Fact]
        public void EnvironmentAndTuningChangeTheFlight()
        {
            FlightEquation fe = Ready();
            fe.GetTrajectorySynchronous(Drive());
            double calm = fe.GetCarry();
            fe.SetEnvironment(10.0, 0.0);
            fe.GetTrajectorySynchronous(Drive());
            Assert.True(fe.GetCarry() < calm - 10.0);
            // Water vapour is lighter than dry air, so humid air carries the ball further.
            fe.SetEnvironment(humidityPCNT: 0.0);
            fe.GetTrajectorySynchronous(Drive());
            double dry = fe.GetCarry();
            fe.SetEnvironment(humidityPCNT: 100.0);
            fe.GetTrajectorySynchronous(Drive());
            Assert.True(fe.GetCarry() > dry);

            fe.SetEnvironment();
            // The consumer ball's own numbers, handed in in the tuning call's order, fly the same ball.
            fe.SetTuningParameters(0.042672, 0.04592619, 0.49071, 0.1208, 0.03225, 2.5, 0.1134, 0.92, 1.02, 0.073029, 0.6312, 0.3963, 20.0);
            fe.GetTrajectorySynchronous(Drive());
            Assert.Equal(calm, fe.GetCarry(), 6);
            fe.SetTuningParameters(0.042672, 0.04592619, 0.49071, 0.1208, 0.03225, 2.5, 0.1134, 0.92, 2.04, 0.073029, 0.6312, 0.3963, 20.0);
            fe.GetTrajectorySynchronous(Drive());
            Assert.True(fe.GetCarry() < calm - 10.0);
        }

        [Fact]
        public void EachBallTypeFliesThroughItsOwnSolver()
        {
            var kick = new BallLaunch { BallSpeedMPH = 60f, LaunchAngleDeg = 25f, BackSpinRPM = 300f };
            foreach (BallType type in Enum.GetValues<BallType>())
            {
                FlightEquation fe = Ready(type);
                // TrajectorySimulator (range ball) stops at 2000 samples; WindSpinModel records all it is asked for.
                Assert.Equal(type == BallType.RangeShortFlightGolfball ? 2000 : 2500, fe.GetTrajectorySynchronous(kick, 2500, -1E+06).Length);
                Assert.InRange(fe.GetCarry(), 40.0, 70.0);
            }
            // Side spin turns the spin axis (a rotation matrix in WindSpinModel); both solvers curve the ball the same way.
            foreach (BallType type in new[] { BallType.ConsumerGradeGolfball, BallType.RangeShortFlightGolfball })
                Assert.InRange(Landing(Ready(type).GetTrajectorySynchronous(new BallLaunch { BallSpeedMPH = 150f, LaunchAngleDeg = 12f, BackSpinRPM = 2700f, SideSpinRPM = 800f })).X_meters, 10.0, 40.0);
            // Sidespin alone tilts the axis upright and curves the ball, rather than pressing it down like topspin.
            Assert.InRange(Landing(Ready().GetTrajectorySynchronous(new BallLaunch { BallSpeedMPH = 150f, LaunchAngleDeg = 12f, SideSpinRPM = 800f })).X_meters, 10.0, 40.0);
        }

        [Fact]
        public void TrajectoryCsvHasALinePerSampleAndAWindowsFileName()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fe-csv-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar, old = DeviceAPI.ConfigFileFolder;
            Directory.CreateDirectory(folder);
            // Both are set from the log settings file, whose element names are hidden strings.
            PropertyInfo csv = typeof(DeviceAPI).GetProperty(nameof(DeviceAPI.g_LogFETrajectoryCSV)), where = typeof(DeviceAPI).GetProperty(nameof(DeviceAPI.ConfigFileFolder));
            try
            {
                where.SetValue(null, folder);
                csv.SetValue(null, true);
                BallPosition[] path = Ready().GetTrajectorySynchronous(Drive());
                string file = Assert.Single(Directory.GetFiles(folder, "Trajectory_*.csv"));
                Assert.DoesNotContain(':', System.IO.Path.GetFileName(file));
                Assert.Equal(path.Length + 1, File.ReadAllLines(file).Length);
            }
            finally
            {
                csv.SetValue(null, false);
                where.SetValue(null, old);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RollAfterLandingFollowsOnFromTheFlight()
        {
            // Nothing runs the range ball's roll yet (its Simulate flies without it), so the samples are set up as Simulate
            // sets them up and RunFlight is called with the roll on.
            BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
            var sim = new BallModels.TrajectorySimulator(new FlightEnvironment(0.0, 0.0, 80.0, 14.696, 70.0), BallModels.BallParameters.ForBallType(BallType.RangeShortFlightGolfball));
            typeof(BallModels.TrajectorySolver).GetField("SampleCount", own).SetValue(sim, 2000);
            typeof(BallModels.TrajectorySolver).GetField("Samples", own).SetValue(sim, Enumerable.Range(0, 2000).Select(i => new BallPosition()).ToArray());
            object[] args = { 0.0, 0.0, 0.0, 150.0, 12.0, 0.0, 2700.0, 0.0, true, 0.0, 0.0 };
            typeof(BallModels.TrajectorySimulator).GetMethod("RunFlight", own).Invoke(sim, args);
            BallPosition[] path = sim.GetSamples();

            // The flight samples stay in front, and every sample is a number, in time order.
            Assert.Equal(0.0, path[0].Time_seconds);
            Assert.Equal(path.OrderBy(p => p.Time_seconds), path);
            Assert.DoesNotContain(path, p => double.IsNaN(p.Z_meters + p.Vz_mps + p.Vx_mps));
            // After the first sample below ground comes the ground contact, and the roll goes on from it in metres.
            int below = Array.IndexOf(path, Landing(path));
            BallPosition contact = path[below + 1], roll = path[below + 2];
            Assert.Equal(0.0, contact.Y_meters, 3);
            Assert.InRange(roll.Z_meters - contact.Z_meters, 0.0, 0.5);
            // Rolling contact keeps at most 5/7 of the landing speed.
            Assert.InRange(Speed(roll) / Speed(contact), 0.4, 5.0 / 7.0);
            // The total is the downrange distance where the roll ends.
            Assert.Equal(path[^1].Z_meters, (double)args[10], 6);
            Assert.True((double)args[10] > (double)args[9]);
        }

        [Fact]
        public void VectorsAreUnequalToNullAndOtherTypes()
        {
            Assert.True(new Vector2(1, 2).Equals(new Vector2(1, 2)));
            Assert.False(new Vector2(1, 2).Equals(null));
            Assert.False(new Vector2(1, 2).Equals("(1, 2)"));
            Assert.False(new BallModels.Vector4(1, 2, 3).Equals(null));
        }
    }
}
