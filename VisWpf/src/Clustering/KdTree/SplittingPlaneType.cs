/*
 * Lists the three values, L, a and b, that an ITreeNode's PlaneType can take.
 */
namespace VisWpf.Clustering.KdTree
{
    internal enum SplittingPlaneType
    {
        L,
        a,
        b
    }
}
