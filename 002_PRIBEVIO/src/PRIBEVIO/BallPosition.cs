/*
 * Carries one sample of ball state: time, three position and three velocity components, spin and a
 * sequence index, all doubles. The arithmetic operators act field by field and always return a new
 * object, which lets the trajectory solver interpolate with before * (1 - f) + after * f. The
 * magnitude methods read only the position part or only the velocity part. The two copy methods
 * produce independent objects, optionally converting distances to yards and speeds to miles per
 * hour.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace PRIBEVIO
{
    //**********************************************************
    // class to hold position data
    //**********************************************************
    public class BallPosition
    {
        private double _time;
        private double _xPosition;
        private double _yPosition;
        private double _zPosition;
        private double _xSpeed;
        private double _ySpeed;
        private double _zSpeed;
        private double _spin;
        /// <summary>
        /// Stored as a double, so the operators scale and sum it like every other field.
        /// </summary>
        private double _index;

        public double Time_seconds
        {
            get { return _time; }
            set { _time = value; }
        }
        
        public double X_meters
        {
            get { return _xPosition; }
            set { _xPosition = value; }
        }
        public double Y_meters
        {
            get { return _yPosition; }
            set { _yPosition = value; }
        }
        public double Z_meters
        {
            get { return _zPosition; }
            set { _zPosition = value; }
        }
        public double Vx_mps
        {
            get { return _xSpeed; }
            set { _xSpeed = value; }
        }
        public double Vy_mps
        {
            get { return _ySpeed; }
            set { _ySpeed = value; }
        }
        public double Vz_mps
        {
            get { return _zSpeed; }
            set { _zSpeed = value; }
        }
        public double Spin_revminute { get { return _spin; }set { _spin = value; } }
        public double Index { get { return _index; } set { _index = value; } 
        }
        //get default values
        public BallPosition()
        {
            Time_seconds = 0.0;
            X_meters = 0.0;
            Y_meters = 0.0;
            Z_meters = 0.0;
            Vx_mps = 0.0;
            Vy_mps = 0.0;
            Vz_mps = 0.0;
            Spin_revminute = 0.0;
            Index = 0.0;
        }
        //copy constructor
        public BallPosition(BallPosition p)
        {
            Time_seconds = p.Time_seconds;
            X_meters = p.X_meters;
            Y_meters = p.Y_meters;
            Z_meters = p.Z_meters;
            Vx_mps = p.Vx_mps;
            Vy_mps = p.Vy_mps;
            Vz_mps = p.Vz_mps;
            Spin_revminute = p.Spin_revminute;
            Index = p.Index;
        }


        //multiply allparams by a constant for changing units
        public static BallPosition operator *(BallPosition a, double b)
        {
            // Swaps the operands and delegates to the double-first overload, so both orders give
            // the same result.
            return b * a;
        }
        /// <summary>
        /// Time_seconds and Index are scaled as well, so multiplying by 0.5 halves the time along
        /// with the position.
        /// </summary>
        public static BallPosition operator *(double a, BallPosition b)
        {
            BallPosition y = new BallPosition();
            y.Time_seconds = a * b.Time_seconds;
            y.X_meters = a * b.X_meters;
            y.Y_meters = a * b.Y_meters;
            y.Z_meters = a * b.Z_meters;
            y.Vx_mps = a * b.Vx_mps;
            y.Vy_mps = a * b.Vy_mps;
            y.Vz_mps = a * b.Vz_mps;
            y.Spin_revminute = a * b.Spin_revminute;

            y.Index = a * b.Index;
            return y;
        }


        //used for quick adding or subtracting of elements

        public static BallPosition operator +(BallPosition a, BallPosition b)
        {
            // Adds all nine fields pairwise, so adding two samples also adds their times and
            // indices. In an interpolation the weights sum to one, so 0.3 of index 2 plus 0.7 of
            // index 3 gives 2.7.
            BallPosition y = new BallPosition();
            y.Time_seconds = a.Time_seconds + b.Time_seconds;
            y.X_meters = a.X_meters + b.X_meters;
            y.Y_meters = a.Y_meters + b.Y_meters;
            y.Z_meters = a.Z_meters + b.Z_meters;
            y.Vx_mps = a.Vx_mps + b.Vx_mps;
            y.Vy_mps = a.Vy_mps + b.Vy_mps;
            y.Vz_mps = a.Vz_mps + b.Vz_mps;
            y.Spin_revminute = a.Spin_revminute + b.Spin_revminute;

            y.Index = a.Index + b.Index;
            return y;
        }
        public static BallPosition operator -(BallPosition a, BallPosition b)
        {
            // The difference of two samples has a time equal to the interval between them.
            BallPosition y = new BallPosition();
            y.Time_seconds = a.Time_seconds - b.Time_seconds;
            y.X_meters = a.X_meters - b.X_meters;
            y.Y_meters = a.Y_meters - b.Y_meters;
            y.Z_meters = a.Z_meters - b.Z_meters;
            y.Vx_mps = a.Vx_mps - b.Vx_mps;
            y.Vy_mps = a.Vy_mps - b.Vy_mps;
            y.Vz_mps = a.Vz_mps - b.Vz_mps;
            y.Spin_revminute = a.Spin_revminute - b.Spin_revminute;

            y.Index = a.Index - b.Index;
            return y;
        }
        //used to find either total magnitude or along axis
        public double Magnitude()
        {
            // Distance from the origin using only X, Y and Z: for (3, 4, 0) it gives 5.
            return Math.Sqrt(X_meters * X_meters + Y_meters * Y_meters + Z_meters * Z_meters);
        }
        /// <summary>
        /// Each of these drops one axis, so MagnitudeXY of (3, 4, 12) is 5 while Magnitude is 13.
        /// </summary>
        public double MagnitudeXY()
        {
            return Math.Sqrt(X_meters * X_meters + Y_meters * Y_meters);
        }
        public double MagnitudeYZ()
        {
            return Math.Sqrt(Y_meters * Y_meters + Z_meters * Z_meters);
        }
        public double MagnitudeXZ()
        {
            return Math.Sqrt(X_meters * X_meters + Z_meters * Z_meters);
        }

        // used to find the Speed or velocity when called
        public double VMagnitude()
        {
            // Speed from the three velocity components only. Positions and spin take no part.
            return Math.Sqrt(Math.Pow(Vx_mps, 2.0) + Math.Pow(Vy_mps, 2.0) + Math.Pow(Vz_mps, 2.0));
        }
        public double VXYMagnitude()
        {
            // Returns exactly what VMagnitudeXY does.
            return VMagnitudeXY();
        }
        public double VMagnitudeXY()
        {
            return Math.Sqrt(Math.Pow(Vx_mps, 2.0) + Math.Pow(Vy_mps, 2.0));
        }



        // toString() method for quick logging
        public override string ToString()
        {
            // Position, velocity and spin show at most three decimals through 0.###, while Index
            // and Time_seconds print with default formatting.
            return string.Format("{0}. t:{1}, [({2:0.###}, {3:0.###}, {4:0.###})m, ({5:0.###}, {6:0.###}, {7:0.###})m/s, {8:0.###} RPM]", Index, Time_seconds, X_meters, Y_meters, Z_meters, Vx_mps, Vy_mps, Vz_mps, Spin_revminute);
        }
        //converts units from default metric to imperial, meters to yards and m/s to mph
        public BallPosition DeepCopyUnits(bool toImperial = false)
        {
            // Inside this namespace, Convert resolves to PRIBEVIO.Convert, not System.Convert. For
            // example, 10 m becomes about 10.936 yd.
            double toMeasureDist = toImperial ? Convert.MeterToYard : 1.0;
            // With toImperial false both factors are 1.0 and the result is a plain copy. When it
            // is true, 10 m/s becomes about 22.37 mph. Time, spin and Index are never converted.
            double toMeasureSpeed = toImperial ? Convert.MeterPerSecondToMilePerHour : 1.0;
            return new BallPosition()
            {
                Time_seconds = Time_seconds,
                X_meters = X_meters * toMeasureDist,
                Y_meters = Y_meters * toMeasureDist,
                Z_meters = Z_meters * toMeasureDist,
                Vx_mps = Vx_mps * toMeasureSpeed,
                Vy_mps = Vy_mps * toMeasureSpeed,
                Vz_mps = Vz_mps * toMeasureSpeed,
                Spin_revminute = Spin_revminute,
                Index = Index
            };
        }

        //converts and rounds. Not really needed, but can be used if we want to only display
        // a certain number of decimals for ease of use
        public BallPosition DeepCopyRoundedUnits(int decimals = 2, bool toImperial = false)
        {
            BallPosition newPosition = new BallPosition();
            double toMeasureDist = toImperial ? Convert.MeterToYard : 1.0;
            double toMeasureSpeed = toImperial ? Convert.MeterPerSecondToMilePerHour : 1.0;
            // Math.Round accepts decimals from 0 to 15 and by default rounds midpoints to the even
            // digit. For example, 12.3456 m with toImperial becomes 13.50131 yd, which is stored
            // as 13.5.
            newPosition.Time_seconds = Math.Round(Time_seconds, decimals);
            newPosition.X_meters = Math.Round(X_meters * toMeasureDist, decimals);
            newPosition.Y_meters = Math.Round(Y_meters * toMeasureDist, decimals);
            newPosition.Z_meters = Math.Round(Z_meters * toMeasureDist, decimals);
            newPosition.Vx_mps = Math.Round(Vx_mps * toMeasureSpeed, decimals);
            newPosition.Vy_mps = Math.Round(Vy_mps * toMeasureSpeed, decimals);
            newPosition.Vz_mps = Math.Round(Vz_mps * toMeasureSpeed, decimals);
            newPosition.Spin_revminute = Math.Round(Spin_revminute, decimals);
            // Index is copied without rounding.
            newPosition.Index = Index;
            return newPosition;
        }
    }
    
}
