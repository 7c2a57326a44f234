/*
 * A tree node for unweighted points: its mean is the plain coordinate average and its weight is
 * the point count.
 */
using VisWpf.Clustering.KdTree.PointTypes;


namespace VisWpf.Clustering.KdTree.Nodes
{
    class PointNode : TreeNode
    {
        /// <summary>
        /// Accepts only StandardPoint at compile time, then stores it through the base list.
        /// </summary>
        public void InsertPoint(StandardPoint point)
        {
            base.InsertPoint(point);
        }

        public override double[] CalculateMean()
        {
            double[] mean = new double[3];

            for (int i = 0; i < points.Count; i++)
            {
                mean[0] += points[i].Coordinates[0];
                mean[1] += points[i].Coordinates[1];
                mean[2] += points[i].Coordinates[2];
            }

            // With no points, each component is 0/0, which yields NaN.
            mean[0] /= points.Count;
            mean[1] /= points.Count;
            mean[2] /= points.Count;

            return mean;
        }

        public override int Weight
        {
            get { return points.Count; }
        }
    }
}
