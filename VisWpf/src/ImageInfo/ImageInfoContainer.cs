/*
 * Holds one loaded image: its URI, two color signatures, the extraction time and a bitmap drawn
 * from the unclustered signature. The class is binary-serializable, but the bitmap is left out of
 * the stream and redrawn by the OnDeserialized callback from the restored unclustered signature.
 * The info strings list each signature part's centroid and weight for display.
 */
using System;
using System.Windows.Media.Imaging;
using VisWpf.Clustering.Signatures;
using VisWpf.Utils.ImageUtils;
using System.Runtime.Serialization;




namespace VisWpf.ImageInfo
{
    [Serializable]
    public class ImageInfoContainer
    {
        private Uri imageUri;

        /// <summary>
        /// Left out of the stream; the OnDeserialized callback rebuilds it.
        /// </summary>
        [NonSerialized]
        private BitmapSource signatureImage;
        private Signature clusteredSignature;
        private Signature unclusteredSignature;
        private TimeSpan extractionTime;



        #region Properties

        public Uri ImageUri
        {
            get { return imageUri; }
            set { imageUri = value; }
        }

        public BitmapSource SignatureImage
        {
            get { return signatureImage; }
            set { signatureImage = value; }
        }

        internal Signature UnclusteredSignature
        {
            get { return unclusteredSignature; }
            set { unclusteredSignature = value; }
        }

        internal Signature ClusteredSignature
        {
            get { return clusteredSignature; }
            set { clusteredSignature = value; }
        }
        

        /// <summary>
        /// Read-only, since only the constructor sets it.
        /// </summary>
        public TimeSpan SignatureExtractionTime
        {
            get { return extractionTime; }
        }

        #endregion


        #region Ctor

        public ImageInfoContainer(Uri imageUri, Signature unclusteredSignature, Signature clusteredSignature, TimeSpan extractionTime)
        {
            this.signatureImage = ImUtils.CreateSiganatureBitmap(unclusteredSignature);
            this.clusteredSignature = clusteredSignature;
            this.unclusteredSignature = unclusteredSignature;
            this.imageUri = imageUri;
            this.extractionTime = extractionTime;
        }

       

     
        #endregion


        #region Name

       

        /// <summary>
        /// returns name of Image. this is usually a file or a Flickr/Google URI
        /// </summary>
        public String Name
        {
            get
            {
                return imageUri.Segments[imageUri.Segments.Length - 1];
            }
        }


        #endregion


        #region signaturInfo


        public String ClusteredSignatureInfo
        {
            get
            {
                return createSignatureInfo(ClusteredSignature);
            }
        }
     

        public String UnclusteredSignatureInfo
        {
            get
            {
               return createSignatureInfo(UnclusteredSignature);
            }
        }

        private static String createSignatureInfo(Signature sig)
        {
            // A signature with no parts gives an empty string.
            String result = "";
            foreach (SignaturePart sp in sig.SignatureParts)
            {
                // Rounds each coordinate to two decimals. For example, centroid (53.456, -12.3,
                // 7.019) with weight 0.25 becomes "Centroid {L*: 53.46 a*: -12.3 b*: 7.02} Weight:
                // 0.25".
                result += "Centroid {L*: " + Math.Round(sp.SignatureCentroid[0], 2) +
                            " a*: " + Math.Round(sp.SignatureCentroid[1], 2) +
                            " b*: " + Math.Round(sp.SignatureCentroid[2], 2) +
                            "} Weight: " + sp.Weight + Environment.NewLine;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Runs once the object graph has been read, so unclusteredSignature is filled in when the
        /// bitmap is redrawn.
        /// </summary>
        [OnDeserialized]
        void createSignatureBitmap(StreamingContext c)
        {
            signatureImage = ImUtils.CreateSiganatureBitmap(unclusteredSignature);
        }
    }
}
