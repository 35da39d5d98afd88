/*
 * Holds the state and shared physics helpers for a ball-flight solver, with the simulation step
 * left to subclasses through Simulate and the two coefficient methods. PositionAt treats Samples
 * as positions spaced TimeStep seconds apart and blends neighbouring entries, and DistanceToTarget
 * measures from the first sample to TargetPosition. AirDensity and AirViscosity derive air
 * properties from the FlightEnvironment given to the constructor. CrossSectionArea uses the
 * BallParameters given with it, so both must be supplied before these members are used.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace BallModels {
    internal abstract class TrajectorySolver
	{
		// array of positions
		protected volatile PRIBEVIO.BallPosition[] Samples;
		// maximum columns to calculate
		protected int SampleCount = 0;
        // environment conditions used for the flight
        protected PRIBEVIO.FlightEnvironment Environment = new PRIBEVIO.FlightEnvironment(0.0, 0.0, 80.0, 14.696, 70.0);
		
		protected PRIBEVIO.BallPosition InitialPosition = new PRIBEVIO.BallPosition();
		
		protected PRIBEVIO.BallPosition TargetPosition = new PRIBEVIO.BallPosition();
		protected double LowestHeight = -100.0;
		
		private BallParameters ball = null;

        /// <summary>
        /// These match the factors in PRIBEVIO.Convert, apart from the last digits of the foot and
        /// yard ones.
        /// </summary>
        internal const double Gravity = 9.80665;
		internal const double MphToMps = 0.44704;
		internal const double MpsToMph = 2.2369362920544025;
		internal const double YardToMeter = 0.9144;
		internal const double MeterToYard = 1.0936132983377078;
		internal const double FootToMeter = 0.3048;
		internal const double MeterToFoot = 3.280839895013123;
		/// <summary>
		/// Spacing in seconds that PositionAt assumes between consecutive entries of Samples.
		/// </summary>
		internal const double TimeStep = 0.01;

		protected abstract double ComputeCoefficient(double x, double y);

		protected abstract double ComputeSpinFactor(double spinRatio);

		internal abstract PRIBEVIO.BallPosition[] Simulate(PRIBEVIO.BallLaunch launch, int sampleCount, double lowestHeight);

		protected TrajectorySolver(PRIBEVIO.FlightEnvironment environment, BallParameters ballParameters)
		{
			// Both objects are kept by reference and replace the field default environment. The
			// air and area helpers read them on each call, so later changes to the passed objects
			// show up in their results.
			this.Environment = environment;
			this.Ball = ballParameters;
		}

		// interpolated position at the given time
		public PRIBEVIO.BallPosition PositionAt(double time)
		{
			// For example, time 0.237 gives index 23 and fraction 0.7, so the result is 0.3 of sample 23
			// plus 0.7 of sample 24.
			double steps = time / TimeStep;
			// The cast truncates, so the lower neighbour is the sample at or just before the
			// requested time.
			int index = (int)steps;
			double fraction = steps - index;
			if (this.Samples == null || this.Samples.Length == 0)
			{
				return new PRIBEVIO.BallPosition();
			}
			// Times past the last sample clamp to it, and the next check then returns that sample
			// unblended, so the ball holds its final position.
			if (index >= this.Samples.Length)
			{
				index = this.Samples.Length - 1;
			}
			// Sanitize writes into the stored sample object itself, so the array entry also loses
			// its non-finite values.
			PRIBEVIO.BallPosition before = this.Sanitize(this.Samples[index]);
			if (index + 1 >= this.Samples.Length)
			{
				return before;
			}
			PRIBEVIO.BallPosition after = this.Sanitize(this.Samples[index + 1]);
			// Every field is blended, Time_seconds and Index included, through BallPosition's
			// operators, each of which returns a new object.
			return before * (1.0 - fraction) + after * fraction;
		}

		/// <summary>
		/// Replaces each NaN or infinite component with zero, one field at a time, so a single bad
		/// value cannot turn the whole blend in PositionAt into NaN. Index is not checked.
		/// </summary>
		private PRIBEVIO.BallPosition Sanitize(PRIBEVIO.BallPosition position)
		{
			if (double.IsNaN(position.X_meters) || double.IsInfinity(position.X_meters))
			{
				position.X_meters = 0.0;
			}
			if (double.IsNaN(position.Y_meters) || double.IsInfinity(position.Y_meters))
			{
				position.Y_meters = 0.0;
			}
			if (double.IsNaN(position.Z_meters) || double.IsInfinity(position.Z_meters))
			{
				position.Z_meters = 0.0;
			}
			if (double.IsNaN(position.Vx_mps) || double.IsInfinity(position.Vx_mps))
			{
				position.Vx_mps = 0.0;
			}
			if (double.IsNaN(position.Vy_mps) || double.IsInfinity(position.Vy_mps))
			{
				position.Vy_mps = 0.0;
			}
			if (double.IsNaN(position.Vz_mps) || double.IsInfinity(position.Vz_mps))
			{
				position.Vz_mps = 0.0;
			}
			if (double.IsNaN(position.Spin_revminute) || double.IsInfinity(position.Spin_revminute))
			{
				position.Spin_revminute = 0.0;
			}
			if (double.IsNaN(position.Time_seconds) || double.IsInfinity(position.Time_seconds))
			{
				position.Time_seconds = 0.0;
			}
			return position;
		}

		public PRIBEVIO.BallPosition[] GetSamples()
		{
			// Returns the live array rather than a copy, so callers see, and can alter, the same
			// samples that PositionAt reads.
			return this.Samples;
		}

		// air viscosity interpolated from the temperature table
		protected internal double AirViscosity()
		{
			double[] temperatures = new double[]{-50.0, 0.0, 20.0, 40.0, 60.0, 80.0, 100.0};
			double[] viscosities = new double[]{9.55, 13.3, 15.11, 16.97, 18.9, 20.94, 23.06};
			double celsius = (this.Environment.AirTempF_ - 32.0) * 5.0 / 9.0;
			int segment = 0;
			// The loop stops at the second-to-last entry at most, so every segment has an upper
			// neighbour. Below -50 C the fraction goes negative and above 100 C it exceeds one,
			// which extends the end segments. At 80 F (about 26.67 C) it stops at segment 2 (20 to
			// 40 C) with a fraction of 0.333, giving 15.73, which is scaled to 1.573e-5.
			while (segment + 1 < temperatures.Length && temperatures[segment + 1] < celsius)
			{
				segment++;
			}
			double fraction = (celsius - temperatures[segment]) / (temperatures[segment + 1] - temperatures[segment]);
			return (fraction * viscosities[segment + 1] + (1.0 - fraction) * viscosities[segment]) * 1E-05;
		}
		
		// air density from temperature, pressure and humidity
		protected double AirDensity()
		{
			double gasConstant = 8.314;
			double kelvin = (this.Environment.AirTempF_ + 459.67) * 5.0 / 9.0;
			// Psi to pascals: 14.696 psi gives about 101325 Pa.
			double pressure = this.Environment.AirPressurePsi_ * 6894.76;
			double dryAirMolarMass = 0.028964;
			double vapourMolarMass = 0.018016;
			double relativeHumidity = this.Environment.HumidityPCNT_ / 100.0;
			double celsius = (this.Environment.AirTempF_ - 32.0) * 5.0 / 9.0;
			// Saturation pressure in hectopascals from an exponential fit in Celsius, multiplied
			// by 100 for pascals. At 26.67 C it is about 3497 Pa, so 70 percent humidity gives
			// about 2448 Pa, and the density comes out near 1.167.
			double saturationPressure = 6.1078 * Math.Pow(10.0, 7.5 * celsius / (celsius + 237.3)) * 100.0;
			double vapourPressure = relativeHumidity * saturationPressure;
			// Density follows the ideal gas law, using the molar masses of dry air and
			// water vapour with R = 8.314; dry air has the pressure left after the vapour's.
			double weightedPressure = (pressure - vapourPressure) * dryAirMolarMass + vapourPressure * vapourMolarMass;
			return weightedPressure / (gasConstant * kelvin);
		}
		
		internal virtual PRIBEVIO.BallPosition GetInitialPosition()
		{
			return this.InitialPosition;
		}

		// distance between the first position and the target
		internal virtual double DistanceToTarget()
		{
			// Returns zero when there are no samples or either end point is missing.
			if (this.Samples == null || this.Samples.Length == 0 || this.Samples[0] == null || this.TargetPosition == null)
			{
				return 0.0;
			}
			Vector4 start = new Vector4(this.Samples[0].X_meters, this.Samples[0].Y_meters, this.Samples[0].Z_meters, 0.0);
			Vector4 target = new Vector4(this.TargetPosition.X_meters, this.TargetPosition.Y_meters, this.TargetPosition.Z_meters, 0.0);
			return (start - target).Length();
		}

		public double CrossSectionArea
		{
			// Area of a circle of the ball's diameter: 0.042672 gives about 0.001430.
			get { return Math.PI * Math.Pow(this.Ball.Diameter / 2.0, 2.0); }
		}
		
        protected BallParameters Ball
		{
			get { return this.ball; }
			set { this.ball = value; }
		}
	}
}
