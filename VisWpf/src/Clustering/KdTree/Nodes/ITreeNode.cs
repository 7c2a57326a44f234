/*
 * Describes a tree node with two ITreeNode children, coordinate arrays and a SplittingPlaneType,
 * which takes ILabPoint inserts and reports a mean and a weight.
 */
using VisWpf.Clustering.KdTree.PointTypes;

namespace VisWpf.Clustering.KdTree.Nodes
{
    internal interface ITreeNode
    {
        ITreeNode LeftChild { get; set; }

        ITreeNode RightChild { get; set; }

        double[] Center { get; set; }

        double[] Left { get; set; }

        double[] Right { get; set; }

        SplittingPlaneType PlaneType { get; set; }

        void InsertPoint(ILabPoint point);

        double[] CalculateMean();


        int Weight { get; }
    }
}
