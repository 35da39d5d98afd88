/*
 * Simulates a ball flight and records it as timed position, velocity and spin samples in the
 * inherited Samples array. Simulate and SimulateAsync allocate Samples and store the launch.
 * RunSimulation then folds back and side spin into one spin rate and axis tilt and calls
 * RunFlight. RunFlight integrates in feet, pounds and seconds, advancing the state with Step, a
 * fourth-order Runge–Kutta scheme over Derivatives. After each step it turns the result by the
 * launch azimuth, converts it to metres and records a sample, noting the apex and the first ground
 * crossing. With roll enabled it fits a parabola to the last three heights to re-step to ground
 * contact, then hands off to Bounce and Integrate, which continue in SI units with Vector4 and
 * Matrix4 until 20 s pass or the sample cap is hit; Samples, sampleIndex and launch are shared
 * state, and Samples is finally replaced by an array trimmed to the samples written.
 */
namespace BallModels
{
    using System;

    /// <summary>
    /// Relies on members inherited from TrajectorySolver: Ball, Environment, Samples, SampleCount,
    /// LowestHeight, TimeStep, AirDensity, FootToMeter, InitialPosition and TargetPosition. Ball
    /// dimensions and mass are read in metres and kilograms and converted where the imperial flight
    /// model needs them.
    /// </summary>
    internal class TrajectorySimulator : TrajectorySolver
    {
        private const double FeetPerMeter = 3.2808399;
        private const double YardsPerMeter = 1.09361;
        private const double MetersPerFoot = 0.304799999536704;
        private const double MetersPerSecondPerMph = 0.44704;
        private const double MphPerMeterPerSecond = 2.2369362920544025;
        private const double RadiansPerSecondPerRpm = 0.10471975511965977;
        private const double RpmPerRadianPerSecond = 9.549296585513721;
        private const double DegreesPerRadian = 57.29577951308232;
        private const double RadiansPerDegree = 0.017453292519943295;
        private const double SquareInchesPerSquareFoot = 144.0;
        private const double StandardGravityMetric = 9.80665;
        private const double Pi = 3.141592653589793;
        private const double StandardGravityImperial = 32.174;
        /// <summary>
        /// Upper bound on samples per run regardless of SampleCount: a SampleCount of 5000 still
        /// stops RunFlight at 2000 samples.
        /// </summary>
        internal const int MaxIterations = 2000;
        private const double OriginOffsetX = 0;
        private const double StandardPressure = 2116.224;
        internal const double TimeStep2 = 0.01;
        private const double OriginOffsetY = 0;
        private const double OriginOffsetZ = 0;
        /// <summary>
        /// Launch data for the next run; Simulate and SimulateAsync set it before RunSimulation
        /// reads it, so RunSimulation must not run first.
        /// </summary>
        private PRIBEVIO.BallLaunch launch;

        /// <summary>
        /// Converts Ball.Mass from kilograms to pounds, for example 0.0459 kg gives about 0.1012
        /// lb, matching the pound-based force terms in Derivatives.
        /// </summary>
        private double MassPounds
        {
            get
            {
                return base.Ball.Mass * 2.20462;
            }
        }

        /// <summary>
        /// Cross-section area in square feet from the ball diameter in metres: 0.04267 m is about
        /// 0.1400 ft, giving π·0.1400²/4 ≈ 0.01539 ft².
        /// </summary>
        private double AreaSquareFeet
        {
            get
            {
                double diameter = base.Ball.Diameter * FeetPerMeter;
                return Pi * (diameter * diameter) / 4.0;
            }
        }

        /// <summary>
        /// Solid-sphere moment of inertia 2/5·m·r², with r² written as diameter²/4, in SI units;
        /// Integrate divides the spin torque by it.
        /// </summary>
        private double MomentOfInertia
        {
            get
            {
                return 0.4 * base.Ball.Mass * base.Ball.Diameter * base.Ball.Diameter / 4.0;
            }
        }

        /// <summary>
        /// Ideal-gas density from standard pressure, gasConstant and temperatureRankine; with the
        /// field defaults it is 2116.224 / (53.34 · 540) ≈ 0.0735.
        /// </summary>
        private double StandardAirDensity
        {
            get
            {
                return StandardPressure / (gasConstant * temperatureRankine);
            }
        }

        private double gravity = StandardGravityImperial;
        /// <summary>
        /// State arrays get stateSize + 1 slots and use indices 1 to 7: 1–3 velocity (forward, up,
        /// side) in ft/s, 4–6 position in the same order in feet, and 7 the air-relative path
        /// length. Index 0 stays 0.
        /// </summary>
        private int stateSize = 7;
        /// <summary>
        /// Kinematic viscosity in ft²/s, used by ComputeCoefficient for its Reynolds-number term.
        /// </summary>
        private double kinematicViscosity = 0.000156;
        private double temperatureRankine = 540;
        private double gasConstant = 53.34;
        /// <summary>
        /// Index of the next sample to write; it is -1 until a flight starts. Being volatile, a
        /// thread other than the SimulateAsync worker reads the latest value rather than a cached
        /// one.
        /// </summary>
        private volatile int sampleIndex = -1;

        internal TrajectorySimulator(PRIBEVIO.FlightEnvironment environment, BallParameters ball) : base(environment, ball)
        {

        }

        /// <summary>
        /// Scales the inherited AirDensity by 0.062427961, the kg/m³ to lb/ft³ factor, so 1.225
        /// becomes about 0.0765.
        /// </summary>
        private double GetAirDensityImperial()
        {
            return base.AirDensity() * 0.062427961;
        }

