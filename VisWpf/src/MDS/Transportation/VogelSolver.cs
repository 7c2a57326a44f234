/*
 * Builds an initial transportation flow with Vogel's approximation. Each round computes, for every
 * open row and column, the gap between its two smallest open costs. It takes the line with the
 * largest gap, ships as much as possible through that line's cheapest open cell, and closes a row
 * or column. Supply, demand, costs, signatures and the elimination flags come from the base
 * solver. initializeDataStructures runs first, and Solve then consumes SupplyVector and
 * DemandVector in place. The returned matrix holds each chosen cell's flow, with zeros elsewhere.
 */
using MatrixLibrary;
using VisWpf.MDS.Transportation;

namespace VisWpf.MDS.Transportation
{
    class VogelSolver : TransporationSolver
    {
        /// <summary>
        /// Serves as an infinity sentinel: costs at or above it are never picked as minima, and a
        /// line with a single open cell gets a penalty near this value, so it is chosen early.
        /// </summary>
        private const double resetValue = 999999;
        private Matrix riVector;
        private Matrix cjVector;

        public override Matrix Solve()
        {
            initializeDataStructures(signature1, signature2);

            Matrix flow = new Matrix(CostMatrix.NoRows, CostMatrix.NoCols);

            // Each round closes at least the row or column of the chosen cell, so a cell is never
            // selected twice.
            while (!checkForAlgorithmCompletion())
            {
                computeRiCjVectors();

                // find max value in either Rvec or CVec
                bool rowMax = false;
                // Starting at −1 lets any non-negative penalty win. Rows are scanned first with a
                // strict comparison, so on ties the lowest-index row beats any column.
                double max = -1;
                int j = -1;

                // find max value in Rvec
                for (int i = 0; i < riVector.NoRows; i++)
                {
                    if (riVector[i, 0] > max && !eliminatedRows[i])
                    {
                        max = riVector[i, 0];
                        j = i;
                        rowMax = true;
                    }
                }

                // find max value in CVec
                for (int i = 0; i < cjVector.NoRows; i++)
                {
                    if (cjVector[i, 0] > max && !eliminatedColumns[i])
                    {
                        max = cjVector[i, 0];
                        j = i;
                        rowMax = false;
                    }
                }

                // find minimum cost element in the row/column corresponding to max value
                double minCost = resetValue;
                int selectedRow = -1;
                int selectedColumn = -1;

                if (rowMax)
                {
                    for (int i = 0; i < CostMatrix.NoCols; i++)
                    {
                        if (minCost > CostMatrix[j, i] && !eliminatedColumns[i])
                        {
                            minCost = CostMatrix[j, i];
                            selectedColumn = i;
                            selectedRow = j;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < CostMatrix.NoRows; i++)
                    {
                        if (minCost > CostMatrix[i, j] && !eliminatedRows[i])
                        {
                            minCost = CostMatrix[i, j];
                            selectedRow = i;
                            selectedColumn = j;
                        }
                    }
                }
                double flowVal = 0;
                // On equal supply and demand only the row closes; the column stays open with zero
                // demand, so a later round can place a zero flow there.
                if (SupplyVector[selectedRow, 0] == DemandVector[selectedColumn, 0])
                {
                    flowVal = DemandVector[selectedColumn, 0];
                    SupplyVector[selectedRow, 0] -= DemandVector[selectedColumn, 0];
                    DemandVector[selectedColumn, 0] = 0;
                    eliminatedRows[selectedRow] = true;
                }
                else if (SupplyVector[selectedRow, 0] > DemandVector[selectedColumn, 0])
                {
                    flowVal = DemandVector[selectedColumn, 0];
                    SupplyVector[selectedRow, 0] -= DemandVector[selectedColumn, 0];
                    DemandVector[selectedColumn, 0] = 0;
                    eliminatedColumns[selectedColumn] = true;
                }
                else
                {
                    // Supply is smaller, so the row is exhausted and the column keeps the
                    // remainder.
                    flowVal = SupplyVector[selectedRow, 0];
                    DemandVector[selectedColumn, 0] -= SupplyVector[selectedRow, 0];
                    SupplyVector[selectedRow, 0] = 0;
                    eliminatedRows[selectedRow] = true;
                }
                // Plain assignment is enough because this cell's row or column has just closed.
                flow[selectedRow, selectedColumn] = flowVal;
            }
            return flow;
        }

        /// <summary>
        /// A single pass over the open cells tracks the two smallest costs per row (a1 and a2,
        /// reset after each row) and per column (the b1 and b2 arrays). Closed lines keep both
        /// values at resetValue, so their penalty is 0. The column arrays are sized by DemandVector
        /// and indexed by cost column, so the two counts must match.
        /// </summary>
        private void computeRiCjVectors()
        {
            riVector = new Matrix(SupplyVector.NoRows, 1);
            cjVector = new Matrix(DemandVector.NoRows, 1);

            double a1 = resetValue;
            double a2 = resetValue;

            double[] b1 = new double[DemandVector.NoRows];
            double[] b2 = new double[DemandVector.NoRows];

            for (int i = 0; i < b1.Length; i++)
            {
                b1[i] = resetValue;
                b2[i] = resetValue;
            }

            for (int i = 0; i < CostMatrix.NoRows; i++)
            {
                for (int j = 0; j < CostMatrix.NoCols; j++)
                {
                    if (!eliminatedRows[i] && !eliminatedColumns[j])
                    {
                        // Example row costs 4, 7, 2: after 4, a1 is 4; after 7, a2 is 7; then 2
                        // pushes 4 into a2, giving a penalty of 4 − 2 = 2. The inner guard keeps
                        // a2 unchanged when a1 already equals it, which still leaves the correct
                        // second-smallest value.
                        if (CostMatrix[i, j] < a1)
                        {
                            if (a1 < a2)
                            {
                                a2 = a1;
                            }
                            a1 = CostMatrix[i, j];
                        }
                        else if (CostMatrix[i, j] < a2)
                        {
                            a2 = CostMatrix[i, j];
                        }

                        if (CostMatrix[i, j] < b1[j])
                        {
                            if (b1[j] < b2[j])
                            {
                                b2[j] = b1[j];
                            }
                            b1[j] = CostMatrix[i, j];
                        }
                        else if (CostMatrix[i, j] < b2[j])
                        {
                            b2[j] = CostMatrix[i, j];
                        }
                    }
                }
                // A row with one open cell of cost c gets the penalty resetValue − c.
                riVector[i, 0] = a2 - a1;
                a1 = resetValue;
                a2 = resetValue;
            }
            for (int j = 0; j < CostMatrix.NoCols; j++)
            {
                cjVector[j, 0] = b2[j] - b1[j];
            }
        }
    }
}
