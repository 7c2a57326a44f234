/*
 * A tree node for weighted points: each point counts Weight times toward both the mean and the
 * node's total Weight.
 */
using VisWpf.Clustering.KdTree.PointTypes;


namespace VisWpf.Clustering.KdTree.Nodes
{
    class WeightedPointNode : TreeNode
    {
        public void InsertPoint(WeightedPoint point)
        {
            base.InsertPoint(point);
        }

        /// <summary>
        /// Adding the coordinates Weight times equals multiplying them by it. Example: (0,0,0) with
        /// weight 1 and (4,0,0) with weight 3 sum to x = 12 over a total of 4, giving mean x = 3. A
        /// total weight of zero leaves every component as 0/0, which is NaN.
        /// </summary>
        public override double[] CalculateMean()
        {
            double[] mean = new double[3];
            int amountOfPointsPerCluster = 0;

            for (int i = 0; i < points.Count; i++)
            {
                for (int j = 0; j < ((WeightedPoint)points[i]).Weight; j++)
                {
                    mean[0] += points[i].Coordinates[0];
                    mean[1] += points[i].Coordinates[1];
                    mean[2] += points[i].Coordinates[2];
                }

                amountOfPointsPerCluster += ((WeightedPoint)points[i]).Weight;
            }

            mean[0] /= amountOfPointsPerCluster;
            mean[1] /= amountOfPointsPerCluster;
            mean[2] /= amountOfPointsPerCluster;

            return mean;
        }

        public override int Weight
        {
            get
            {
                int result = 0;

                // The foreach converts each stored point to WeightedPoint, so every entry in
                // points must be that type or the conversion throws.
                foreach (WeightedPoint p in points)
                {
                    result += p.Weight;
                }

                return result;
            }
        }
    }
}