        /// <summary>
        /// Rotates the (first, third) pair by angle degrees while second passes through unchanged,
        /// a turn about the vertical axis. With angle 90, first 1 and third 0 become first 0 and
        /// third 1.
        /// </summary>
        private void RotateAboutVertical(double angle, ref double first, ref double second, ref double third)
        {
            double radians = angle * Pi / 180;
            double oldFirst = first;
            double oldSecond = second;
            double oldThird = third;

            first = oldFirst * Math.Cos(radians) - oldThird * Math.Sin(radians);
            second = oldSecond;
            third = oldFirst * Math.Sin(radians) + oldThird * Math.Cos(radians);
        }

        /// <summary>
        /// Fills Samples from index 0 and returns carry and total in metres; it always returns
        /// true. Each flight sample puts the forward state coordinate in Z, up in Y and side in X
        /// after the azimuth turn. Without roll it stops once height drops to LowestHeight; with
        /// roll it continues into the bounce model. Both modes stop at maxSamples.
        /// </summary>
        private bool RunFlight(double startX, double startY, double startZ, double ballSpeedMph, double launchAngle, double azimuth, double spinRpm, double spinAxisAngle, bool withRoll, ref double carry, ref double total)
        {
            int maxSamples;
            int sampleTotal;
            double[] state;
            double[] previousState;
            double lastTime;
            double previousTime;
            double lastHeight;
            double previousHeight;
            double stepStartTime;
            double windX;
            double windZ;
            double diameterFeet;
            double spinRps;
            double spinSurfaceSpeed;
            double sinAxis;
            double cosAxis;
            double speedFeet;
            double originX;
            double originY;
            double originZ;
            double spin;
            double time;
            double velocityX;
            double velocityY;
            double velocityZ;
            bool landed;
            bool running;
            double airDensity;
            PRIBEVIO.BallPosition[] result;

            // Without roll, both outputs stay 0 when the ball never crosses the ground before a
            // stop condition.
            carry = 0;
            total = 0;

            maxSamples = SampleCount > MaxIterations ? MaxIterations : SampleCount;
            sampleTotal = 0;

            // A floor of 1 rpm keeps the spin ratio above zero, so the Math.Log terms in
            // ComputeCoefficient and ComputeSpinFactor get a positive argument.
            spinRpm = spinRpm < 1 ? 1 : spinRpm;

            state = new double[stateSize + 1];
            previousState = new double[stateSize + 1];

            for (int i = 0; i < state.Length; i++)
            {
                state[i] = previousState[i] = 0;
            }

            lastTime = 0;
            previousTime = 0;
            lastHeight = 0;
            previousHeight = 0;
            stepStartTime = 0;

            // Wind speed is turned into ft/s and split by direction: 5 m/s at 0° gives windX ≈
            // 16.4 and windZ 0, and at 90° the reverse. Derivatives subtracts these from the
            // forward and side velocity.
            windX = Environment.WindSpeedMetersPerSec_ * Math.Cos(Environment.WindDirDeg_ * Pi / 180) * FeetPerMeter;
            windZ = Environment.WindSpeedMetersPerSec_ * Math.Sin(Environment.WindDirDeg_ * Pi / 180) * FeetPerMeter;

            diameterFeet = base.Ball.Diameter / 2.0 * 2.0 * FeetPerMeter;

            spinRps = spinRpm / 60.0;
            // Spin surface speed π·d·rev/s in ft/s: 3000 rpm is 50 rev/s, and with d = 0.14 ft
            // this is about 22.0 ft/s. Derivatives divides it by air speed to get the spin ratio.
            spinSurfaceSpeed = Pi * diameterFeet * spinRps;

            // The axis tilt splits lift between the rows of Derivatives: cos weights the vertical
            // part and sin the sideways part, so 0° gives no sideways lift.
            sinAxis = Math.Sin(spinAxisAngle * Pi / 180);
            cosAxis = Math.Cos(spinAxisAngle * Pi / 180);

            // Converts mph to ft/s via 88/60: 150 mph becomes 220 ft/s.
            speedFeet = ballSpeedMph * 88.0 / 60.0;

            // The launch lies in the forward–up plane with zero side speed; the azimuth enters
            // only when samples are turned for output.
            state[1] = speedFeet * Math.Cos(launchAngle * Pi / 180);
            state[2] = speedFeet * Math.Sin(launchAngle * Pi / 180);
            state[3] = 0.00;

            originX = startX * FeetPerMeter;
            originY = startY * FeetPerMeter;
            originZ = startZ * FeetPerMeter;

            // Start position in feet, stored in forward, up, side order, so startZ is the forward
            // coordinate and startX the side one.
            state[4] = originZ;
            state[5] = originY;
            state[6] = originX;

            state[7] = 0;
            // Spin decays with path length as exp(-2·10⁻⁵·state[7]/radius). At launch state[7] is
            // 0, so spin equals spinRpm; a path of 500 with radius 0.021 gives a factor of about
            // 0.62.
            spin = spinRpm * Math.Exp(-2.0 * Math.Pow(10, -5) * state[7] / (base.Ball.Diameter / 2.00));

            time = 0;
            // Sample 0 is the start point at time 0. Turning about the start point leaves it in
            // place, so only its velocity is rotated.
            sampleIndex = 0;
            Samples[sampleIndex].Time_seconds = time;
            Samples[sampleIndex].X_meters = MetersPerFoot * state[6];
            Samples[sampleIndex].Y_meters = MetersPerFoot * state[5];
            Samples[sampleIndex].Z_meters = MetersPerFoot * state[4];

            velocityX = state[3];
            velocityY = state[2];
            velocityZ = state[1];
            RotateAboutVertical(azimuth, ref velocityZ, ref velocityY, ref velocityX);
            Samples[sampleIndex].Vx_mps = velocityX * MetersPerFoot;
            Samples[sampleIndex].Vy_mps = velocityY * MetersPerFoot;
            Samples[sampleIndex].Vz_mps = velocityZ * MetersPerFoot;

            // Spin is truncated to a whole rpm in the ushort field.
            Samples[sampleIndex].Spin_revminute = (ushort)spin;

            Samples[sampleIndex].Index = sampleIndex;

            sampleIndex++;

            landed = false;
            running = true;
            // Density is read once and held for the whole flight.
            airDensity = GetAirDensityImperial();

            while (running)
            {
                // Time comes from the sample index, so sample k is stamped k·TimeStep; the same
                // value is Step's start time for the spin-decay term.
                time = sampleIndex * TimeStep;

                // The last three step times and heights are kept for the parabola fit that locates
                // ground contact in the roll branch.
                previousTime = lastTime;
                lastTime = time;
                previousHeight = lastHeight;
                lastHeight = state[5];

                stepStartTime = time;

                // Snapshot of the state before stepping, so the roll branch can redo the final
                // step from here with a shorter length.
                for (int i = 0; i < state.Length; i++)
                {
                    previousState[i] = state[i];
                }

                Step(AreaSquareFeet, airDensity, spinSurfaceSpeed, base.Ball.SpinDamp, MassPounds, sinAxis, cosAxis, windX, windZ, TimeStep, time, ref state);

                spin = spinRpm * Math.Exp(-2.0 * Math.Pow(10, -5) * state[7] / (base.Ball.Diameter / 2.00));

                // Turns the position about the start point: subtract the origin, rotate by
                // azimuth, then add the origin back. With RunSimulation's zero origin this is a
                // plain rotation.
                double offsetZ = state[4] - originZ;
                double offsetY = state[5] - originY;
                double offsetX = state[6] - originX;
                RotateAboutVertical(azimuth, ref offsetZ, ref offsetY, ref offsetX);
                offsetZ += originZ;
                offsetY += originY;
                offsetX += originX;

                Samples[sampleIndex].Time_seconds = time;
                Samples[sampleIndex].X_meters = MetersPerFoot * offsetX;
                Samples[sampleIndex].Y_meters = MetersPerFoot * offsetY;
                Samples[sampleIndex].Z_meters = MetersPerFoot * offsetZ;

                velocityX = state[3];
                velocityY = state[2];
                velocityZ = state[1];

                RotateAboutVertical(azimuth, ref velocityZ, ref velocityY, ref velocityX);
                Samples[sampleIndex].Vx_mps = velocityX * MetersPerFoot;
                Samples[sampleIndex].Vy_mps = velocityY * MetersPerFoot;
                Samples[sampleIndex].Vz_mps = velocityZ * MetersPerFoot;

                Samples[sampleIndex].Index = sampleIndex;

                // Apex: vertical velocity goes from non-negative on the previous sample to
                // non-positive on this one, and that sample is stored as InitialPosition.
                if (sampleIndex > 1 && Samples[sampleIndex].Vy_mps <= 0 && Samples[sampleIndex - 1].Vy_mps >= 0)
                {
                    InitialPosition = Samples[sampleIndex];
                }

                Samples[sampleIndex].Spin_revminute = (ushort)spin;

                PRIBEVIO.BallPosition sample = Samples[sampleIndex];

                // The first descending sample at or below height 0 marks landing. Carry is its
                // horizontal distance from (0, 0) in the X–Z plane; for example, Z 180 and X 20
                // give about 181.1. The landed flag keeps later samples from overwriting it.
                if (!landed && sample.Y_meters <= 0 && sample.Vy_mps < 0)
                {
                    carry = Math.Sqrt(sample.Z_meters * sample.Z_meters + sample.X_meters * sample.X_meters);
                    total = carry;

                    landed = true;

                    TargetPosition = sample;
                }

                sampleIndex++;

                // With roll, the flight ends when neither up velocity nor height is positive any
                // more. Without roll, it runs until height falls to LowestHeight or below, so a
                // LowestHeight of -1 keeps sampling down to 1 m below ground. The sample cap ends
                // either mode.
                if (withRoll)
                {
                    running = (state[2] > 0 || state[5] > 0) && sampleIndex < maxSamples;
                }
                else
                {
                    running = sampleIndex < maxSamples && sample.Y_meters > LowestHeight;
                }
            }

            sampleTotal = sampleIndex;

            // Roll handling runs only when the flight stopped before the cap, so a sample slot is
            // free for the landing point.
            if (withRoll && sampleIndex < maxSamples)
            {
                // time is the start of the last step, as passed to Step, and lastHeight the height
                // then; state[5] is the height one step later.
                double endTime = time + TimeStep;
                double endHeight = state[5];
                // Denominator for solving the parabola through the three (time, height) points. It
                // equals (t0 - t1)(t1 - t2)(t2 - t0), so it is zero when any two times coincide,
                // and then the re-step is skipped.
                double denominator = ((previousTime - lastTime) * ((lastTime * lastTime) - (endTime * endTime)));
                denominator = denominator - ((lastTime - endTime) * ((previousTime * previousTime) - (lastTime * lastTime)));
                double first;
                double second;
                double third;
                Vector4 position;
                Vector4 velocity;
                Vector4 spinVector;
                Vector4 settings;
                Vector4 weather;
                Vector4 wind;
                int rollCount;

                if (denominator != 0)
                {
                    // Coefficients of h(t) = constant + linear·t + quadratic·t² through the three
                    // points; constant is recovered from the end point.
                    double linear = (((previousHeight - lastHeight) * ((lastTime * lastTime) - (endTime * endTime))) - ((lastHeight - endHeight) * ((previousTime * previousTime) - (lastTime * lastTime)))) / denominator;
                    double quadratic = (((lastHeight - endHeight) * (previousTime - lastTime)) - ((previousHeight - lastHeight) * (lastTime - endTime))) / denominator;
                    double constant = state[5] - (linear * endTime) - (quadratic * endTime * endTime);

                    time = stepStartTime;

                    // -2c/(b - √(b² - 4ac)) equals the root (-b - √(b² - 4ac))/(2a) of the fitted
                    // parabola, the ground-contact time. Subtracting the step start gives the
                    // partial step length.
                    double remaining = ((-2 * constant) / (linear - Math.Sqrt((linear * linear) - (4 * constant * quadratic)))) - time;

                    // The state is rolled back to before the last step and advanced by only the
                    // remaining time, ending at the fitted contact point.
                    for (int i = 1; i <= stateSize; i++)
                    {
                        state[i] = previousState[i];
                    }

                    Step(AreaSquareFeet, airDensity, spinSurfaceSpeed, base.Ball.SpinDamp, MassPounds, sinAxis, cosAxis, windX, windZ, remaining, time, ref state);
                }

                spin = spinRpm * Math.Exp(-2.0 * Math.Pow(10, -5) * state[7] / (base.Ball.Diameter / 2.00));

                first = state[4];
                second = state[5];
                third = state[6];
                // The landing point is turned about the vertical axis like the flight samples.
                RotateAboutVertical(azimuth, ref first, ref second, ref third);

                Samples[sampleIndex].Time_seconds = time;
                Samples[sampleIndex].X_meters = MetersPerFoot * third;
                Samples[sampleIndex].Y_meters = MetersPerFoot * second;
                Samples[sampleIndex].Z_meters = MetersPerFoot * first;
                Samples[sampleIndex].Spin_revminute = (ushort)spin;

                Samples[sampleIndex].Vx_mps = state[3] * MetersPerFoot;
                Samples[sampleIndex].Vy_mps = state[2] * MetersPerFoot;
                Samples[sampleIndex].Vz_mps = state[1] * MetersPerFoot;

                Samples[sampleIndex].Index = sampleIndex;

                sampleIndex++;

                // In roll mode, carry is the forward state coordinate in metres, replacing the
                // radial carry found in the loop.
                carry = MetersPerFoot * state[4];

                position = new Vector4(state[4], state[5], state[6], 0) * MetersPerFoot;
                // The ft/s velocity is turned into m/s, the units Integrate works in.
                velocity = new Vector4(state[1], state[2], state[3], 0) * MetersPerFoot;
                // Spin becomes a Z-axis vector in rad/s: 3000 rpm is about 314.2 rad/s.
                spinVector = new Vector4(0, 0, spin, 0) * RadiansPerSecondPerRpm;

                // settings[0] = 99 picks the linear drag and lift fit in Integrate, and
                // settings[1] = 1 picks the torque-based spin decay. Integrate reads weather as
                // humidity 50, pressure 30 and temperature 72. The wind is zero, so the flight
                // wind does not act on the roll.
                settings = new Vector4(99, 1, 0, 0);
                weather = new Vector4(50, 30, 72, 0);
                wind = new Vector4(0, 0, 0, 0);

                // Bounce writes its samples into Samples after the flight samples and returns the
                // index after its last one; the loop below rotates them in place.
                rollCount = Bounce(ref time, ref position, ref velocity, ref spinVector, ref settings, ref weather, ref wind, true, maxSamples, sampleIndex);

                // i and sampleIndex start equal and advance together, so each roll sample is
                // rotated in place, with X and Z swapped after the turn. Velocities keep the
                // values Integrate wrote.
                for (int i = sampleIndex; sampleIndex < maxSamples && i < rollCount; i++)
                {
                    first = Samples[i].X_meters;
                    second = Samples[i].Y_meters;
                    third = Samples[i].Z_meters;
                    RotateAboutVertical(azimuth, ref first, ref second, ref third);
                    Samples[sampleIndex].Time_seconds = Samples[i].Time_seconds;
                    Samples[sampleIndex].X_meters = third;
                    Samples[sampleIndex].Y_meters = second;
                    Samples[sampleIndex].Z_meters = first;
                    Samples[sampleIndex].Index = sampleIndex;
                    sampleIndex++;
                }

                // total is the Z coordinate of the last written sample, which is the landing
                // sample when no roll samples were added.
                total = Samples[sampleIndex - 1].Z_meters;

                // Distances outside 0 to 500 m are reported as 0.
                if (carry < 0.0 || carry > 500.0)
                {
                    carry = 0.0;
                }

                if (total < 0.0 || total > 500.0)
                {
                    total = 0.0;
                }

                sampleTotal = sampleIndex;
            }

            // Samples is replaced by an array of exactly sampleTotal entries, so readers see only
            // written samples.
            result = new PRIBEVIO.BallPosition[sampleTotal];

            for (int i = 0; i < sampleTotal; i++)
            {
                result[i] = Samples[i];
            }

            Samples = result;

            return true;
        }

