/*
 * Builds a transportation flow matrix greedily. Each round takes per-row and per-column maxima of
 * the cost over cells still open, picks the open cell with the smallest reduced cost, and ships as
 * much as its remaining supply and demand allow. Shipping zeroes a supply or demand entry and
 * closes that row or column, and rounds repeat until the base completion check holds. The supply
 * and demand vectors are changed in place.
 */
using MatrixLibrary;
namespace VisWpf.MDS.Transportation
{
    class RussellSolver : TransporationSolver
    {

        Matrix uiVector;
        Matrix viVector;

        public override Matrix Solve()
        {
            initializeDataStructures(signature1, signature2);
            Matrix flowMatrix = new Matrix(CostMatrix.NoRows, CostMatrix.NoCols);
            while (!checkForAlgorithmCompletion())
            {
                computeUiViVectors();
                int mini = -1;
                int minj = -1;
                // Only a reduced cost below this bound qualifies; e.g. cost 3 with row maximum 5
                // and column maximum 4 gives 3 - 5 - 4 = -6.
                double minReducedCost = 0.0001;

                for (int i = 0; i < CostMatrix.NoRows; i++)
                {
                    for (int j = 0; j < CostMatrix.NoCols; j++)
                    {
                        if (!(eliminatedRows[i] || eliminatedColumns[j]))
                        {
                            double reducedCost = CostMatrix[i, j] - uiVector[i, 0] - viVector[j, 0];
                            if (reducedCost < minReducedCost)
                            {
                                minReducedCost = reducedCost;
                                mini = i;
                                minj = j;
                            }
                        }
                    }
                }
                double quantity = 0;
                // Equal supply and demand take the else branch, so the row closes and the column
                // stays open with zero demand; e.g. supply 5 and demand 3 ship 3, leave supply 2
                // and close the column.
                if (SupplyVector[mini, 0] > DemandVector[minj, 0])
                {
                    quantity = DemandVector[minj, 0];
                    SupplyVector[mini, 0] = SupplyVector[mini, 0] - DemandVector[minj, 0];
                    DemandVector[minj, 0] = 0;
                    eliminatedColumns[minj] = true;
                }
                else
                {
                    quantity = SupplyVector[mini, 0];
                    DemandVector[minj, 0] = DemandVector[minj, 0] - SupplyVector[mini, 0];
                    SupplyVector[mini, 0] = 0;
                    eliminatedRows[mini] = true;
                }

                // The chosen cell's row or column is now closed, so each cell is written at most
                // once.
                flowMatrix[mini, minj] = quantity;
            }
            return flowMatrix;
        }

        private void computeUiViVectors()
        {
            // Rebuilt each round over open cells only, so every elimination can lower later
            // maxima.
            uiVector = new Matrix(SupplyVector.NoRows, 1);
            viVector = new Matrix(DemandVector.NoRows, 1);
            for (int i = 0; i < CostMatrix.NoRows; i++)
            {
                for (int j = 0; j < CostMatrix.NoCols; j++)
                {
                    if (!(eliminatedRows[i] || eliminatedColumns[j]))
                    {
                        if (uiVector[i, 0] < CostMatrix[i, j])
                        {
                            uiVector[i, 0] = CostMatrix[i, j];
                        }
                        if (viVector[j, 0] < CostMatrix[i, j])
                        {
                            viVector[j, 0] = CostMatrix[i, j];
                        }
                    }
                }
            }
        }
    }
}
