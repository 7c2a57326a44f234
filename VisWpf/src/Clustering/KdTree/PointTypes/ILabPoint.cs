/*
 * A point here is just a settable array of coordinates, the type ITreeNode.InsertPoint takes.
 */
namespace VisWpf.Clustering.KdTree.PointTypes
{
    internal interface ILabPoint
    {
        double[] Coordinates { get; set; }
    }
}
