/*
 * Mutable three-component double vector used for trajectory logging and descent-angle math. Every
 * arithmetic operator returns a new instance, but Normalize can return the shared Origin or NaN
 * objects, whose public fields remain writable. GetDescentAngle normalizes with throwing enabled,
 * so its behaviour depends on MinMagnitude.
 */
using System;
using Logging = PRIBEVIO.DeviceAPI;

namespace PRIBEVIO
{
    public class Vector3d
    {
        public double x;

        public double y;

        public double z;

        private const string _E_CANNOT_NORMALIZE_ZERO_MAGNITUDE_VECTOR = "Normalize ERROR Cannot normalize zero magnitude vector";

        private const string _E_CANNOT_NORMALIZE_NAN_MAGNITUDE_VECTOR = "Normalize ERROR Cannot normalize NaN magnitude vector";

        /// <summary>
        /// Public and static, so changing it shifts the zero-vector threshold for every Normalize
        /// call.
        /// </summary>
        public static double MinMagnitude = 0.0001;

        public static readonly Vector3d Origin = new Vector3d(0.0, 0.0, 0.0);

        public static readonly Vector3d XAxis = new Vector3d(1.0, 0.0, 0.0);

        public static readonly Vector3d YAxis = new Vector3d(0.0, 1.0, 0.0);

        public static readonly Vector3d ZAxis = new Vector3d(0.0, 0.0, 1.0);

        public static readonly Vector3d NaN = new Vector3d(double.NaN, double.NaN, double.NaN);

        public Vector3d()
        {
        }

        /// <summary>
        /// new Vector3d() with no arguments resolves to the parameterless constructor, which leaves
        /// all three components at 0.
        /// </summary>
        public Vector3d(double xParam = 0.0, double yParam = 0.0, double zParam = 0.0)
        {
            x = xParam;
            y = yParam;
            z = zParam;
        }

        public Vector3d(Vector3d v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        /// <summary>
        /// Maps Z_meters to x, X_meters to y and Y_meters to z, so z holds the vertical height.
        /// </summary>
        public Vector3d(BallPosition p1)
        {
            x = p1.Z_meters;
            y = p1.X_meters;
            z = p1.Y_meters;
        }

        public double MagnitudeSquared => x * x + y * y + z * z;

        public double Magnitude => Math.Sqrt(MagnitudeSquared);

        /// <summary>
        /// A magnitude below MinMagnitude throws or returns the shared Origin. The NaN test comes
        /// second because NaN &lt; MinMagnitude is false, so NaN passes the first check. Otherwise
        /// every component is scaled by 1/magnitude; for example, (3, 0, 4) gives (0.6, 0, 0.8).
        /// </summary>
        public static Vector3d Normalize(Vector3d v1, bool throwException = false)
        {
            double magnitude = v1.Magnitude;
            if (magnitude < MinMagnitude)
            {
                if (throwException)
                {
                    throw new Exception(_E_CANNOT_NORMALIZE_ZERO_MAGNITUDE_VECTOR);
                }
                // The shared instance itself is returned, so writing to its fields changes Origin
                // everywhere.
                return Origin;
            }
            if (double.IsNaN(magnitude))
            {
                if (throwException)
                {
                    throw new Exception(_E_CANNOT_NORMALIZE_NAN_MAGNITUDE_VECTOR);
                }
                return NaN;
            }
            magnitude = 1.0 / magnitude;
            return new Vector3d(v1.x * magnitude, v1.y * magnitude, v1.z * magnitude);
        }

        public Vector3d Normalize(bool throwException = false)
        {
            return Normalize(this, throwException);
        }

        public static Vector3d operator +(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
        }

        public static Vector3d operator +(Vector3d v1)
        {
            return new Vector3d(v1.x, v1.y, v1.z);
        }

        public static Vector3d operator -(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
        }

        public static Vector3d operator -(Vector3d v1)
        {
            return new Vector3d(0.0 - v1.x, 0.0 - v1.y, 0.0 - v1.z);
        }

        public static Vector3d operator *(Vector3d v1, double scale)
        {
            return new Vector3d(v1.x * scale, v1.y * scale, v1.z * scale);
        }

        public static Vector3d operator *(double scale, Vector3d v1)
        {
            return v1 * scale;
        }

        public static Vector3d operator /(Vector3d v1, double scale)
        {
            return new Vector3d(v1.x / scale, v1.y / scale, v1.z / scale);
        }

        public static double DotProduct(Vector3d v1, Vector3d v2)
        {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
        }

        public double DotProduct(Vector3d v2)
        {
            return DotProduct(this, v2);
        }

        /// <summary>
        /// Standard right-handed cross product; for example, XAxis × YAxis gives (0, 0, 1).
        /// </summary>
        public static Vector3d CrossProduct(Vector3d v1, Vector3d v2)
        {
            return new Vector3d {
                x = v1.y * v2.z - v1.z * v2.y,
                y = v1.z * v2.x - v1.x * v2.z,
                z = v1.x * v2.y - v1.y * v2.x
            };
        }

        public Vector3d CrossProduct(Vector3d v2)
        {
            return CrossProduct(this, v2);
        }

        /// <summary>
        /// True when any one of the three components is NaN.
        /// </summary>
        public static bool IsNaN(Vector3d v1)
        {
            if (!double.IsNaN(v1.x) && !double.IsNaN(v1.y))
            {
                return double.IsNaN(v1.z);
            }
            return true;
        }

        public bool IsNaN()
        {
            return IsNaN(this);
        }

        /// <summary>
        /// Descent angle of the segment from p1 to p2; identical points give a zero vector, which
        /// throws.
        /// </summary>
        public static double GetDescentAngle(Vector3d p1, Vector3d p2, bool logit = false)
        {
            return GetDescentAngle(p2 - p1, logit);
        }

        /// <summary>
        /// Angle between v and its horizontal part, 0–90°. E.g. (3,0,−4) gives atan2(0.8, 0.6) ≈
        /// 53.13°. A straight-up vector has a zero horizontal part that normalizes to Origin,
        /// giving atan2(1,0) = 90°. A vector shorter than MinMagnitude throws.
        /// </summary>
        public static double GetDescentAngle(Vector3d v, bool logit = false)
        {
            Vector3d direction = v.Normalize(true);
            Vector3d horizontal = new Vector3d(v.x, v.y, 0.0);
            horizontal = horizontal.Normalize();
            double cosine = direction.DotProduct(horizontal);
            // |direction × horizontal| equals |direction.z| whenever horizontal is a unit vector;
            // |direction.z| stays right when horizontal is Origin.
            double angle = Math.Atan2(Math.Abs(direction.z), cosine);
            angle = angle * 180.0 / Math.PI;
            if (logit)
            {
                Logging.LogAlways($"GetDescentAngle({v}) = {angle}", false, false, false, FlightEquation.LogTag);
            }
            return angle;
        }

        public override string ToString()
        {
            // Formats as "(x,y,z)" using the current culture's number format.
            return $"({x},{y},{z})";
        }
    }
}
