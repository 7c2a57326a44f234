using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Net;
using System.IO;

using VisWpf.Utils.ColorConversion;
using VisWpf.Clustering.Signatures;

namespace VisWpf.Utils.ImageUtils
{
    /// <summary>
    /// Helpers for scaling bitmaps, drawing a signature as a strip of colours, and downloading
    /// images.
    /// </summary>
    static class ImUtils
    {
        //Scales an BitmapSource imageSource to widht and height
        public static BitmapSource ScaleToSize(int width, int height, BitmapSource sourceImage)
        {
            //calculate scale ratio
            double scaleRatioX = (1.0 / sourceImage.PixelWidth) * width;
            // The X and Y ratios are worked out separately, so the aspect ratio is not kept;
            // 400x300 scaled to 40x35 uses 0.1 and about 0.117.
            double scaleRatioY = (1.0 / sourceImage.PixelHeight) * height;

            //Create new bitmapSource with new scaled image
            TransformedBitmap tmpBitmap = new TransformedBitmap(sourceImage, new ScaleTransform(scaleRatioX, scaleRatioY));

            //Calculate the stride
            int stride = (width * sourceImage.Format.BitsPerPixel + 7) / 8;

            //create byte array to store pixels
            byte[] imageData = new byte[height * stride];

            //Copy pixels to array
            tmpBitmap.CopyPixels(imageData, stride, 0);

            //create a new bitmapImage
            BitmapSource scaledBitmap = BitmapSource.Create(width, height, 96, 96, sourceImage.Format, null, imageData, stride);

            // The copy gives a plain BitmapSource of exactly width x height, with the pixel format
            // of the source.
            return scaledBitmap;
        }

        //Creates an arbitrary Image from a given Signature
        //The basic idea is a simple Image with 32*128 Resolution (32bit colormap)
        //Each pixelpoint represents one percent of the total signature -> max 32*128=4096 SignatureParts would be squezzed into one image
        //Of course it could be done A LOT more clever, but I don´t want to waste more time on this
        // - this is - after all - just a gimmick
        public static BitmapSource CreateSiganatureBitmap(Signature signature)
        {
            //LabConvert to convert color points
            LabColorConverter colorConverter = new LabColorConverter();

            //Prepare data struct
            PixelFormat pf = PixelFormats.Bgr32;
            // The bitmap is 128x32 in Bgr32, so each row is 512 bytes, 4 per pixel, and the fourth
            // byte is left at zero.
            int Width = 128;
            int Height = 32;
            int rawStride = (Width * pf.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[Height * rawStride];

            double overallPixel = 0.0;
            // The weight shares below divide by TotalWeight, so a total of zero makes them
            // infinite or NaN.
            double totalWeight = signature.TotalWeight;
            foreach (SignaturePart sp in signature.SignatureParts)
            {
                //Convert the signature colorpoint to SRgb
                double[] xyzTmp = colorConverter.ConvertPointFromLabToXYZ(sp.SignatureCentroid);
                // LAB centroids can map outside the sRGB range, so each channel is clamped to
                // 0..255 before Convert.ToByte, which would throw otherwise.
                double[] rgbTmp = colorConverter.ConvertPointFromXYZToSRGB(xyzTmp);
                for (int i = 0; i < rgbTmp.Length; i++)
                {
                    if (rgbTmp[i] < 0)
                    {
                        rgbTmp[i] = 0;
                    }
                    else if (rgbTmp[i] > 255)
                    {
                        rgbTmp[i] = 255;
                    }
                }

                //Determine how many pixels this signature gets
                double percent = (100.0 / totalWeight) * sp.Weight;
                // The band width is measured in row bytes and not in pixels: a part with 25% of
                // the weight covers 0.25 x 512 = 128 bytes of each row.
                double amountOfPixels = (rawStride / 100.0) * percent;


                //Fill up color-array
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    // y is the byte offset within the row, so every part paints a vertical band
                    // across all 32 rows.
                    int y = i % (Width * 4);
                    // Both ends of the range are inclusive, so neighbouring bands share their edge
                    // byte and the later part wins there.
                    if (y <= overallPixel + amountOfPixels && y >= overallPixel)
                    {
                        pixels[i] = Convert.ToByte(rgbTmp[2]); //B
                        pixels[i + 1] = Convert.ToByte(rgbTmp[1]); //G
                        pixels[i + 2] = Convert.ToByte(rgbTmp[0]); //R
                    }
                }
                // Bands are laid out left to right in the order of the parts and add up to the
                // full row width.
                overallPixel += amountOfPixels;
            }

            //Create Bitmap
            return BitmapSource.Create(Width, Height, 96, 96, pf, null, pixels, rawStride);
        }


        //Loads an picture from the web
        //returns null if something goes wrong
        public static BitmapImage GetImageViaWeb(Uri uri)
        {
            // Returns null when the download comes back empty or throws a WebException; other
            // exceptions still reach the caller.
            using (WebClientTimeout client = new WebClientTimeout(Properties.Settings.Default.connectionTimeout))
            {
                // With Proxy set to null no proxy lookup is done.
                client.Proxy = null;
                client.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Default);

                try
                {
                    Byte[] tmpData = client.DownloadData(uri);

                    if (tmpData == null)
                        return null;
                    else
                    {
                        MemoryStream stream = new MemoryStream(tmpData);
                        System.Windows.Media.Imaging.BitmapImage returnImg = new System.Windows.Media.Imaging.BitmapImage();

                        returnImg.BeginInit();
                        returnImg.StreamSource = stream;
                        returnImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        // No UriSource: a BitmapImage that has one ignores StreamSource and
                        // fetches the address again.
                        returnImg.EndInit();
                        // OnLoad decodes the whole stream during EndInit, so the stream can be
                        // closed right away.
                        stream.Close();
                        

                        return returnImg;
                    }
                }
                catch (WebException)
                { return null; }
            }
        }
    }
}