        /// <summary>
        /// Classic fourth-order Runge–Kutta step. k1 comes from the current state, k2 and k3 from
        /// half-step trial states at time + h/2, and k4 from a full-step trial state; they are
        /// combined with weights 1, 2, 2, 1 over 6. The caller's array is updated in place at
        /// indices 1 to 7, and index 0 is untouched.
        /// </summary>
        private void Step(double area, double density, double spinSpeed, double spinDecayTime, double mass, double sinAxis, double cosAxis, double windX, double windZ, double timeStep, double time, ref double[] state)
        {
            double[] k1 = new double[stateSize + 1];
            double[] k2 = new double[stateSize + 1];
            double[] k3 = new double[stateSize + 1];

            double[] k4 = new double[stateSize + 1];
            double[] rates = new double[stateSize + 1];
            double[] trial = new double[stateSize + 1];

            Derivatives(area, density, spinSpeed, spinDecayTime, mass, sinAxis, cosAxis, windX, windZ, time, ref state, ref rates);

            for (int i = 1; i <= stateSize; ++i)
            {
                k1[i] = timeStep * rates[i];
                trial[i] = state[i] + (0.5 * k1[i]);
            }

            Derivatives(area, density, spinSpeed, spinDecayTime, mass, sinAxis, cosAxis, windX, windZ, time + (0.5 * timeStep), ref trial, ref rates);

            for (int i = 1; i <= stateSize; i++)
            {
                k2[i] = timeStep * rates[i];
                trial[i] = state[i] + (0.5 * k2[i]);
            }

            Derivatives(area, density, spinSpeed, spinDecayTime, mass, sinAxis, cosAxis, windX, windZ, time + (0.5 * timeStep), ref trial, ref rates);

            for (int i = 1; i <= stateSize; i++)
            {
                k3[i] = timeStep * rates[i];
                trial[i] = state[i] + k3[i];
            }

            Derivatives(area, density, spinSpeed, spinDecayTime, mass, sinAxis, cosAxis, windX, windZ, time + timeStep, ref trial, ref rates);

            for (int i = 1; i <= stateSize; i++)
            {
                k4[i] = timeStep * rates[i];
                state[i] = state[i] + ((k1[i] + (2.0 * (k2[i] + k3[i])) + k4[i]) / 6.0);
            }
        }

