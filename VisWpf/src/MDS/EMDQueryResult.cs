using System.Collections.Generic;
using System.Windows;
using VisWpf.ImageInfo;
namespace VisWpf.MDS
{
    public class EMDQueryResult
    {
        /// <summary>
        /// Entries are kept in step by index with ImagePositions and with the rows and columns of
        /// EmdMatrix.
        /// </summary>
        public IList<ImageInfoContainer> ImageInfos;
        public List<Vector> ImagePositions;
        public double[,] EmdMatrix;
        //Indicates whether the user wanted an embedding image point cloud navigation with to few images added, the situation would then be explainable for the user
        public bool RangeToSmall;
    }
}
