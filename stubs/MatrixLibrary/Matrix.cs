// Stand-in for MatrixLibrary's Matrix, which no package registry serves: a dense matrix of
// doubles with only the members that Image Cloud calls.

namespace MatrixLibrary
{
    public class Matrix
    {
        private double[,] values;

        /// <summary>
        /// A rows x cols matrix filled with zeros.
        /// </summary>
        public Matrix(int rows, int cols)
        {
            values = new double[rows, cols];
        }

        public int NoRows
        {
            get { return values.GetLength(0); }
        }

        public int NoCols
        {
            get { return values.GetLength(1); }
        }

        public double this[int row, int col]
        {
            get { return values[row, col]; }
            set { values[row, col] = value; }
        }

        /// <summary>
        /// The matrix product left x right.
        /// </summary>
        public static Matrix Multiply(Matrix left, Matrix right)
        {
            Matrix product = new Matrix(left.NoRows, right.NoCols);
            for (int row = 0; row < left.NoRows; row++)
            {
                for (int col = 0; col < right.NoCols; col++)
                {
                    double sum = 0;
                    for (int k = 0; k < left.NoCols; k++)
                    {
                        sum += left[row, k] * right[k, col];
                    }
                    product[row, col] = sum;
                }
            }
            return product;
        }
    }
}
