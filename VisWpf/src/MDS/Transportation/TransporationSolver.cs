/*
 * Base for transportation-problem solvers behind the Earth Mover's Distance between two
 * signatures. A subclass calls initializeDataStructures before Solve. That call builds the cost
 * matrix of Euclidean distances between centroids, the supply and demand weight vectors, and the
 * elimination flags. Solve returns a flow matrix, which ComputeEarthMoversDistance reduces to a
 * flow-weighted average cost. checkForAlgorithmCompletion tells a solver loop when to stop.
 */
using System;
using System.Linq;
using MatrixLibrary;
using VisWpf.Clustering.Signatures;

namespace VisWpf.MDS.Transportation
{
    internal abstract class TransporationSolver
    {
        /// <summary>
        /// Returns the Flow Matrix that minimizes the EMD problem under given constraints
        /// </summary>
        /// <returns>The Flow Matrix</returns>
        public abstract Matrix Solve();

        /// <summary>
        /// One flag per supply row and one per demand column; they are set by subclasses as lines
        /// are eliminated and read by checkForAlgorithmCompletion.
        /// </summary>
        protected bool[] eliminatedRows;
        protected bool[] eliminatedColumns;

        protected Signature signature1;
        internal Signature Signature1
        {
            get { return signature1; }
            set { signature1 = value; }
        }

        protected Signature signature2;
        internal Signature Signature2
        {
            get { return signature2; }
            set { signature2 = value; }
        }

        /// <summary>
        /// These three are assigned only in initializeDataStructures and stay null until it
        /// succeeds.
        /// </summary>
        private Matrix supplyVector;
        protected Matrix SupplyVector
        {
            get { return supplyVector; }
        }

        private Matrix demandVector;
        protected Matrix DemandVector
        {
            get { return demandVector; }
        }

        private Matrix costMatrix;
        protected Matrix CostMatrix
        {
            get { return costMatrix; }
        }

        public double ComputeEarthMoversDistance()
        {
            Matrix flowMatrix = this.Solve();
            // Example: flows 2 and 3 on costs 1 and 4 give (2 + 12) / 5 = 2.8. A total flow of
            // zero makes this 0/0, which is NaN for doubles.
            double distance = 0;
            double weight = 0;
            for (int row = 0; row < flowMatrix.NoRows; row++)
            {
                for (int column = 0; column < flowMatrix.NoCols; column++)
                {
                    distance += (flowMatrix[row, column] * CostMatrix[row, column]);
                    weight += flowMatrix[row, column];
                }
            }
            distance = distance / weight;
            return distance;
        }

        protected void initializeDataStructures(Signature signature1, Signature signature2)
        {
            // If either signature is null, nothing is initialized and the fields keep their
            // previous values.
            if (signature1 != null && signature2 != null)
            {
                // Supply and demand must balance exactly: the totals are compared with double
                // equality, and any difference throws.
                if (signature1.TotalWeight == signature2.TotalWeight)
                {
                    costMatrix = computeCostMatrix(signature1, signature2);
                    supplyVector = createWeightVector(signature1);
                    demandVector = createWeightVector(signature2);
                }
                else
                {
                    throw new NotImplementedException("Computation of Transporation problems with unequal supply and demand Vectors is not supported at the moment");
                }

                // The weight vectors are single columns, so NoRows is the number of signature
                // parts on each side.
                eliminatedRows = new bool[SupplyVector.NoRows];
                eliminatedColumns = new bool[DemandVector.NoRows];
            }
        }

        private static Matrix createWeightVector(Signature signature)
        {
            // A column vector whose entry i is the weight of signature part i.
            Matrix vector = new Matrix(signature.SignatureParts.Count, 1);
            for (int index = 0; index < signature.SignatureParts.Count; index++)
            {
                vector[index, 0] = signature.SignatureParts[index].Weight;
            }
            return vector;
        }

        /// <summary>
        /// Computes the ground distance between the signatures
        /// </summary>
        private static Matrix computeCostMatrix(Signature signature1, Signature signature2)
        {
            // Rows index parts of signature1 and columns index parts of signature2, matching the
            // supply and demand vectors.
            Matrix costMatrix = new Matrix(signature1.SignatureParts.Count, signature2.SignatureParts.Count);

            for (int i = 0; i < signature1.SignatureParts.Count; i++)
            {
                for (int j = 0; j < signature2.SignatureParts.Count; j++)
                {
                    costMatrix[i, j] = getEuclidianDistance(signature1.SignatureParts[i].SignatureCentroid, signature2.SignatureParts[j].SignatureCentroid);
                }
            }

            return costMatrix;
        }

        private static double getEuclidianDistance(double[] vector1, double[] vector2)
        {
            // Only the first three centroid components count; a shorter array throws
            // IndexOutOfRangeException.
            double firstDimension = Math.Pow((vector1[0] - vector2[0]), 2);
            double secondDimension = Math.Pow((vector1[1] - vector2[1]), 2);
            double thirdDimension = Math.Pow((vector1[2] - vector2[2]), 2);
            double groundDistance = Math.Sqrt(firstDimension + secondDimension + thirdDimension);
            return groundDistance;
        }

        protected bool checkForAlgorithmCompletion()
        {
            bool completed = true;
            foreach (bool isRowEliminated in eliminatedRows)
            {
                if (!isRowEliminated)
                {
                    completed = false;
                    break;
                }
            }

            bool completedHere = true;
            foreach (bool isColumnEliminated in eliminatedColumns)
            {
                if (!isColumnEliminated)
                {
                    completedHere = false;
                    break;
                }
            }

            // The result is true when every column is eliminated, or else when every row is. For
            // example, all rows eliminated with one column left returns true.
            if (!completedHere)
            {
                return completed;
            }
            else
            {
                return true;
            }
        }
    }
}
