/*
 * A serializable signature component pairing a three-element centroid with an integer weight;
 * SignaturePartComparer orders these by weight.
 */
using System;

namespace VisWpf.Clustering.Signatures
{
    [Serializable()]
    public class SignaturePart
    {
        private int weight;
        /// <summary>
        /// The constructor replaces this initial array with the caller's array, storing the
        /// reference rather than a copy.
        /// </summary>
        private double[] signatureCentroid = new double[3];

        public SignaturePart(double[] signatureCentroid, int weight)
        {
            this.weight = weight;
            this.signatureCentroid = signatureCentroid;
        }

        public int Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
            }
        }

        public double[] SignatureCentroid
        {
            get { return signatureCentroid; }
            set { signatureCentroid = value; }
        }
    }
}
