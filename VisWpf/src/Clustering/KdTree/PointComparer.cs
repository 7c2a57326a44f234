/*
 * Orders lab-color points along one axis chosen by SplittingPlaneType: L compares Coordinates[0],
 * a compares [1], and b or any other value compares [2]. The caller sets the property to pick the
 * axis before each sort, so one instance can serve every tree level.
 */
using System.Collections.Generic;
using VisWpf.Clustering.KdTree.PointTypes;

namespace VisWpf.Clustering.KdTree
{
    class PointComparer :IComparer<ILabPoint>
    {

        /// <summary>
        /// The plane according to which the Kd Tree is split in this level of recursion
        /// </summary>
        private SplittingPlaneType splittingPlaneType;

        
        #region Properties

        internal SplittingPlaneType SplittingPlaneType
        {
            get { return splittingPlaneType; }
            set { splittingPlaneType = value; }
        }


        #endregion


        #region IComparer<ILabPoint> Members

        /// <summary>
        /// Returns -1, 0 or 1 from two strict comparisons rather than subtracting, so no rounding
        /// of a difference is involved. For example, on plane a, x=(50,10,3) and y=(50,20,1) give
        /// -1, because only index 1 is read. Values that are neither smaller nor larger, NaN
        /// included, give 0.
        /// </summary>
        public int Compare(ILabPoint x, ILabPoint y)
        {

            switch (splittingPlaneType)
            {
                //compare points along L*
                case SplittingPlaneType.L:
                    if (x.Coordinates[0] < y.Coordinates[0])
                    {
                        return -1;
                    }
                    else
                    {
                        return x.Coordinates[0] > y.Coordinates[0] ? 1 : 0;
                    }

                //compare points along a*
                case SplittingPlaneType.a:
                    if (x.Coordinates[1] < y.Coordinates[1])
                    {
                        return -1;
                    }
                    else
                    {
                        return x.Coordinates[1] > y.Coordinates[1] ? 1 : 0;
                    }

                //compare points along b*
                case SplittingPlaneType.b:
                // Sharing the body with b means a plane value outside the three named cases still
                // sorts by the third coordinate instead of failing.
                default:
                    if (x.Coordinates[2] < y.Coordinates[2])
                    {
                        return -1;
                    }
                    else
                    {
                        return x.Coordinates[2] > y.Coordinates[2] ? 1 : 0;
                    }

            }
        }

        #endregion
    }
}