        /// <summary>
        /// Right-hand side of the flight equations, in feet, seconds and pounds. Forward and side
        /// velocity are taken relative to the wind; the vertical one is not. The spin ratio is the
        /// surface speed decayed by exp(-time/spinDecayTime) over air speed: 22 ft/s at 220 ft/s
        /// gives 0.1 at time 0.
        /// </summary>
        private void Derivatives(double area, double density, double spinSpeed, double spinDecayTime, double mass, double sinAxis, double cosAxis, double windX, double windZ, double time, ref double[] state, ref double[] rates)
        {
            double forward = state[1] - windX;
            double up = state[2];
            double side = state[3] - windZ;
            double airSpeed = Math.Sqrt((forward * forward) + (up * up) + (side * side));
            // g/(m·V): dividing pound forces by mass m/g gives ft/s², and dividing by V turns each
            // velocity component into a direction cosine for the force split below.
            double accelerationFactor = gravity / (mass * airSpeed);
            double spinRatio = spinSpeed * Math.Exp(-time / spinDecayTime) / airSpeed;
            double pressure = DynamicPressure(density, airSpeed);
            // Drag uses the coefficient from ComputeSpinFactor and lift the one from
            // ComputeCoefficient; each is multiplied by dynamic pressure and area to give
            // pounds-force.
            double drag = ComputeSpinFactor(spinRatio) * pressure * area;
            double lift = ComputeCoefficient(spinRatio, airSpeed) * pressure * area;

            // Drag acts against the air-relative velocity, while lift acts across it, split
            // between the side and vertical rows by the axis sine and cosine. Gravity enters only
            // the vertical row. Rates 4–7 make position and path length the integrals of velocity
            // and air speed.
            rates[1] = accelerationFactor * ((-drag * forward) + (lift * ((side * sinAxis) - (up * cosAxis))));
            rates[2] = -StandardGravityImperial - (accelerationFactor * ((drag * up) - (lift * forward * cosAxis)));
            rates[3] = accelerationFactor * ((-drag * side) - (lift * forward * sinAxis));
            rates[4] = state[1];
            rates[5] = state[2];
            rates[6] = state[3];
            rates[7] = airSpeed;
        }

