/*
 * Turns launch or impact measurements into ball trajectories and answers position, peak and carry
 * queries about them. A static flag set by InitializeDevice gates the constructor and most public
 * calls through RequireReady. GetTrajectoryAsynchronous stores the launch and limits, builds
 * _ballFlightMechanicsSpinLess on the caller's thread and simulates it on a worker thread. SetSpin
 * later builds _ballFlightMechanicsWithSpin from new spin rates plus the stored launch, and
 * simulates that on another worker. Both workers raise FlightComplete, and GetPositionAtTime can
 * blend the two paths. Environment and ball parameters are read only when a solver is created, so
 * changes apply to later solvers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using BallModels;
using Text.Strings;
using Logging = PRIBEVIO.DeviceAPI;

namespace PRIBEVIO
{
    public class FlightEquation
    {
        internal static string LogTag = "FlightEquation.";

        /// <summary>
        /// Static, so one successful InitializeDevice enables every FlightEquation instance.
        /// </summary>
        internal static bool deviceReady = false;

        public event EventHandler<FlightCompleteArgs> FlightComplete;

        /// <summary>
        /// With no subscribers this only logs a warning. A handler's exception is logged and
        /// rethrown as a new Exception carrying its text. The worker threads call this method, so
        /// handlers run on those threads.
        /// </summary>
        protected virtual void OnFlightComplete(FlightCompleteArgs e)
        {
            if (FlightComplete == null)
            {
                Logging.LogAlways("Warning - No receiver registered for FlightComplete", false, false, false, LogTag);
                return;
            }
            try
            {
                if (Logging.g_LogCallback)
                {
                    Logging.LogAlways("About to InvokeEvent FlightComplete", false, false, false, LogTag);
                }
                FlightComplete.Invoke(this, e);
                if (Logging.g_LogCallback)
                {
                    Logging.LogAlways("Completed InvokeEvent FlightComplete", false, false, false, LogTag);
                }
            }
            catch (Exception exception)
            {
                string text = "FlightComplete Exception: " + exception;
                Logging.LogAlways(text, false, false, false, LogTag);
                throw new Exception(text);
            }
        }

        public enum PathType
        {
            WithoutSpin,
            Blended,
            WithSpin
        }

        internal static void InitializeDevice(string deviceURL, bool force = false)
        {
            // The URL must be exactly 16 characters long; anything else, including null, throws
            // before the device is touched.
            if (deviceURL == null || deviceURL.Length != 16)
            {
                string text = "Must specify the URL for a device when creating a FlightEquation!";
                Logging.LogAlways(text, false, false, false, LogTag);
                throw new Exception(text);
            }
            // An already ready device is left alone unless force is set. With force, the flag is
            // cleared first, so a failed re-initialization leaves the device marked not ready.
            if (deviceReady)
            {
                if (!force)
                {
                    return;
                }
                deviceReady = false;
                Logging.LogAlways("Forcing Device re-initialization....", false, false, false, LogTag);
            }
            if (DeviceAPI.Initialize(deviceURL, 1, false))
            {
                deviceReady = true;
                return;
            }
            string text2 = "Failed to initialize the device to capture shot data...";
            Logging.LogAlways(text2, false, false, false, LogTag);
            throw new Exception(text2);
        }

        /// <summary>
        /// caller defaults to the calling member's name. With throwExceptionOnError false, the
        /// method only logs and returns.
        /// </summary>
        internal static void RequireReady(bool throwExceptionOnError = true, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
        {
            if (!deviceReady)
            {
                string text = caller + ": FlightEquation constructor must be called first to specify a device URL!";
                Logging.LogAlways(text, false, false, false, LogTag);
                if (throwExceptionOnError)
                {
                    throw new Exception(text);
                }
            }
        }

        /// <summary>
        /// Makes the first SetEnvironment call store and log its environment even when it equals
        /// the default below.
        /// </summary>
        private bool _requiresCreateFlightMechanicsInstance = true;

        /// <summary>
        /// Default environment: no wind, 80 °F, 14.696 psi and 70% humidity, in SetEnvironment's
        /// argument order.
        /// </summary>
        private FlightEnvironment _env = new FlightEnvironment(0.0, 0.0, 80.0, 14.696, 70.0);

        private BallParameters _ballParameters = BallParameters.ForBallType(BallType.ConsumerGradeGolfball);

        /// <summary>
        /// Blend length for GetPositionAtTime; SetSpin replaces it.
        /// </summary>
        private double _spinInterpolationDurationMsec = 2500.0;

        /// <summary>
        /// _maxPoints and _minYLow are set only by GetTrajectoryAsynchronous, and SetSpin reuses
        /// them for the second simulation.
        /// </summary>
        private int _maxPoints = 2000;

        /// <summary>
        /// LogFligtData compares heights against this value to mark the KICKOFF row.
        /// </summary>
        private double _minYLow = -1E+09;

        private TrajectorySolver _ballFlightMechanicsWithSpin = null;

        private TrajectorySolver _ballFlightMechanicsSpinLess = null;

        private BallType _ballType;

        private BallLaunch _launch;

        /// <summary>
        /// The timestamp fields hold milliseconds measured from _msTimestampBegin_, which the
        /// asynchronous worker sets. A zero in the two "Calc…" completion fields means that
        /// simulation has not finished.
        /// </summary>
        private double _msTimestampBegin_;

        private double _msTimestampToInit_;

        private double _msTimestampCalcWithSpin_;

        private double _msTimestampCalcWithoutSpin_ = 0.0;

        private double _msTimestampCalcWithSpinDone_;


        public FlightEquation()
        {
            // Throws unless InitializeDevice has succeeded earlier.
            RequireReady(true, Culture.GetString11());
            // The setter reloads ball parameters only when the value differs from the current
            // _ballType.
            BallType = BallType.ConsumerGradeGolfball;
        }

        private BallLaunch CalcBallLaunch(ImpactData ballData)
        {
            BallLaunch ballLaunch = new BallLaunch();
            ballLaunch.TimeSinceContact_ms = (uint)ballData.TimeFromContactToScreenMs;
            ballLaunch.ShotNumber = (uint)ballData.ShotID;
            // Converts m/s to mph; for example, 70 m/s gives about 156.59 mph.
            ballLaunch.BallSpeedMPH = (float)ballData.SpeedMetersPerSecondAtScreen * 2.23694f;
            ballLaunch.LaunchAngleDeg = (float)ballData.ElevationDegreesAtScreen;
            ballLaunch.AzimuthDeg = (float)ballData.AzimuthDegreesAtScreen;
            ballLaunch.BackSpinRPM = (float)ballData.BackSpinRpm;
            ballLaunch.SideSpinRPM = (float)ballData.SideSpinRpm;
            ballLaunch.RifleAxisDeg = (float)ballData.RifleAxisDeg;
            return ballLaunch;
        }

        /// <summary>
        /// Replaces _ballFlightMechanicsSpinLess and simulates on the calling thread. It does not
        /// set _launch, _maxPoints, _minYLow or _msTimestampCalcWithoutSpin_, which SetSpin and
        /// GetAllPositions read.
        /// </summary>
        public BallPosition[] GetTrajectorySynchronous(BallLaunch launch, int maxPoints = 2000, double minY_m = -100.0)
        {
            RequireReady(true, "FlightEquation.GetTrajectorySynchronous");
            if (Logging.g_LogFE)
            {
                Logging.LogAlways($"FlightEquation.GetTrajectorySynchronous(shotNumber {launch.ShotNumber}, maxPoints: {maxPoints}, minY_m: {minY_m}, ballLaunch: {launch}, {_env}, {BallType})", false, false, false, LogTag);
            }
            _ballFlightMechanicsSpinLess = InitBallFlightMechanicsForBall();
            BallPosition[] positionsAtIntervals = _ballFlightMechanicsSpinLess.Simulate(launch, maxPoints, minY_m);
            LogFligtData("FlightEquation.GetTrajectorySynchronous", launch, positionsAtIntervals);
            if (Logging.g_LogFE)
            {
                Logging.LogAlways($"FlightEquation.GetTrajectorySynchronous returning {positionsAtIntervals.Length} positions for shotNumber {launch.ShotNumber}", false, false, false, LogTag);
            }
            return positionsAtIntervals;
        }

        /// <summary>
        /// Does nothing unless trajectory logging or CSV output is enabled. The log text has one
        /// line per row and a blank line before every 20th row. The CSV has one line per row after
        /// its header and carries the environment and launch columns on the first row only.
        /// </summary>
        private void LogFligtData(string title, BallLaunch launch, BallPosition[] positions)
        {
            if (!Logging.g_LogFETrajectory && !Logging.g_LogFETrajectoryCSV)
            {
                return;
            }
            bool apexMarked = false;
            bool floorMarked = false;
            FlightEnvironment env = _env;
            string label = string.Format(Culture.GetString18(), BallType);
            string logText = string.Format("{0}: {1}", title, BallType);
            string csvHeader = "Time (seconds),Pitch (yards),Elevation (yards),Azimuth (yards)," + "Velocity Fwd (meters-per-second),Velocity Vert (meters-per-second),Velocity Side (meters-per-second),Velocity (meters-per-second),Velocity (miles-per-hour)," + "Ball Descent Angle (degrees),Ball Spin (RPM),Wind Speed (mps),Wind Angle (deg),Pressure,Temp,Humidity,ShotNumber,TimeSinceContact (ms),Ball Speed,Launch Angle,Azimuth Angle,Backspin,SideSpin,LaunchFlags,WorldStartX,WorldStartY,WorldStartZ";
            string csv = csvHeader;
            for (int i = 0; i < positions.Length; i++)
            {
                // For row 0, previous is the row itself.
                int previousIndex = Math.Max(i - 1, 0);
                BallPosition previous = positions[previousIndex];
                BallPosition current = positions[i];
                // Components are reordered so that z is the vertical height (Y_meters) and y is
                // the forward Z_meters.
                Vector3d previousPoint = new Vector3d(previous.X_meters, previous.Z_meters, previous.Y_meters);
                Vector3d point = new Vector3d(current.X_meters, current.Z_meters, current.Y_meters);
                Vector3d velocity = new Vector3d(current.Vx_mps, current.Vz_mps, current.Vy_mps);
                double magnitude = velocity.Magnitude;
                double speedMph = magnitude * Convert.MeterPerSecondToMilePerHour;
                // GetDescentAngle returns 0–90°, and the sign is flipped while falling, so rising
                // rows are positive. A velocity below Vector3d.MinMagnitude makes it throw.
                double descentAngle = Vector3d.GetDescentAngle(velocity);
                if (velocity.z < 0.0)
                {
                    descentAngle = 0.0 - descentAngle;
                }
                // The first falling row is labelled as the apex, with its height converted to
                // feet. The first row below _minYLow is labelled KICKOFF with the angle of the
                // last segment. Each label appears on one row only, because the label is reset
                // after each row.
                if (!apexMarked && velocity.z < 0.0)
                {
                    apexMarked = true;
                    label = string.Format(Culture.GetString19(), point.z * TrajectorySolver.MeterToFoot);
                }
                else if (!floorMarked && point.z < _minYLow)
                {
                    floorMarked = true;
                    double descentAngle2 = Vector3d.GetDescentAngle(previousPoint, point);
                    label = $"KICKOFF @ {descentAngle2} degrees";
                }
                if (i % 20 == 0)
                {
                    logText += Environment.NewLine;
                }
                string row = $"{launch.ShotNumber},{i},{current.Time_seconds},{point.x},{point.z},{point.y},{velocity.x},{velocity.z},{velocity.y},{magnitude},{speedMph},{descentAngle},{current.Spin_revminute},{label}";
                string csvRow = row;
                if (i == 0)
                {
                    csvRow += $",{env.WindSpeedMetersPerSec_},{env.WindDirDeg_},{env.AirPressurePsi_},{env.AirTempF_},{env.HumidityPCNT_},{launch.ShotNumber},{launch.TimeSinceContact_ms},{launch.BallSpeedMPH},{launch.LaunchAngleDeg},{launch.AzimuthDeg},{launch.BackSpinRPM},{launch.SideSpinRPM},{launch.LaunchFlags},{launch.WorldStartXmm},{launch.WorldStartYmm},{launch.WorldStartZmm}";
                }
                logText += Environment.NewLine + row;
                csv += Environment.NewLine + csvRow;
                label = "positive";
            }
            // The text log is written whenever either flag is set.
            Logging.LogAlways(logText, false, false, true, LogTag);
            if (Logging.g_LogFETrajectoryCSV)
            {
                // The "s" format has one-second resolution. Two writes within the same second
                // share a file name, and the later write replaces the earlier file because append
                // is false. Its colons become dashes, since Windows file names cannot hold them.
                string stamp = DateTime.Now.ToString("s").Replace(':', '-');
                string csvPath = Path.Combine(Logging.ConfigFileFolder, "Trajectory_" + stamp + ".csv");
                Logging.LogAlways("Writing ball trajectory CSV to " + csvPath, false, false, true, LogTag);
                using (StreamWriter streamWriter = new StreamWriter(csvPath, append: false))
                {
                    streamWriter.WriteLine(csv);
                }
            }
        }

        /// <summary>
        /// Logs the shot ID, then converts the impact data with CalcBallLaunch and runs the
        /// BallLaunch overload on the calling thread.
        /// </summary>
        public BallPosition[] GetTrajectorySynchronous(ImpactData impact, int maxPoints = 2000, double minY_m = -100.0)
        {
            Logging.LogAlways($"FlightEquation.GetTrajectorySynchronous(ImpactData {impact.ShotID})", false, false, false, LogTag);
            return GetTrajectorySynchronous(CalcBallLaunch(impact), maxPoints, minY_m);
        }

        /// <summary>
        /// Stores the launch and limits for SetSpin, then creates the solver before starting the
        /// thread. That way SetSpin and GetPositionAtTime can see it at once, although its samples
        /// are filled only when the worker runs Simulate.
        /// </summary>
        public void GetTrajectoryAsynchronous(BallLaunch launch, int maxPoints = 2000, double minY_m = -100.0)
        {
            RequireReady(true);
            if (Logging.g_LogFE)
            {
                Logging.LogAlways($"FlightEquation.GetTrajectoryAsynchronous(shotNumber {launch.ShotNumber}, maxPoints: {maxPoints}, minY_m: {minY_m}, ballLaunch: {launch}, {_env}, {BallType})", false, false, false, LogTag);
            }
            _maxPoints = maxPoints;
            _minYLow = minY_m;
            _launch = launch;
            // Resetting this makes GetAllPositions(WithoutSpin) return an empty array until the
            // worker finishes.
            _msTimestampCalcWithoutSpin_ = 0.0;
            _ballFlightMechanicsSpinLess = InitBallFlightMechanicsForBall();
            Thread thread = new Thread(Impl) {
                Name = "FlightEquation.Impl"
            };
            thread.Start();
            void Impl() {
                _msTimestampBegin_ = Timestamp();
                // This is the difference of two back-to-back timestamps, so it is close to zero.
                // GetPositionAtTime subtracts it from the spin start time.
                _msTimestampToInit_ = Timestamp() - _msTimestampBegin_;
                BallPosition[] positionsAtIntervals = _ballFlightMechanicsSpinLess.Simulate(launch, maxPoints, minY_m);
                _msTimestampCalcWithoutSpin_ = Timestamp() - _msTimestampBegin_;
                LogFligtData("FlightEquation.ImplAsyncFun", launch, positionsAtIntervals);
                // false marks the result of the first solver; SetSpin's worker passes true.
                OnFlightComplete(new FlightCompleteArgs(false));
            }
        }

        public void GetTrajectoryAsynchronous(ImpactData impact, int maxPoints = 2000, double minY_m = -100.0)
        {
            // Converts the impact data with CalcBallLaunch and starts the worker through the
            // BallLaunch overload.
            GetTrajectoryAsynchronous(CalcBallLaunch(impact), maxPoints, minY_m);
        }

        /// <summary>
        /// Replaces the whole ball parameter set with these values. It affects only solvers created
        /// afterwards, and a later BallType change overwrites it.
        /// </summary>
        public void SetTuningParameters(double diameter_m, double mass_kg, double liftParam1, double liftParam2, double liftParam3, double liftParam4, double liftParam5, double liftParam6, double dragParam1, double dragParam2, double dragParam3, double dragParam4, double spinDamp)
        {
            BallParameters ballParameters = new BallParameters();
            ballParameters.Diameter = diameter_m;
            ballParameters.Mass = mass_kg;
            ballParameters.LiftParameter1 = liftParam1;
            ballParameters.LiftParameter2 = liftParam2;
            ballParameters.LiftParameter3 = liftParam3;
            ballParameters.LiftParameter4 = liftParam4;
            ballParameters.LiftParameter5 = liftParam5;
            ballParameters.LiftParameter6 = liftParam6;
            ballParameters.DragParameter1 = dragParam1;
            ballParameters.DragParameter2 = dragParam2;
            ballParameters.DragParameter3 = dragParam3;
            ballParameters.DragParameter4 = dragParam4;
            ballParameters.SpinDamp = spinDamp;
            _ballParameters = ballParameters;
        }

        public void SetEnvironment(double windSpeedMPS = 0.0, double windDirDeg = 0.0, double temperatureF = 80.0, double pressurePSI = 14.696, double humidityPCNT = 70.0)
        {
            FlightEnvironment env = new FlightEnvironment(windSpeedMPS, windDirDeg, temperatureF, pressurePSI, humidityPCNT);
            SetEnvironment(env);
        }

        public void SetEnvironment(FlightEnvironment env)
        {
            // Any differing field, or the first call, stores env and logs it; equal values just
            // skip the log. The stored environment reaches only solvers created afterwards.
            if (env.WindSpeedMetersPerSec_ != _env.WindSpeedMetersPerSec_ || env.WindDirDeg_ != _env.WindDirDeg_ || env.AirTempF_ != _env.AirTempF_ || env.AirPressurePsi_ != _env.AirPressurePsi_ || env.HumidityPCNT_ != _env.HumidityPCNT_ || _requiresCreateFlightMechanicsInstance)
            {
                _requiresCreateFlightMechanicsInstance = false;
                _env = env;
                if (Logging.g_LogFE)
                {
                    Logging.LogAlways("FlightEquation.SetEnvironment " + _env, false, false, false, LogTag);
                }
            }
        }

        public void SetSpin(SpinData data, double interpolationDurationSec = 2.5)
        {
            RequireReady(true, "FlightEquation.SetSpin");
            if (data == null)
            {
                string text = "ERROR - Attempt to pass null SpinData to FlightEquation.SetSpin";
                Logging.LogAlways(text, false, false, false, LogTag);
                throw new Exception(text);
            }
            // Polls up to 20 times at 10 ms, so about 200 ms, for the first solver. If it is still
            // missing, the method throws.
            for (int i = 1; i <= 20; i++)
            {
                if (_ballFlightMechanicsSpinLess != null)
                {
                    break;
                }
                Logging.LogAlways("Waiting for _ballFlightMechanicsWithSpin to be created on other thread....", false, false, false, LogTag);
                Thread.Sleep(10);
            }
            if (_ballFlightMechanicsSpinLess == null)
            {
                throw new Exception("_ballFlightMechanicsWithSpin failed to be created on other thread!");
            }
            Logging.LogAlways($"FlightEquation.SetSpin {data}", false, false, false, LogTag);
            // The interval is converted from seconds to milliseconds; 2.5 s gives 2500 ms.
            _spinInterpolationDurationMsec = interpolationDurationSec * 1000.0;
            // Spin rates, shot number and contact time come from data. Speed, angles, flags and
            // start position come from the last asynchronous launch. RifleAxisDeg is not copied
            // and stays as new BallLaunch() sets it.
            BallLaunch bl = new BallLaunch();
            bl.TimeSinceContact_ms = data.TimeSinceContact_ms;
            bl.ShotNumber = data.ShotNumber;
            bl.BallSpeedMPH = _launch.BallSpeedMPH;
            bl.LaunchAngleDeg = _launch.LaunchAngleDeg;
            bl.AzimuthDeg = _launch.AzimuthDeg;
            bl.BackSpinRPM = data.BackSpinRPM;
            bl.SideSpinRPM = data.SideSpinRPM;
            bl.LaunchFlags = _launch.LaunchFlags;
            bl.WorldStartXmm = _launch.WorldStartXmm;
            bl.WorldStartYmm = _launch.WorldStartYmm;
            bl.WorldStartZmm = _launch.WorldStartZmm;
            // Resetting this makes GetAllPositions(WithSpin) return an empty array until this
            // worker finishes.
            _msTimestampCalcWithSpinDone_ = 0.0;
            _ballFlightMechanicsWithSpin = InitBallFlightMechanicsForBall();
            Thread thread = new Thread(Impl) {
                Name = "FlightEquation._ImplSpin Thread"
            };
            thread.Start();
            void Impl() {
                // Records when the spin simulation started, relative to the first worker's start;
                // GetPositionAtTime uses it as the blend start.
                _msTimestampCalcWithSpin_ = Timestamp() - _msTimestampBegin_;
                BallPosition[] positionsAtIntervals = _ballFlightMechanicsWithSpin.Simulate(bl, _maxPoints, _minYLow);
                _msTimestampCalcWithSpinDone_ = Timestamp() - _msTimestampBegin_;
                LogFligtData("FlightEquation._ImplSpin", bl, positionsAtIntervals);
                OnFlightComplete(new FlightCompleteArgs(true));
            }
        }

        public List<BallPosition> GetSegments(double startSec, double endSec, double timeStep, PathType type = PathType.WithoutSpin)
        {
            RequireReady(true, "FlightEquation.GetSegments");
            Logging.LogAlways($"FlightEquation.GetSegments_ from {startSec} to {endSec} with step {timeStep}", false, false, false, LogTag);
            List<BallPosition> list = new List<BallPosition>();
            // Rounds the step count to the nearest integer and leaves endSec out. For example, 0
            // to 1 s at 0.1 s gives 10 positions at 0.0 through 0.9 s.
            int count = (int)((endSec - startSec) / timeStep + 0.5);
            for (int i = 0; i < count; i++)
            {
                BallPosition positionAtTime = GetPositionAtTime(startSec + i * timeStep, type);
                list.Add(positionAtTime);
            }
            Logging.LogAlways($"FlightEquation.GetSegmentsReturning {list.Count} positions", false, false, false, LogTag);
            return list;
        }

        public BallPosition GetPositionAtTime(double seconds, PathType type = PathType.WithoutSpin)
        {
            RequireReady(true);
            // Without the matching solver, an empty BallPosition is returned instead of throwing.
            if (_ballFlightMechanicsSpinLess == null)
            {
                return new BallPosition();
            }
            BallPosition posAtTimeWithoutSpin = _ballFlightMechanicsSpinLess.PositionAt(seconds);
            if (type == PathType.WithoutSpin)
            {
                return posAtTimeWithoutSpin;
            }
            if (_ballFlightMechanicsWithSpin == null)
            {
                return new BallPosition();
            }
            BallPosition posAtTimeWithSpin = _ballFlightMechanicsWithSpin.PositionAt(seconds);
            if (type == PathType.WithSpin)
            {
                return posAtTimeWithSpin;
            }
            double flightMs = seconds * 1000.0;
            // The blend starts at the flight time when the spin simulation began. A linear weight
            // w over the interpolation duration is clamped to 0–1 and then eased with
            // 0.5·(sin(10w/π − π/2) + 1). For example, with a start of 300 ms and a duration of
            // 2500 ms, 1.55 s gives w = 0.5 and a weight of about 0.51. The eased weight is 0 at w
            // = 0, reaches 1 near w ≈ 0.987, and is about 0.9996 at w = 1.
            double blendStartMs = _msTimestampCalcWithSpin_ - _msTimestampToInit_;
            double weight = (flightMs - blendStartMs) / _spinInterpolationDurationMsec;
            weight = Math.Min(Math.Max(0.0, weight), 1.0);
            weight = 0.5 * (Math.Sin(10.0 * weight / Math.PI - Math.PI / 2.0) + 1.0);
            return posAtTimeWithSpin * weight + posAtTimeWithoutSpin * (1.0 - weight);
        }

        /// <summary>
        /// Any type other than WithoutSpin reads the with-spin solver. An empty array is returned
        /// until the matching worker has set its completion timestamp.
        /// </summary>
        public BallPosition[] GetAllPositions(PathType type = PathType.WithoutSpin)
        {
            RequireReady(true);
            if (type == PathType.WithoutSpin)
            {
                if (_msTimestampCalcWithoutSpin_ == 0.0)
                {
                    return new BallPosition[0];
                }
                return _ballFlightMechanicsSpinLess.GetSamples();
            }
            if (_msTimestampCalcWithSpinDone_ == 0.0)
            {
                return new BallPosition[0];
            }
            return _ballFlightMechanicsWithSpin.GetSamples();
        }

        public BallPosition GetPeakPosition()
        {
            RequireReady(true);
            // The with-spin solver is preferred as soon as SetSpin has created it, whether or not
            // its simulation has finished; GetCarry follows the same order.
            if (_ballFlightMechanicsWithSpin != null)
            {
                return _ballFlightMechanicsWithSpin.GetInitialPosition();
            }
            if (_ballFlightMechanicsSpinLess != null)
            {
                return _ballFlightMechanicsSpinLess.GetInitialPosition();
            }
            return new BallPosition();
        }

        public double GetCarry()
        {
            RequireReady(true);
            if (_ballFlightMechanicsWithSpin != null)
            {
                return _ballFlightMechanicsWithSpin.DistanceToTarget();
            }
            if (_ballFlightMechanicsSpinLess != null)
            {
                return _ballFlightMechanicsSpinLess.DistanceToTarget();
            }
            return 0.0;
        }

        private double Timestamp()
        {
            // A DateTime tick is 100 ns, so dividing by 10000 gives milliseconds.
            return DateTime.Now.Ticks / 10000.0;
        }

        private TrajectorySolver InitBallFlightMechanicsForBall()
        {
            // The four listed ball types get WindSpinModel, and any other type gets
            // TrajectorySimulator. Both are built from the current _env and _ballParameters.
            switch (_ballType)
            {
                default:
                    return new TrajectorySimulator(_env, _ballParameters);
                case BallType.ConsumerGradeGolfball:
                case BallType.SoccerBall3:
                case BallType.SoccerBall4:
                case BallType.SoccerBall5:
                    return new WindSpinModel(_env, _ballParameters);
            }
        }

        public BallType BallType
        {
            get
            {
                return _ballType;
            }
            set
            {
                if (_ballType != value)
                {
                    if (Logging.g_LogFE)
                    {
                        Logging.LogAlways($"Switching BallFlightMechanics from {_ballType} to {value}", false, false, false, LogTag);
                    }
                    _ballType = value;
                    // Replaces any parameters set by SetTuningParameters with the ball type's
                    // defaults.
                    _ballParameters = BallParameters.ForBallType(_ballType);
                }
            }
        }
    }
}
