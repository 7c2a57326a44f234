/*
 * Builds a symmetric matrix of earth mover's distances between clustered image signatures, then
 * narrows it to the images near a chosen one. The constructor computes the full matrix once and
 * keeps it as originalEMDMatrix. Each RecomputeImagePositions call restores currentEMDMatrix from
 * that matrix, keeps the images closer to the query image than the query distance, and recomputes
 * the matrix for only those. Progress strings go to the observer passed to the constructor.
 */
using System;
using System.Collections.Generic;
using VisWpf.ImageInfo;
using VisWpf.MDS;
using VisWpf.MDS.Transportation;


namespace VisWpf.Algorithm
{
    public class EMDMatrixController : IObservable<string>
    {
        IObserver<string> observer;
        IList<ImageInfoContainer> allImages = new List<ImageInfoContainer>();
        List<ImageInfoContainer> closeImages;
        double[,] originalEMDMatrix;
        double[,] currentEMDMatrix;
        double averageDistance;
        public double AverageDistance { get { return averageDistance; } }
        public double[,] EMDMatrix { get { return currentEMDMatrix; } }

        /// <summary>
        /// The observer must be stored before computeInitialImagePositions runs, since that call
        /// reports progress to it.
        /// </summary>
        public EMDMatrixController(IObserver<string> observer, IList<ImageInfoContainer> images)
        {
            this.observer = observer;
            computeInitialImagePositions(images);
        }


        public EMDQueryResult RecomputeImagePositions(EMDQuery qs)
        {
            EMDQueryResult result = new EMDQueryResult();

            // findCloseImages reads currentEMDMatrix and resets it from the full matrix, so it
            // must run before ComputeEMDMatrix, which then overwrites averageDistance with the
            // close images' average.
            closeImages = findCloseImages(qs); //order is important so look inbefore other functions in this class
            double[,] emdm = ComputeEMDMatrix(closeImages);
            
            // An upper bound above 0 means at least two close images. With only one, the 1x1
            // matrix is rejected and currentEMDMatrix stays the full copy.
            if (emdm.GetUpperBound(0) > 0)
            {
                currentEMDMatrix = emdm;
                result.ImageInfos = closeImages;         
            }
            else
                result.RangeToSmall = true;

            observer.OnNext("EMD Matrix recomputation complete ! ");

            return result;
        }

        public void computeInitialImagePositions(IList<ImageInfoContainer> imageInfos)
        {
            allImages.Clear();
            // A copy, so that clearing it on the next call leaves the caller's list alone.
            allImages = new List<ImageInfoContainer>(imageInfos);

            originalEMDMatrix = ComputeEMDMatrix(imageInfos);
            currentEMDMatrix = new double[(originalEMDMatrix.GetUpperBound(0) + 1), (originalEMDMatrix.GetUpperBound(1) + 1)];
            // Array.Copy treats both 2-D arrays as flat row-major sequences and copies all Length
            // elements.
            Array.Copy(originalEMDMatrix, currentEMDMatrix, originalEMDMatrix.Length);
            
            observer.OnNext("EMD Matrix computation complete ! ");
        }


        /// <summary>
        /// Returns the Earth Movers Distances between every image
        /// retrived ImageInfos.
        /// </summary>
        /// <param name="imageInfos">Images for which the matrix will be generated</param>
        public double[,] ComputeEMDMatrix(IList<ImageInfoContainer> imageInfos)
        {
            TransporationSolver transportationSolver;

            if (Properties.Settings.Default.solverTypeRussell)
                transportationSolver = new RussellSolver();
            else
                transportationSolver = new VogelSolver();

            // Only pairs with x < y are solved and then mirrored, so the diagonal keeps its
            // default of 0.
            double[,] matrix = new double[imageInfos.Count, imageInfos.Count];
            observer.OnNext("Computing " + imageInfos.Count + " x " + imageInfos.Count + " EMD Matrix.");
            averageDistance = 0;
            int averageCounter = 0;

            for (int x = 0; x < imageInfos.Count; x++)
                for (int y = x + 1; y < imageInfos.Count; y++)
                {
                    transportationSolver.Signature1 = imageInfos[x].ClusteredSignature;
                    transportationSolver.Signature2 = imageInfos[y].ClusteredSignature;
                    matrix[x, y] = transportationSolver.ComputeEarthMoversDistance();
                    if (x != y)
                    {
                        matrix[y, x] = matrix[x, y];
                        averageDistance += matrix[x, y];
                        averageCounter++;
                    }
                }
            // Averages over n(n-1)/2 pairs, so 4 images give 6. With fewer than two images the
            // counter stays 0 and the result is NaN.
            averageDistance = averageDistance / averageCounter;

            return matrix;
        }

        private List<ImageInfoContainer> findCloseImages(EMDQuery qs)
        {
            // The cast holds because allImages is always assigned a List. If no URI matches,
            // FindIndex returns -1 and the read below throws IndexOutOfRangeException.
            int selectedIndex = ((List<ImageInfoContainer>)allImages).FindIndex(x => x.ImageUri == qs.imageUri);
            List<ImageInfoContainer> resultContainers = new List<ImageInfoContainer>();
            currentEMDMatrix = new double[allImages.Count, allImages.Count];

            Array.Copy(originalEMDMatrix, currentEMDMatrix, originalEMDMatrix.Length);

            for (int i = 0; i < allImages.Count; i++)
            {
                // The strict comparison on the original row keeps the selected image itself, at
                // distance 0, whenever qs.distance is positive.
                if (currentEMDMatrix[selectedIndex, i] < qs.distance)
                    resultContainers.Add(allImages[i]);
            }

            return resultContainers;
        }


        public IDisposable Subscribe(IObserver<string> observer)
        {
            throw new NotSupportedException();
        }
    }
}