        /// <summary>
        /// Each call handles one impact: it reflects the vertical speed, applies an impact model
        /// rotated into a tilted and turned local frame, then integrates until the ball returns to
        /// ground. It recurses until maxSamples samples have been written or 20 s of simulated time
        /// have passed.
        /// </summary>
        private int Bounce(ref double time, ref Vector4 position, ref Vector4 velocity, ref Vector4 spin, ref Vector4 settings, ref Vector4 weather, ref Vector4 wind, bool firstBounce, int maxSamples, int index = 0)
        {
            double timeStep = TimeStep;

            double impactAngle = 0;
            double restitution = 0;

            // The horizontal velocity is kept; only half the upward-reflected vertical speed
            // survives into the rebound.
            Vector4 reflected = new Vector4(0, -velocity[1] * 0.5, 0, 0);
            Vector4 surface = new Vector4(velocity[0], 0, velocity[2], 0);

            velocity = reflected + surface;

            // Worked values for the fits: horizontal speed 85 gives 26.7 + 0.3·10 = 29.7°, and
            // vertical speed 10 gives restitution 0.24 + 0.003·44.5 ≈ 0.374.
            if (firstBounce)
            {
                velocity = reflected + surface;
                // velocity[1] / surface.Length() is vertical over horizontal speed, so the cosine
                // and sine terms give the horizontal and vertical speed. The impact angle and
                // restitution are linear fits in those speeds around 75 and 54.5.
                impactAngle = RadiansPerDegree * (26.7 + 0.3 * ((velocity.Length() * Math.Cos(Math.Atan(velocity[1] / surface.Length()))) - 75.0));
                restitution = 0.24 - 0.003 * ((velocity.Length() * Math.Sin(Math.Atan(velocity[1] / surface.Length()))) - 54.5);
            }
            else
            {
                // This branch uses a fixed 22° impact angle with the same restitution fit as the
                // first branch.
                impactAngle = 22 * RadiansPerDegree;
                restitution = 0.24 - 0.003 * ((velocity.Length() * Math.Sin(Math.Atan(velocity[1] / surface.Length()))) - 54.5);
            }

            // Heading of the horizontal velocity from atan(vz/vx), within -90° to 90°; vx 10 and
            // vz 2 give about 11.3°.
            double heading = Math.Atan(velocity[2] / velocity[0]);

            // tilt mixes X and Y by impactAngle and leaves Z alone; turn mixes X and Z by heading
            // and leaves Y alone.
            Matrix4 tilt = new Matrix4(new Vector4(Math.Cos(impactAngle), Math.Sin(impactAngle), 0, 0), new Vector4(-Math.Sin(impactAngle), Math.Cos(impactAngle), 0, 0), new Vector4(0, 0, 1, 0), null);
            Matrix4 turn = new Matrix4(new Vector4(Math.Cos(heading), 0, Math.Sin(heading), 0), new Vector4(0, 1, 0, 0), new Vector4(-Math.Sin(heading), 0, Math.Cos(heading), 0), null);

            // The transposes serve as inverses, which holds because both matrices are rotations.
            Matrix4 tiltInverse = tilt.Transposed();
            Matrix4 turnInverse = turn.Transposed();

            // Velocity is brought into the impact frame by undoing the heading turn and then the
            // tilt; local X is the tangential and local Y the normal direction used below.
            Vector4 localVelocity = tiltInverse * turnInverse * velocity;

            // Rebound in the impact frame: tangential speed becomes (5/7)·v - (2/7)·r·ω, the
            // rolling condition for a sphere after a frictional impact. Normal speed is reversed
            // and scaled by restitution, and local Z is dropped. For example, v 20 and r·ω 7 give
            // about 12.29.
            Vector4 reboundVelocity = new Vector4(-(2.0 / 7.0) * (base.Ball.Diameter / 2.00) * spin[2] + (5.0 / 7.0) * localVelocity[0], -restitution * localVelocity[1], 0, 0);

            // toWorld = turn·tilt reverses the two inverses applied above.
            Matrix4 toWorld = turn * tilt;

            velocity = toWorld * reboundVelocity;

            // The new spin is the rolling rate -vx/r about local Z, rotated into world axes; vx 2
            // m/s with r 0.02134 m gives about -93.7 rad/s.
            Vector4 rollSpin = new Vector4(0, 0, -velocity[0] / (base.Ball.Diameter / 2.00), 0);

            spin = toWorld * rollSpin;
            // Height is reset to 0 so the loop below starts on the ground.
            position[1] = 0;

            // Integrates one sample per pass until the ball drops below 0, 20 s pass or maxSamples
            // is reached. Integrate writes Samples[index], and the time advance happens here.
            for (; position[1] >= 0 && time < 20 && index < maxSamples; index++)
            {
                Integrate(ref time, ref position, ref velocity, ref spin, index, ref settings, ref weather, ref wind, firstBounce);
                time = time + timeStep;
            }

            // On a cap, the index past the last written sample is returned. Otherwise the ball
            // came back down, and the next impact runs in a new call, one call deeper per bounce.
            if (index >= maxSamples || time >= 20)
            {
                return index;
            }

            return Bounce(ref time, ref position, ref velocity, ref spin, ref settings, ref weather, ref wind, firstBounce, maxSamples, index);
        }

