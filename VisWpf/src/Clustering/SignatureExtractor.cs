using System.Collections.Generic;

using VisWpf.Clustering.KdTree.Nodes;
using VisWpf.Clustering.KdTree;
using VisWpf.Clustering.Signatures;
using VisWpf.Clustering.KdTree.PointTypes;

using VisWpf.Utils.ColorConversion;


namespace VisWpf.Clustering
{
    /// <summary>
    /// Builds colour signatures: LAB pixels go into a Kd-tree bounded by the LAB range, and every
    /// node with weight above zero becomes one weighted part.
    /// </summary>
    internal class SignatureExtractor
    {
        //Attributes
        private LabColorConverter colorConverter = new LabColorConverter();

        //These are the min and max LAB values
        private double[] labMin = new double[3];
        /// <summary>
        /// labMin and labMax are the tree's root bounds and the clamp limits used when merging, so
        /// both must cover every converted point.
        /// </summary>
        private double[] labMax = new double[3];

        //Konstruktor
        public SignatureExtractor()
        {
            //LabMin and LabMax invokation
            this.labMin[0] = 0;
            // The a and b channels span -128..127 and L spans 0..100, so the root cell is 100 x
            // 255 x 255.
            this.labMin[1] = -128;
            this.labMin[2] = -128;

            this.labMax[0] = 100;
            this.labMax[1] = 127;
            this.labMax[2] = 127;
        }
        
        /// <summary>
        /// Extracts a signature from a given sRGB byte array
        /// </summary>
        /// <param name="imageBytes">sRGB byte array</param>
        /// <returns></returns>
        public Signature ExtractSignatureFromSRGBImage(byte[] imageBytes)
        {
            //Convert sRGB image to LAB
            double[][] colorPoints = colorConverter.ConvertSRGBArrayToLab(imageBytes);

            //Create BSP-Tree
            PointNode tree = KDTreeCreator.CreateKDTree<PointNode>(labMin, labMax, 0);

            //insert colorpoints in BSP-Tree
            for (int i = 0; i < colorPoints.Length; i++)
            {
                // Every pixel becomes its own unweighted point, so the part weights of the result
                // add up to the number of converted pixels.
                tree.InsertPoint(new StandardPoint(colorPoints[i]));
            }

            //Travers through BSP-Tree and retrieve signature
            List<SignaturePart> spList = getTreeSignature(tree);

            //Create new Signature and return it
            Signature signature = new Signature(spList);

            // An empty byte array gives no points, so the signature has no parts.
            return signature;
        }

        /// <summary>
        /// Merges an extracted signature for easier Earth Movers Distance calculations
        /// </summary>
        /// <param name="signature">extracted Signature</param>
        /// <returns>merged Signature</returns>
        public Signature ExtractMergedSignatureFromSignature(Signature signature)
        {
            //convert signaturepoints to weighted points
            WeightedPoint[] colorPoints = new WeightedPoint[signature.SignatureParts.Count];
            // The centroid is copied into a fresh array so that the shift below leaves the
            // caller's signature unchanged.
            for (int i = 0; i < signature.SignatureParts.Count; i++)
            {
                double[] tmpPoint = new double[3];
                tmpPoint[0] = signature.SignatureParts[i].SignatureCentroid[0];
                tmpPoint[1] = signature.SignatureParts[i].SignatureCentroid[1];
                tmpPoint[2] = signature.SignatureParts[i].SignatureCentroid[2];
                colorPoints[i] = new WeightedPoint(tmpPoint, signature.SignatureParts[i].Weight);

                //Make sure center point of cell is inserted last
                // - prevents merging with continuous color pictures
                colorPoints[i].Coordinates[0] += KDTreeCreator.MaxCellSize / 4;
                // All three axes get the same shift, so a centroid stays on the diagonal of its
                // cell, for example (50,0,0) moves to (50+s,s,s) with s = MaxCellSize/4.
                colorPoints[i].Coordinates[1] += KDTreeCreator.MaxCellSize / 4;
                colorPoints[i].Coordinates[2] += KDTreeCreator.MaxCellSize / 4;
                for (int j = 0; j <= 2; j++)
                {
                    // Only the upper bound is checked because the shift is never negative; a value
                    // above labMax would fall outside the root cell.
                    if (colorPoints[i].Coordinates[j] > labMax[j])
                    {
                        colorPoints[i].Coordinates[j] = labMax[j];
                    }
                }

            }

            //Create BSP-Tree
            WeightedPointNode tree = KDTreeCreator.CreateKDTree<WeightedPointNode>(labMin, labMax, 0);

            //insert colorpoints in BSP-Tree
            for (int i = 0; i < colorPoints.Length; i++)
            {
                // Each point carries the weight of the part it came from, so the merged total
                // weight equals the original total weight.
                tree.InsertPoint(colorPoints[i]);
            }

            //Travers through BSP-Tree and retrieve signature
            List<SignaturePart> spList = getTreeSignature(tree);

            //Create new Signature and return it
            Signature mergedSignature = new Signature(spList);
            // Its parts come from coarser cells, so there are no more of them than the input had
            // and usually fewer, which keeps Earth Mover's Distance cheaper.
            return mergedSignature;
        }

        /// <summary>
        /// Extracts a merged signature directly from a given sRGB array
        /// </summary>
        /// <param name="imageBytes">sRGB byte array</param>
        /// <returns></returns>
        public Signature ExtractMergedSignatureFromSRGBImage(byte[] imageBytes)
        {
            // The unmerged signature is used only as input to the merge and is then thrown away.
            Signature extractedSignature = ExtractSignatureFromSRGBImage(imageBytes);
            return ExtractMergedSignatureFromSignature(extractedSignature);
        }

        /// <summary>
        /// Travers through a given Kd-Tree and trackes the signatures on each path
        /// </summary>
        /// <param name="t">Kd-Tree</param>
        /// <returns></returns>
        private List<SignaturePart> getTreeSignature(ITreeNode t)
        {
            // Parts are listed in pre-order (node, then left, then right), so the order depends on
            // the tree shape and not on the order of insertion.
            List<SignaturePart> spList = new List<SignaturePart>();
            getTreeSignatureRecursive(t, spList);
            return spList;
        }

        /// <summary>
        /// Recursive subprocess for traversing through a Kd-Tree
        /// </summary>
        /// <param name="t"></param>
        /// <param name="signatureList"></param>
        private void getTreeSignatureRecursive(ITreeNode t, List<SignaturePart> signatureList)
        {
            // Nodes with no weight are skipped, so empty cells never show up as parts with zero
            // weight.
            if (t.Weight > 0)
            {
                signatureList.Add(new SignaturePart(t.CalculateMean(), t.Weight));
            }
            if (t.LeftChild != null)
            {
                getTreeSignatureRecursive(t.LeftChild, signatureList);
            }
            if (t.RightChild != null)
            {
                getTreeSignatureRecursive(t.RightChild, signatureList);
            }
        }
    }
}
