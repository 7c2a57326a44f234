/*
 * Wraps a coordinate array as a point for the k-d tree, with StandardPoint as the concrete type.
 */
namespace VisWpf.Clustering.KdTree.PointTypes
{
    internal abstract class LabPoint : ILabPoint
    {
        private double[] coordinates;

        public LabPoint(double[] coordinates)
        {
            // The array is stored by reference, so later changes the caller makes to it are
            // visible through Coordinates.
            this.coordinates = coordinates;
        }

        public double[] Coordinates
        {
            get { return coordinates; }
            set { coordinates = value; }
        }
    }

    internal class StandardPoint : LabPoint
    {
        public StandardPoint(double[] coordinates) : base(coordinates) { }
    }
}
