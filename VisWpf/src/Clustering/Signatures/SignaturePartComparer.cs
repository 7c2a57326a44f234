/*
 * Orders SignatureParts by descending weight, so sorting puts the heaviest parts first; equal
 * weights compare as 0.
 */
using System.Collections.Generic;


namespace VisWpf.Clustering.Signatures
{
    class SignaturePartComparer : System.Collections.Generic.IComparer<SignaturePart>
    {

        /// <summary>
        /// A null argument throws when its Weight is read.
        /// </summary>
        public int Compare(SignaturePart x, SignaturePart y)
        {
            if (x.Weight > y.Weight)
            {
                return -1;
            }
            else if (x.Weight < y.Weight)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
