/*
 * Holds an image signature as a list of parts, kept sorted by SignaturePartComparer, and reports
 * their summed weight.
 */
using System;
using System.Collections.Generic;
namespace VisWpf.Clustering.Signatures
{
    [Serializable]
    public class Signature
    {
        public Signature(List<SignaturePart> signatureParts)
        {
            // The caller's list is kept by reference and sorted in place, so the caller sees the
            // new order; the field's initial empty list is discarded.
            this.signatureParts = signatureParts;
            signatureParts.Sort(new SignaturePartComparer());
        }

        private List<SignaturePart> signatureParts = new List<SignaturePart>();
        internal List<SignaturePart> SignatureParts
        {
            get { return signatureParts; }
            set { signatureParts = value; }
        }
        public int TotalWeight
        {
            get
            {
                int result = 0;
                foreach (SignaturePart sp in signatureParts)
                {
                    result += sp.Weight;
                }
                return result;
            }
        }
    }
}
