/*
 * Simulates one ball flight by stepping position and velocity forward in fixed TimeStep
 * increments. The forces are gravity, air drag and a spin-driven lift, all computed from the
 * velocity relative to a constant wind. The constructor fixes air density, viscosity and the wind
 * vector from the flight environment. Simulate then sets the base-class limits, InitializeLaunch
 * turns speed, angles and spin rates into a velocity and a spin vector, and Integrate records a
 * sample before each step. The private state _time, _position, _velocity and _spinVector is shared
 * by every force helper, so InitializeLaunch must run before Integrate.
 */
using System;

namespace BallModels
{
    internal class WindSpinModel : TrajectorySolver
    {
        private double _time;

        private Vector4 _position = new Vector4(0.0, 0.0, 0.0, 0.0);

        private Vector4 _velocity = new Vector4(0.0, 0.0, 0.0, 0.0);

        private Vector4 _spinVector = new Vector4(0.0, 0.0, 0.0, 0.0);

        /// <summary>
        /// Replaced in the constructor, together with _viscosity, by the base class's values for
        /// the flight environment.
        /// </summary>
        private double _rho = 1.0;

        private Vector4 _wind = new Vector4(0.0, 0.0, 0.0, 0.0);

        private double _viscosity = 0.000214573;

        internal WindSpinModel(PRIBEVIO.FlightEnvironment flightEnvironment, BallParameters @params)
            : base(flightEnvironment, @params)
        {
            // Density and viscosity stay fixed for the whole flight; every force step reads them.
            _rho = AirDensity();
            _viscosity = AirViscosity();
            double windDirection = Environment.WindDirDeg_ * Math.PI / 180.0;
            // The unit vector (sin, 0, cos) is scaled by the negated wind speed. For example, 0°
            // at 5 m/s gives a wind of (0, 0, −5), pointing opposite the stated direction, and
            // RelativeVelocity subtracts it from the ball velocity.
            _wind = new Vector4(Math.Sin(windDirection), 0.0, Math.Cos(windDirection), 0.0) * -Environment.WindSpeedMetersPerSec_;
        }

        /// <summary>
        /// Order matters here: the limits must be set before Integrate reads them, and
        /// InitializeLaunch must reset position, velocity and spin first.
        /// </summary>
        internal override PRIBEVIO.BallPosition[] Simulate(PRIBEVIO.BallLaunch ballLaunch, int maxPoints, double minYLow)
        {
            LowestHeight = minYLow;
            SampleCount = maxPoints;
            InitializeLaunch(ballLaunch);
            Integrate();
            return Samples;
        }

        internal override PRIBEVIO.BallPosition GetInitialPosition()
        {
            return InitialPosition;
        }

        /// <summary>
        /// Coordinates are Y up and Z forward at zero azimuth, with X to the side. Elevation 0 and
        /// azimuth 0 give the direction (0, 0, 1).
        /// </summary>
        private void InitializeLaunch(PRIBEVIO.BallLaunch launch)
        {
            _position = new Vector4(0.0, 0.0, 0.0, 0.0);
            double speed = launch.BallSpeedMPH * MphToMps;
            double elevation = launch.LaunchAngleDeg * Math.PI / 180.0;
            double azimuth = launch.AzimuthDeg * Math.PI / 180.0;
            double rifleAngle = launch.RifleAxisDeg * Math.PI / 180.0;
            // Total spin is the length of the back/side pair, converted from rpm to rad/s. For
            // example, back 3000 and side 0 give 3000·2π/60 ≈ 314.16 rad/s.
            double spinRate = Math.Sqrt(launch.SideSpinRPM * launch.SideSpinRPM + launch.BackSpinRPM * launch.BackSpinRPM) * 2.0 * Math.PI / 60.0;
            Vector4 direction = new Vector4(Math.Sin(azimuth) * Math.Cos(elevation), Math.Sin(elevation), Math.Cos(elevation) * Math.Cos(azimuth), 0.0);
            _velocity = speed * direction;
            // The starting axis is the normalized cross product of the flight direction and
            // vertical, negated.
            _spinVector = -direction.Cross(new Vector4(0.0, 1.0, 0.0, 0.0)).Normalized();
            // E.g. back 3000 and side 500 gives atan2(500, −3000) ≈ 2.976 rad; pure sidespin
            // (back 0, side 500) gives π/2, a vertical axis.
            double tilt = Math.Atan2(launch.SideSpinRPM, -launch.BackSpinRPM);
            // The axis is first tilted about the flight direction by the back/side ratio angle,
            // then tilted about the rifle axis, and only then scaled to the spin rate.
            _spinVector = RotateAroundAxis(direction, tilt, _spinVector);
            Vector4 rifleAxis = direction.Cross(_spinVector);
            _spinVector = RotateAroundAxis(rifleAxis, -rifleAngle, _spinVector);
            _spinVector *= spinRate;
        }