        /// <summary>
        /// One explicit step of 0.005 s in SI units. It computes air density and viscosity from
        /// weather and picks drag and lift coefficients by settings[0]. It then updates velocity
        /// and position, decays spin by settings[1], and writes the result to Samples[index]. It
        /// does not advance time; Bounce does.
        /// </summary>
        private void Integrate(ref double time, ref Vector4 position, ref Vector4 velocity, ref Vector4 spin, int index, ref Vector4 settings, ref Vector4 weather, ref Vector4 wind, bool firstBounce)
        {
            Vector4 gravityVector = new Vector4(0, -StandardGravityMetric, 0, 0);

            double humidity = weather[0];
            double pressure = weather[1];
            double temperature = weather[2];
            double timeStep = 0.005;
            // Empirical air-density fit from temperature, pressure and humidity; with the roll
            // weather (humidity 50, pressure 30, temperature 72) it is about 0.002315 before
            // conversion.
            double density = 0.00231 + (0.144 - 0.0002 * (temperature - 50.0)) * (pressure - 30.12) / 1800.0 - 0.005 * (temperature - 75.0) / 1000.0 - ((0.01 + 0.0005 * (temperature - 50.0) * (humidity - 45.0)) / 90000.0);

            // Viscosity comes from a temperature power law with 459.9 added to the temperature. It
            // is divided by the density before that density's conversion and scaled by FootToMeter
            // squared.
            double viscosity = 232.9 * Math.Pow(temperature + 459.9, 1.5) / (temperature + 675.9) * Math.Pow(10, -10) / density * Math.Pow(FootToMeter, 2);

            // Density is converted with 14.594, kilograms per slug, over FootToMeter cubed.
            density = density * 14.594 / Math.Pow(FootToMeter, 3);

            Vector4 airVelocity = velocity + wind;

            double airSpeed = airVelocity.Length();

            // Reynolds number V·d/ν and spin ratio |ω|·r/V, both from the air-relative speed.
            double reynolds = 2.0 * airSpeed * (base.Ball.Diameter / 2.0) / viscosity;
            double spinRatio = spin.Length() * (base.Ball.Diameter / 2.0) / airSpeed;

            double drag = 0;
            double lift = 0;
            double dragSpin = 0;
            double dragWave = 0;
            double liftScale = 0;

            // Drag and lift coefficient model: 2 adds a sine term in the Reynolds number, while 4
            // and 99 are linear in spin ratio; any other value leaves both at 0. With 99 and spin
            // ratio 0.2, drag is about 0.3365 and lift about 0.2916.
            switch ((int)settings[0])
            {
                case 2:
                    double dragBase = 0.24;
                    dragSpin = 0.18;
                    dragWave = 0.06;
                    liftScale = 0.54;

                    drag = dragBase + (dragSpin * spinRatio) + (dragWave * Math.Sin(Pi * (reynolds - 90000.0) / 200000.0));
                    lift = liftScale * Math.Pow(spinRatio, 0.4);
                    break;
                case 4:
                    drag = 0.171 + (0.62 * spinRatio);
                    lift = 0.083 + (0.885 * spinRatio);
                    break;
                case 99:
                    drag = 0.2885 + (0.2402 * spinRatio);
                    lift = 0.2524 + (0.1959 * spinRatio);
                    break;
            }

            Vector4 airDirection = airVelocity.Normalized();
            Vector4 spinDirection = spin.Normalized();

            // Lift direction is the spin direction crossed with the airflow direction. Both forces
            // scale as ½·ρ·V²·C·π·r², and drag points against the airflow.
            Vector4 liftDirection = spinDirection.Cross(airDirection);
            double speedSquared = airVelocity.Dot(airVelocity);

            Vector4 liftForce = liftDirection * lift * 0.5 * density * speedSquared * Pi * Math.Pow(base.Ball.Diameter / 2.00, 2);
            Vector4 dragForce = airDirection * -1.0 * drag * 0.5 * density * speedSquared * Pi * Math.Pow(base.Ball.Diameter / 2.00, 2);

            Vector4 liftAcceleration = liftForce / base.Ball.Mass;
            Vector4 dragAcceleration = (dragForce / base.Ball.Mass) + gravityVector;
            Vector4 acceleration = liftAcceleration + dragAcceleration;

            // Velocity is updated first, and the displacement uses the new velocity plus ½·a·dt².
            Vector4 deltaVelocity = timeStep * acceleration;
            Vector4 newVelocity = velocity + deltaVelocity;

            velocity = newVelocity;

            Vector4 displacement = timeStep * velocity;
            Vector4 correction = acceleration * 0.5 * Math.Pow(timeStep, 2);
            Vector4 move = displacement + correction;

            move[2] = -move[2];

            position = position + move;

            double decay = 0;

            // Spin decay model: 1 applies a torque against the spin axis, scaled by spin ratio and
            // dynamic pressure, over MomentOfInertia; 2 multiplies spin by
            // exp(-0.00002·spinRatio); any other value leaves spin unchanged.
            switch ((int)settings[1])
            {
                case 1:
                    Vector4 currentAirVelocity = velocity + wind;
                    double spinTorque = -0.0125 * spinRatio * 0.5 * density * currentAirVelocity.Dot(currentAirVelocity) * Pi * Math.Pow(base.Ball.Diameter / 2.00, 2) * 2 * (base.Ball.Diameter / 2.00) / MomentOfInertia;

                    spin = spin + (spinTorque * timeStep * spinDirection);
                    break;
                case 2:
                    decay = 0.00002 * spinRatio;
                    spin = spin * Math.Exp(-decay);
                    break;
            }

            Samples[index].Time_seconds = time;
            // The integration here is in SI units, so positions and velocities are written as
            // they are.
            Samples[index].X_meters = position[0];
            Samples[index].Y_meters = position[1];
            Samples[index].Z_meters = position[2];

            Samples[index].Vx_mps = velocity[0];
            Samples[index].Vy_mps = velocity[1];
            Samples[index].Vz_mps = velocity[2];

            Samples[index].Index = index;
        }

