/*
 * A LabPoint with an integer multiplicity that WeightedPointNode uses to count the point
 * repeatedly in its mean and total weight.
 */
namespace VisWpf.Clustering.KdTree.PointTypes
{
    class WeightedPoint : LabPoint
    {
        private int weight;

        public int Weight
        {
            get { return weight; }
            set { weight = value; }
        }


        public WeightedPoint(double[] coordinates, int weight)
            : base(coordinates)
        {
            this.weight = weight;
        }
    }
}