        /// <summary>
        /// Builds a rotation matrix from the normalized axis, cosine, sine and versine (1 − cos),
        /// and applies it to vector. Only the three rows that Matrix4 * Vector4 reads matter; W is
        /// carried over from vector.
        /// </summary>
        private Vector4 RotateAroundAxis(Vector4 axis, double angle, Vector4 vector)
        {
            double cos = Math.Cos(angle);
            double versine = 1.0 - cos;
            double sin = Math.Sin(angle);
            Vector4 unitAxis = axis.Normalized();
            double x = unitAxis.X;
            double y = unitAxis.Y;
            double z = unitAxis.Z;
            Matrix4 rotation = new Matrix4(new Vector4(versine * x * x + cos, versine * x * y - z * sin, versine * x * z + y * sin, 0.0), new Vector4(versine * x * y + z * sin, versine * y * y + cos, versine * y * z - x * sin, 0.0), new Vector4(versine * x * z - y * sin, versine * y * z + x * sin, versine * z * z + cos, 0.0), new Vector4(0.0, 0.0, 1.0, 0.0));
            return rotation * vector;
        }

        /// <summary>
        /// Records the state before each step, so sample 0 is the launch state at time 0.
        /// </summary>
        private void Integrate()
        {
            _time = 0.0;
            Samples = new PRIBEVIO.BallPosition[SampleCount];
            int lastIndex = -1;
            // Starting far below any height makes sample 0 the first peak candidate.
            // InitialPosition ends as the earliest highest sample.
            double peakHeight = -1E+09;
            for (int i = 0; i < SampleCount; i++)
            {
                Samples[i] = new PRIBEVIO.BallPosition();
                Samples[i].X_meters = _position.X;
                Samples[i].Y_meters = _position.Y;
                Samples[i].Z_meters = _position.Z;
                Samples[i].Vx_mps = _velocity.X;
                Samples[i].Vy_mps = _velocity.Y;
                Samples[i].Vz_mps = _velocity.Z;
                Samples[i].Time_seconds = _time;
                Samples[i].Spin_revminute = GetSpinRevMinute(_time);
                Samples[i].Index = i;
                lastIndex = i;
                if (Samples[i].Y_meters > peakHeight)
                {
                    InitialPosition = Samples[i];
                    peakHeight = Samples[i].Y_meters;
                }
                // Marks the first sample lower than the launch height as the target. The Vy_mps
                // test keeps later samples from replacing it once the target holds a nonzero
                // vertical speed.
                if (Samples[i].Y_meters < Samples[0].Y_meters && TargetPosition.Vy_mps == 0.0)
                {
                    TargetPosition = Samples[i];
                }
                // The stop test runs after recording, so the sample that is already below
                // LowestHeight and falling is kept as the last one.
                if (_position.Y < LowestHeight && _velocity.Y < 0.0)
                {
                    break;
                }
                Step();
            }
            // Trims the buffer to the samples actually written. If SampleCount is 0, lastIndex
            // stays −1 and the result is an empty array.
            PRIBEVIO.BallPosition[] recorded = new PRIBEVIO.BallPosition[lastIndex + 1];
            for (int j = 0; j <= lastIndex; j++)
            {
                recorded[j] = Samples[j];
            }
            Samples = recorded;
        }

        private Vector4 CurrentSpin()
        {
            // Spin decays as e^(−t/SpinDamp); at t = SpinDamp it is about 36.8% of the launch
            // spin.
            return _spinVector * Math.Exp(-_time / Ball.SpinDamp);
        }

        /// <summary>
        /// Position advances with the velocity from before this step, and the forces also use that
        /// velocity and the current _time. Swapping the first two lines would change the
        /// integration scheme.
        /// </summary>
        private void Step()
        {
            _position += _velocity * TimeStep;
            _velocity += Acceleration() * TimeStep;
            _time += TimeStep;
        }

        private Vector4 Acceleration()
        {
            return NetForce() / Ball.Mass;
        }

