/*
 * Holds a 4×4 matrix as four row vectors and offers row access, row-wise equality, a transpose and
 * two products. Both products use only the first three rows; the fourth row never enters a
 * product. Rows are Vector4 references, so a write through this[row][column] changes the row
 * object in place.
 */
namespace BallModels
{
    internal class Matrix4
    {
        private Vector4[] rows = null;

        public Vector4[] Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }

        /// <summary>
        /// Any row left null becomes the matching identity row, so new Matrix4() is the identity
        /// matrix.
        /// </summary>
        public Matrix4(Vector4 i = null, Vector4 j = null, Vector4 k = null, Vector4 l = null)
        {
            if (i == null)
            {
                i = new Vector4(1.0, 0.0, 0.0, 0.0);
            }
            if (j == null)
            {
                j = new Vector4(0.0, 1.0, 0.0, 0.0);
            }
            if (k == null)
            {
                k = new Vector4(0.0, 0.0, 1.0, 0.0);
            }
            if (l == null)
            {
                l = new Vector4(0.0, 0.0, 0.0, 1.0);
            }
            Rows = new Vector4[4];
            Rows[0] = i;
            Rows[1] = j;
            Rows[2] = k;
            Rows[3] = l;
        }

        /// <summary>
        /// Compares the four rows pairwise with Vector4's == operator; a null argument or one that
        /// is not a Matrix4 gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Matrix4 other = obj as Matrix4;
            if (other == null)
            {
                return false;
            }
            if (Rows[0] == other.Rows[0] && Rows[1] == other.Rows[1] && Rows[2] == other.Rows[2])
            {
                return Rows[3] == other.Rows[3];
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the four row hashes with XOR.
            return Rows[0].GetHashCode() ^ Rows[1].GetHashCode() ^ Rows[2].GetHashCode() ^ Rows[3].GetHashCode();
        }

        public Vector4 this[int i]
        {
            get
            {
                return Rows[i];
            }
            set
            {
                Rows[i] = value;
            }
        }

        /// <summary>
        /// Each of X, Y and Z is the sum, over all four components, of one of the first three rows
        /// times the vector. The fourth row is not read, and W is copied from the input vector.
        /// </summary>
        public static Vector4 operator *(Matrix4 matrix, Vector4 vector)
        {
            Vector4 result = new Vector4(0.0, 0.0, 0.0, 0.0);
            for (int i = 0; i < 4; i++)
            {
                result.X = result.X + matrix[0][i] * vector[i];
                result.Y = result.Y + matrix[1][i] * vector[i];
                result.Z = result.Z + matrix[2][i] * vector[i];
            }
            result.W = vector.W;
            return result;
        }

        /// <summary>
        /// Multiplies only the upper-left 3×3 blocks. Column 3 and row 3 of the result keep the
        /// identity values from new Matrix4, whatever m1 and m2 hold there.
        /// </summary>
        public static Matrix4 operator *(Matrix4 m1, Matrix4 m2)
        {
            Matrix4 result = new Matrix4(null, null, null, null);
            for (int row = 0; row <= 2; row++)
            {
                for (int column = 0; column <= 2; column++)
                {
                    double sum = 0.0;
                    for (int k = 0; k <= 2; k++)
                    {
                        sum += m1[row][k] * m2[k][column];
                    }
                    // This writes into a row object of result, which works because Vector4 is a
                    // reference type.
                    result[row][column] = sum;
                }
            }
            return result;
        }

        /// <summary>
        /// Full 4×4 transpose into a fresh matrix; this matrix is left unchanged.
        /// </summary>
        public Matrix4 Transposed()
        {
            Matrix4 result = new Matrix4(null, null, null, null);
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    result[column][row] = this[row][column];
                }
            }
            return result;
        }
    }
}
