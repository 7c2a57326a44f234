/*
 * Tests signature extraction on a four-pixel image and the k-d tree's point comparer. The first
 * test extracts a signature from BGRA pixels, checks each part's weight and Lab centroid, then
 * merges the extracted parts and checks that the merge keeps the total weight and adds no parts.
 * The second test checks that PointComparer looks only at the coordinate its splitting plane
 * selects.
 */
using System.Linq;
using VisWpf.Clustering;
using VisWpf.Clustering.KdTree;
using VisWpf.Clustering.KdTree.PointTypes;
using VisWpf.Clustering.Signatures;
using Xunit;

namespace VisWpf.Tests
{
    public class SignatureExtractorTests
    {
        // Lab values of sRGB red and blue under D65, from the sRGB and CIELAB formulas.
        private static readonly double[] redLab = { 53.2408, 80.0925, 67.2032 };
        private static readonly double[] blueLab = { 32.2970, 79.1875, -107.8602 };

        [Fact]
        public void LoadingAnImageGivesWeightedPartsAtItsColoursAndAMergedSignatureOfTheSameWeight()
        {
            // Three red and one blue pixel, four bytes each in blue, green, red, alpha order.
            byte[] pixels =
            {
                0, 0, 255, 255,
                255, 0, 0, 255,
                0, 0, 255, 255,
                0, 0, 255, 255,
            };
            SignatureExtractor extractor = new SignatureExtractor();

            Signature signature = extractor.ExtractSignatureFromSRGBImage(pixels);
            Signature merged = extractor.ExtractMergedSignatureFromSignature(new Signature(signature.SignatureParts));

            // The weights are pixel counts, 3 red and 1 blue, and the test expects the parts in
            // that order, with red first.
            Assert.Equal(new[] { 3, 1 }, signature.SignatureParts.Select(part => part.Weight));
            AssertLab(redLab, signature.SignatureParts[0].SignatureCentroid);
            AssertLab(blueLab, signature.SignatureParts[1].SignatureCentroid);
            // Merging may combine parts, but the weight of all four pixels must remain.
            Assert.Equal(4, merged.TotalWeight);
            Assert.True(merged.SignatureParts.Count <= signature.SignatureParts.Count);
        }

        [Fact]
        public void PointComparerOrdersAlongItsAxisAndCallsEqualCoordinatesEqual()
        {
            StandardPoint low = new StandardPoint(new double[] { 10, 50, -20 });
            StandardPoint high = new StandardPoint(new double[] { 10, 60, -20 });
            // With plane a the comparer looks at the second coordinate, where low has 50 and high
            // has 60.
            PointComparer comparer = new PointComparer { SplittingPlaneType = SplittingPlaneType.a };

            Assert.Equal(-1, comparer.Compare(low, high));
            Assert.Equal(1, comparer.Compare(high, low));
            Assert.Equal(0, comparer.Compare(low, low));
            comparer.SplittingPlaneType = SplittingPlaneType.L;
            // Along L both points have 10, so they compare equal even though their a values
            // differ.
            Assert.Equal(0, comparer.Compare(low, high));
        }

        private static void AssertLab(double[] expected, double[] actual)
        {
            for (int i = 0; i < 3; i++)
            {
                // Each Lab component is rounded to two decimal places before it is compared.
                Assert.Equal(expected[i], actual[i], 2);
            }
        }
    }
}