        /// <summary>
        /// Dynamic pressure ½·ρ·V²/g: with ρ in lb/ft³, the division by g gives lbf/ft², so 0.0765
        /// at 220 ft/s is about 57.5.
        /// </summary>
        private double DynamicPressure(double density, double speed)
        {
            return 0.5 * density * speed * speed / StandardGravityImperial;
        }

        /// <summary>
        /// Spin ratio after a distance: spin decayed by exp(-0.5·10⁻⁵·distance/r), times r, over
        /// speed.
        /// </summary>
        private double SpinRatioAtDistance(double distance, double spin, double speed)
        {
            return spin * Math.Exp(-0.5 * Math.Pow(10, -5) * distance / (base.Ball.Diameter / 2.00)) * (base.Ball.Diameter / 2.00) / speed;
        }

        /// <summary>
        /// Lift coefficient P6·(P1 - P2·L² + P3·S^P4 + P5·ln S), where S is the spin ratio and L =
        /// ln(Re·10⁻⁵) with Re = d·V/ν in feet. d 0.14 ft, V 220 ft/s and ν 0.000156 give Re ≈
        /// 197,400 and L² ≈ 0.463. S must be positive for ln S.
        /// </summary>
        protected override double ComputeCoefficient(double spinRatio, double speed)
        {
            double reynoldsTerm = Math.Pow(Math.Log(base.Ball.Diameter / 2.0 * 2.0 * FeetPerMeter * speed / kinematicViscosity * Math.Pow(10, -5)), 2);

            return (base.Ball.LiftParameter1 - base.Ball.LiftParameter2 * reynoldsTerm + base.Ball.LiftParameter3 * Math.Pow(spinRatio, base.Ball.LiftParameter4) + base.Ball.LiftParameter5 * Math.Log(spinRatio)) * base.Ball.LiftParameter6;
        }

        /// <summary>
        /// Drag coefficient D1·(D2 - D3·S·ln S + D4·S²) in the spin ratio S; Derivatives uses it as
        /// the drag term.
        /// </summary>
        protected override double ComputeSpinFactor(double spinRatio)
        {
            return base.Ball.DragParameter1 * (base.Ball.DragParameter2 - base.Ball.DragParameter3 * spinRatio * Math.Log(spinRatio) + base.Ball.DragParameter4 * spinRatio * spinRatio);
        }

        /// <summary>
        /// Back and side spin combine into a total rate and an axis tilt in degrees: 2800 and 600
        /// rpm give about 2863.6 rpm and -12.1°, so positive side spin tilts the axis negative. The
        /// flight runs from the origin without roll, and its carry and total are not kept.
        /// </summary>
        private void RunSimulation()
        {
            double spin;
            double spinAxis;
            double carry;
            double total;

            spin = Math.Sqrt(Math.Pow(launch.BackSpinRPM, 2) + Math.Pow(launch.SideSpinRPM, 2));
            spinAxis = -Math.Atan2(launch.SideSpinRPM, launch.BackSpinRPM) * DegreesPerRadian;
            total = 0.0;
            carry = 0.0;

            this.RunFlight(0, 0, 0, launch.BallSpeedMPH, launch.LaunchAngleDeg, launch.AzimuthDeg, spin, spinAxis, false, ref carry, ref total);
        }

