/*
 * Builds a binary tree of axis-aligned 3D boxes by recursively halving a box until no axis spans
 * at least MaxCellSize. At each depth the axis search starts at depth % 3 and cycles through the
 * other two, so splits rotate across axes. The first axis wide enough is cut at its midpoint, and
 * both halves recurse with depth + 1. Each node records its box bounds, centre and splitting axis.
 * A box narrower than the limit on all three axes yields default(T), so the leaves are
 * default-valued children. The shared static comparer has its SplittingPlaneType set to the axis
 * of each split.
 */
using System;
using VisWpf.Clustering.KdTree.Nodes;
using VisWpf.Clustering.KdTree.PointTypes;

namespace VisWpf.Clustering.KdTree
{
    static class KDTreeCreator
    {
        private static PointComparer comparer = new PointComparer();

        private const double maxCellSize = 30;

        public static double MaxCellSize
        {
            get
            {
                return maxCellSize;
            }
        }


        /// <summary>
        /// Example: min {0,0,0}, max {60,10,10}, depth 0 splits axis 0 at 30. The left half at
        /// depth 1 tries axis 1 (10), then axis 2 (10), then axis 0 (30, which counts as exceeding)
        /// and splits at 15. A depth-2 box 15×10×10 fails all three axes and returns default(T).
        /// Left and Right keep the caller's arrays by reference, and the left child receives the
        /// same currentMin array, so mutating one would change several nodes.
        /// </summary>
        public static T CreateKDTree<T>(double[] currentMin, double[] currentMax, int depth = 0) where T : ITreeNode, new()
        {
            SplittingPlaneType current;

            int i = 0;
            bool distanceExceedsMaximumCellsize = false;

            do
            {
                // The enum value is used directly as the coordinate index, so the plane types must
                // map to 0, 1 and 2.
                current = (SplittingPlaneType)((depth + i) % 3);
                distanceExceedsMaximumCellsize = computeIfDistanceExceedsMaximumCellsize(currentMin, currentMax, current);
                i++;
            }while(!distanceExceedsMaximumCellsize && i < 3);



            if (distanceExceedsMaximumCellsize)
            {
                //currentMax and currentMin are the first boundaries
                comparer.SplittingPlaneType = current;

                // The left half keeps the parent's maximum on the other two axes and takes the
                // midpoint as its new maximum on the split axis; the right half below mirrors this
                // on the minimum side.
                double[] leftSubCellMax = new double[3];
                leftSubCellMax[(int)current] = (currentMax[(int)current] + (currentMin[(int)current])) / 2;
                leftSubCellMax[((int)current + 1) % 3] = currentMax[((int)current + 1) % 3];
                leftSubCellMax[((int)current + 2) % 3] = currentMax[((int)current + 2) % 3];

                double[] rightSubCellMin = new double[3];
                rightSubCellMin[(int)current] = leftSubCellMax[(int)current];
                rightSubCellMin[((int)current + 1) % 3] = currentMin[((int)current + 1) % 3];
                rightSubCellMin[((int)current + 2) % 3] = currentMin[((int)current + 2) % 3];

                T root = new T();

                root.Center = new double[3];
                root.Left = currentMin;
                root.Right = currentMax;
                root.Center[0] = (currentMax[0] + currentMin[0]) / 2;
                root.Center[1] = (currentMax[1] + currentMin[1]) / 2;
                root.Center[2] = (currentMax[2] + currentMin[2]) / 2;
                root.PlaneType = current;

                root.LeftChild = CreateKDTree<T>(currentMin, leftSubCellMax, depth + 1);
                root.RightChild = CreateKDTree<T>(rightSubCellMin, currentMax, depth + 1);

                return root;
            }

            return default(T);
        }

        /// <summary>
        /// For any lower ≤ upper, every branch reduces to upper − lower. For example, lower −10 and
        /// upper 25 take the mixed-sign branch: 10 + 25 = 35.
        /// </summary>
        private static bool computeIfDistanceExceedsMaximumCellsize(double[] currentMin, double[] currentMax, SplittingPlaneType dimension)
        {
            double lowerBorder = currentMin[(int)dimension];
            double upperBorder = currentMax[(int)dimension];
            double distance = 0;

            if(lowerBorder > 0 && upperBorder > 0)
            {
                distance = upperBorder - lowerBorder;
            }
            else if(lowerBorder < 0 && upperBorder < 0)
            {
                distance = Math.Abs(lowerBorder) - Math.Abs(upperBorder);
            }
            else
            {
                distance = Math.Abs(lowerBorder) + upperBorder;
            }

            // The comparison is strict, so an extent of exactly maxCellSize still counts as
            // exceeding and is split again.
            if(distance < maxCellSize)
            {
                return false;
            }

            return true;
        }
    }
}