        private Vector4 NetForce()
        {
            Vector4 direction = new Vector4(0.0, 0.0, 0.0, 0.0);
            Vector4 spin = new Vector4(0.0, 0.0, 0.0, 0.0);
            double speed = 0.0;
            double Vmag2 = 0.0;
            double S = 0.0;
            CalculateComputedParameters(ref direction, ref spin, ref speed, ref Vmag2, ref S);
            Vector4 drag = CalculateConstantDragTerm(direction, Vmag2, S);
            Vector4 lift = CalculateSpinTerm(direction, spin, speed, Vmag2, S);
            Vector4 weight = CalculateGravity();
            return lift + drag + weight;
        }

        private double GetSpinRevMinute(double time)
        {
            // Converts the spin magnitude from rad/s to rpm at the current _time; for example,
            // 314.16 rad/s gives 3000 rpm.
            return CurrentSpin().Length() * 60.0 / (Math.PI * 2.0);
        }

        private Vector4 RelativeVelocity()
        {
            return _velocity - _wind;
        }

        /// <summary>
        /// Produces a unit spin axis, a unit air-relative direction, the air speed, its square, and
        /// the spin ratio S = surface speed / air speed. A zero spin or zero air speed yields zero
        /// vectors and S = 0.
        /// </summary>
        private void CalculateComputedParameters(ref Vector4 direction, ref Vector4 spin, ref double speed, ref double Vmag2, ref double S)
        {
            spin = CurrentSpin();
            // Surface speed is ω·r. For example, 314.16 rad/s with a 0.0427 m diameter gives about
            // 6.71 m/s, and at 60 m/s air speed S ≈ 0.112.
            double surfaceSpeed = spin.Length() * Ball.Diameter / 2.0;
            if (surfaceSpeed == 0.0)
            {
                spin = new Vector4(0.0, 0.0, 0.0, 0.0);
            }
            else
            {
                spin = spin.Normalized();
            }
            direction = RelativeVelocity();
            Vmag2 = direction.SquaredLength();
            speed = Math.Sqrt(Vmag2);
            if (speed == 0.0)
            {
                direction = new Vector4(0.0, 0.0, 0.0, 0.0);
                S = 0.0;
            }
            else
            {
                direction = direction.Normalized();
                S = surfaceSpeed / speed;
            }
        }

        /// <summary>
        /// S here is the spin ratio. It is clamped because Log(0) is −∞; near zero, S·ln S
        /// vanishes, so the factor ≈ D1·D2.
        /// </summary>
        protected override double ComputeSpinFactor(double S)
        {
            if (S <= 0.0)
            {
                S = 1E-06;
            }
            return Ball.DragParameter1 * (Ball.DragParameter2 - Ball.DragParameter3 * S * Math.Log(S) + Ball.DragParameter4 * S * S);
        }

        private Vector4 CalculateConstantDragTerm(Vector4 direction, double Vmag2, double S)
        {
            double dragCoefficient = ComputeSpinFactor(S);
            // Drag has magnitude ½·Cd·ρ·A·v² and points against the air-relative direction.
            return -0.5 * dragCoefficient * _rho * CrossSectionArea * Vmag2 * direction;
        }

        protected override double ComputeCoefficient(double speed, double S)
        {
            // The speed is relative to the air.
            double reynoldsTerm = Math.Pow(Math.Log(Ball.Diameter * speed / _viscosity * 0.0001), 2.0);
            // Math.Log(S) needs S > 0. CalculateSpinTerm returns early when S is 0, so S is
            // positive on that path.
            double lift = Ball.LiftParameter1 - Ball.LiftParameter2 * reynoldsTerm + Ball.LiftParameter3 * Math.Pow(S, Ball.LiftParameter4) + Ball.LiftParameter5 * Math.Log(S);
            // Negative values are clamped to zero.
            return Math.Max(0.0, lift * Ball.LiftParameter6);
        }

        private Vector4 CalculateSpinTerm(Vector4 direction, Vector4 spin, double speed, double Vmag2, double S)
        {
            // With no airflow, no spin, or a spin axis equal to the direction, no lift is applied.
            if (speed == 0.0 || S == 0.0 || direction == spin)
            {
                return new Vector4(0.0, 0.0, 0.0, 0.0);
            }
            double liftCoefficient = ComputeCoefficient(speed, S);
            // Lift follows spin × direction. Both are unit vectors, so the cross product carries
            // the sine of the angle between them into the force.
            return 0.5 * liftCoefficient * _rho * CrossSectionArea * Vmag2 * spin.Cross(direction);
        }

        private Vector4 CalculateGravity()
        {
            // Weight acts straight down along −Y.
            return new Vector4(0.0, (0.0 - Ball.Mass) * Gravity, 0.0, 0.0);
        }
    }
}