        /// <summary>
        /// Synchronous run: sets the sample limits and launch, fills Samples with fresh entries,
        /// runs the flight and returns the array RunFlight left, trimmed to the samples written.
        /// </summary>
        internal override PRIBEVIO.BallPosition[] Simulate(PRIBEVIO.BallLaunch ballLaunch, int sampleCount, double lowestHeight)
        {
            LowestHeight = lowestHeight;
            SampleCount = sampleCount;
            launch = ballLaunch;
            Samples = new PRIBEVIO.BallPosition[sampleCount];

            for (int i = 0; i < SampleCount; i++)
            {
                Samples[i] = new PRIBEVIO.BallPosition();
            }

            RunSimulation();

            return Samples;
        }

        /// <summary>
        /// Same setup as Simulate, but the flight runs on a new thread and this method returns at
        /// once. Samples is replaced when the worker finishes, and sampleIndex shows progress
        /// meanwhile. Calling either method again before then reassigns launch and Samples under
        /// the running flight.
        /// </summary>
        public void SimulateAsync(PRIBEVIO.BallLaunch ballLaunch, int sampleCount, double lowestHeight)
        {
            LowestHeight = lowestHeight;
            SampleCount = sampleCount;
            launch = ballLaunch;
            Samples = new PRIBEVIO.BallPosition[sampleCount];

            for (int i = 0; i < SampleCount; i++)
            {
                Samples[i] = new PRIBEVIO.BallPosition();
            }

            System.Threading.Thread worker = new System.Threading.Thread(RunSimulation) { Name = Localization.Culture.ad() };

            worker.Start();
        }
    }

    /// <summary>
    /// Mutable four-component vector for the bounce model. Arithmetic operators act on all four
    /// components and return new instances, except unary +, which returns the same instance. Dot,
    /// Cross, Length and Equals use only X, Y and Z.
    /// </summary>
    internal class Vector4
    {
        private double x;
        private double y;
        private double z;
        private double w;

        public double X
        {
            get
            {
                return x;
            }

            set
            {
                x = value;
            }
        }

        public double Y
        {
            get
            {
                return y;
            }

            set
            {
                y = value;
            }
        }

        public double Z
        {
            get
            {
                return z;
            }

            set
            {
                z = value;
            }
        }

        public double W
        {
            get
            {
                return w;
            }

            set
            {
                w = value;
            }
        }

        public Vector4(double x = 0, double y = 0, double z = 0, double w = 0)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public override bool Equals(object obj)
        {
            Vector4 other = (obj as Vector4);
            // Equality ignores W; null or a non-Vector4 makes other null, and is then unequal.
            return other != null && X == other.X && Y == other.Y && Z == other.Z;
        }

        public override int GetHashCode()
        {
            return (int)(X + Y + Z + W);
        }

        public double Dot(Vector4 other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        /// <summary>
        /// The result's W is 0.
        /// </summary>
        public Vector4 Cross(Vector4 other)
        {
            Vector4 result = new Vector4(0, 0, 0, 0);

            result.X = Y * other.Z - Z * other.Y;
            result.Y = Z * other.X - X * other.Z;
            result.Z = X * other.Y - Y * other.X;

            return result;
        }

        /// <summary>
        /// Indices 0, 1 and 2 map to X, Y and Z; any other index, including negatives, maps to W.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 2:
                        return Z;
                    case 1:
                        return Y;
                    case 0:
                        return X;
                    default:
                        return W;
                }
            }

            set
            {
                switch (index)
                {
                    case 0:
                        X = value;
                        break;
                    case 1:
                        Y = value;
                        break;
                    case 2:
                        Z = value;
                        break;
                    default:
                        W = value;
                        break;
                }
            }
        }

        public static Vector4 operator +(Vector4 a)
        {
            return a;
        }

        public static Vector4 operator -(Vector4 a)
        {
            return new Vector4(-a.X, -a.Y, -a.Z, -a.W);
        }

        public static Vector4 operator +(Vector4 a, Vector4 b)
        {
            Vector4 result = new Vector4(0, 0, 0, 0);

            for (int i = 0; i < 4; i++)
            {
                result[i] = a[i] + b[i];
            }

            return result;
        }

        /// <summary>
        /// Subtraction is computed as a + (-b), allocating twice.
        /// </summary>
        public static Vector4 operator -(Vector4 a, Vector4 b)
        {
            return a + -b;
        }

        public static Vector4 operator *(Vector4 a, double b)
        {
            Vector4 result = new Vector4(0, 0, 0, 0);

            for (int i = 0; i < 4; i++)
            {
                result[i] = a[i] * b;
            }

            return result;
        }

        public static Vector4 operator *(double a, Vector4 b)
        {
            return b * a;
        }

        public static Vector4 operator /(Vector4 a, double b)
        {
            return a * (1.0 / b);
        }

        public double SquaredLength()
        {
            return X * X + Y * Y + Z * Z;
        }

        public double Length()
        {
            return Math.Sqrt(SquaredLength());
        }

        /// <summary>
        /// Divides a copy by the three-component length, so W is scaled too: (3, 4, 0, 1) becomes
        /// (0.6, 0.8, 0, 0.2).
        /// </summary>
        public Vector4 Normalized()
        {
            Vector4 copy = new Vector4(0, 0, 0, 0);

            for (int i = 0; i < 4; i++)
            {
                copy[i] = this[i];
            }

            double length = Length();
            return copy / length;
        }
    }
}
