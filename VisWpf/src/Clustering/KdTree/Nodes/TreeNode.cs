/*
 * Base for k-d tree nodes over three-component points. Each node holds a split Center and the axis
 * to split on (PlaneType). An inserted point goes to the left subtree when its coordinate on that
 * axis is below the center, and to the right subtree otherwise. Where the chosen child is absent,
 * the node keeps the point itself. Subclasses supply Weight and CalculateMean.
 */
using System.Collections.Generic;
using VisWpf.Clustering.KdTree.PointTypes;

namespace VisWpf.Clustering.KdTree.Nodes
{
    internal abstract class TreeNode : ITreeNode
    {
        /// <summary>
        /// Holds only points that reached this node and found no child on their side. Points passed
        /// on to a child are not stored here.
        /// </summary>
        protected List<ILabPoint> points = new List<ILabPoint> { };

        public TreeNode()
        {
            // All three arrays have length 3 because PlaneType, cast to int, indexes these arrays
            // and point coordinates alike.
            Center = new double[3];
            Left = new double[3];
            Right = new double[3];
        }

        public ITreeNode LeftChild
        {
            get;
            set;
        }

        public ITreeNode RightChild
        {
            get;
            set;
        }

        public abstract int Weight
        {
            get;
        }

        public SplittingPlaneType PlaneType { get; set; }

        public double[] Center { get; set; }

        public double[] Left { get; set; }

        public double[] Right { get; set; }

        public abstract double[] CalculateMean();

        protected void InsertPoint(ILabPoint point)
        {
            ((ITreeNode)this).InsertPoint(point);
        }

        void ITreeNode.InsertPoint(ILabPoint point)
        {
            // Ties go right: with Center[0] = 0.5 on the first axis, a point at 0.5 is sent to
            // RightChild or kept here, never sent left.
            if (point.Coordinates[(int)PlaneType] < Center[(int)PlaneType])
            {
                if (LeftChild != null)
                {
                    LeftChild.InsertPoint(point);
                }
                else
                {
                    points.Add(point);
                }
            }
            else
            {
                if (RightChild != null)
                {
                    RightChild.InsertPoint(point);
                }
                else
                {
                    points.Add(point);
                }
            }
        }
    }
}
