/*
 * Two-dimensional double vector with arithmetic, dot product, tolerance comparison and formatting.
 * Every operator returns a new instance except unary +, which returns the same one.
 */
namespace PRIBEVIO
{
    public class Vector2
    {
        private double _x;
        private double _y;

        public double X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
            }
        }

        public double Y
        {
            get
            {
                return _y;
            }

            set
            {
                _y = value;
            }
        }

        public static readonly Vector2 Zero = new Vector2(0, 0);

        public static readonly Vector2 One = new Vector2(1, 1);

        public Vector2(double x = 0, double y = 0)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// major and minor read and write the same storage as X and Y.
        /// </summary>
        public double major
        {
            get
            {
                return X;
            }

            set
            {
                X = value;
            }
        }

        public double minor
        {
            get
            {
                return Y;
            }

            set
            {
                Y = value;
            }
        }

        public override bool Equals(object obj)
        {
            // obj that is null or not a Vector2 makes other null, and is then unequal.
            Vector2 other = obj as Vector2;
            return other != null && X == other.X && Y == other.Y;
        }

        /// <summary>
        /// Compares the squared distance with tol squared, avoiding a square root: the default
        /// 0.0001 allows a squared difference up to 10⁻⁸.
        /// </summary>
        public bool EqualsInTolerance(object obj,double tol = 0.0001)
        {
            Vector2 other = obj as Vector2;
            return (this - other).magnitude2() <= tol * tol;
        }

        /// <summary>
        /// Scalar form: true when |b - a| ≤ tol, so 1.00005 and 1.0 match at the default tolerance.
        /// </summary>
        public static bool EqualsInTolerance(double a, double b,double tol = 0.0001)
        {
            return System.Math.Abs(b - a) <= tol;
        }

        public override int GetHashCode()
        {
            return (int)(X + Y);
        }

        public double Dot(Vector2 other)
        {
            return X * other.X + Y * other.Y;
        }

        /// <summary>
        /// 0 selects X; any other index selects Y.
        /// </summary>
        public double this[int i]
        {
            get
            {
                if (i == 0)
                {
                    return X;
                }
                else
                {
                    return Y;
                }
            }

            set
            {
                if (i == 0)
                {
                    X = value;
                }
                else
                {
                    Y = value;
                }
            }
        }

        public static Vector2 operator +(Vector2 a)
        {
            return a;
        }

        public static Vector2 operator -(Vector2 a)
        {
            return new Vector2(-a.X, -a.Y);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator *(Vector2 a, double b)
        {
            return new Vector2(a.X * b, a.Y * b);
        }

        public static Vector2 operator *(double b, Vector2 a)
        {
            return new Vector2(a.X * b, a.Y * b);
        }

        public static Vector2 operator /(Vector2 a, double b)
        {
            return a * (1.0 / b);
        }

        public double magnitude2()
        {
            return X * X + Y * Y;
        }

        public double magnitude()
        {
            return System.Math.Sqrt(magnitude2());
        }

        /// <summary>
        /// Returns a new unit-length vector: (3, 4) gives (0.6, 0.8).
        /// </summary>
        public Vector2 normalize()
        {
            return this / magnitude();
        }

        /// <summary>
        /// Turns the vector 90° clockwise: (1, 0) becomes (0, -1).
        /// </summary>
        public Vector2 perpendicular()
        {
            return new Vector2(Y, -X);
        }

        public override string ToString()
        {
            return string.Format(Localization.Culture.aA(), this.X, this.Y);
        }

        public string ToStringYards()
        {
            return this.ToString(Localization.Culture.aa(), Convert.MeterToYard);
        }

        public string ToStringFeet()
        {
            return this.ToString(Localization.Culture.aB(), Convert.MeterToFoot);
        }

        /// <summary>
        /// X and Y are multiplied by convert before formatting, with units passed as the third
        /// argument; the default of 1 prints them unscaled. ToStringYards and ToStringFeet pass
        /// Convert.MeterToYard and Convert.MeterToFoot.
        /// </summary>
        public string ToString(string units, double convert = 1)
        {
            return string.Format(Localization.Culture.ab(), this.X * convert, this.Y * convert, units);
        }
    }
}
