/*
 * Turns a Uri array into image signatures for the ImageCloud window on a background thread. Each
 * image is loaded from file or web and scaled to the configured size. When it has 32 bits per
 * pixel, its raw bytes go through SignatureExtractor to give a signature and a merged one, which
 * are timed and handed to the window. Calls made from the worker thread go through the window's
 * Dispatcher. On success with embedding checked, completion starts the navigator worker.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using VisWpf.Clustering;
using VisWpf.Clustering.Signatures;
using VisWpf.Properties;
using VisWpf.Utils.ImageUtils;
namespace VisWpf.UI.Workers
{
    internal class ClusteringWorker : BackgroundWorker
    {

        private ImageCloud parentWindow;
        private Stopwatch stopwatch = new Stopwatch();
        private SignatureExtractor extractor = new SignatureExtractor();
        private Action<Uri, Signature, Signature, TimeSpan> setBitmap;
        private Action<String> appendInfoMessage;
        private Action showHideCancelButton;

        public ClusteringWorker(ImageCloud parentWindow)
            : base()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            this.parentWindow = parentWindow;
            this.setBitmap = new Action<Uri, Signature, Signature, TimeSpan>(parentWindow.AddImageInfoToListBox);
            this.showHideCancelButton = new System.Action(parentWindow.ShowHideCancelButton);
            appendInfoMessage = new System.Action<string>(parentWindow.AppendInfoMessageToExtractionTextBox);
        }


        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);

            // The cancel-button callback runs once here and once more on completion, whatever the
            // outcome.
            parentWindow.Dispatcher.Invoke(showHideCancelButton);

            int progress = 0;
            // The argument must be a Uri array; any other value makes this cast throw, and the
            // exception reaches completion as e.Error.
            Uri[] uris = (Uri[])e.Argument;
            foreach (Uri uri in uris)
            {
                // Cancellation is checked only between images, so an image already started is
                // finished first; an empty array reports no progress.
                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                processImage(uri);
                progress++;
                // E.g. with 3 images the reports are 33, 66 and 100.
                ReportProgress((int)(100.0 / uris.Length * progress));
            }

        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
            // BackgroundWorker raises this through the context captured when the worker was
            // started, and the bar is set here without the Dispatcher.
            parentWindow.clusteringProgressBar.Value = e.ProgressPercentage;
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);

            parentWindow.progressDescriptor.Visibility = Visibility.Hidden;
            parentWindow.clusteringProgressBar.Visibility = Visibility.Hidden;
            parentWindow.Dispatcher.Invoke(showHideCancelButton);
            parentWindow.clusteringProgressBar.Value = 100;

            if (e.Cancelled)
            {
                appendInfoMessage("Clustering Aborted !");
            }
            else if (e.Error != null)
            {
                appendInfoMessage("Clustering Failed ! " + e.Error.Message);
            }
            else
            {
                appendInfoMessage("Clustering Complete !");
                // A null IsChecked counts as unchecked, and the navigator starts only when
                // clustering was neither cancelled nor failed.
                if (parentWindow.cbEmbed.IsChecked.HasValue ? parentWindow.cbEmbed.IsChecked.Value : false)
                {
                    Action start = new System.Action(parentWindow.StartNavigatorWorker);
                    parentWindow.Dispatcher.Invoke(start);
                }
            }
        }

        private void processImage(Uri uri)
        {
            try
            {
                parentWindow.Dispatcher.Invoke(appendInfoMessage, "Processing " + uri.AbsolutePath);
                BitmapSource bs;

                if (uri.IsFile)
                {
                    bs = new BitmapImage(uri);
                }
                else
                {
                    bs = ImUtils.GetImageViaWeb(uri);
                }


                // Only the web path can give null here, since a BitmapImage constructor never
                // yields null; such images are skipped with a message.
                if (bs != null)
                {
                    bs = ImUtils.ScaleToSize(Settings.Default.scaleWidth, Settings.Default.scaleHeight, bs);
                    if (bs.Format.BitsPerPixel == 32)
                    {
                        // Bytes per row, rounded up to a whole byte; at 32 bpp this is 4 per
                        // pixel, e.g. 320 pixels give 1280.
                        int stride = (bs.PixelWidth * bs.Format.BitsPerPixel + 7) / 8;
                        byte[] bytes = new byte[bs.PixelHeight * stride];
                        bs.CopyPixels(bytes, stride, 0);
                        stopwatch.Reset();
                        stopwatch.Start();
                        Signature signature = extractor.ExtractSignatureFromSRGBImage(bytes);
                        // The new Signature wraps the same parts list, so its constructor sorts
                        // the first signature's list again.
                        Signature mergedSignature = extractor.ExtractMergedSignatureFromSignature(new Signature(signature.SignatureParts));
                        stopwatch.Stop();
                        parentWindow.Dispatcher.Invoke(setBitmap, uri, signature, mergedSignature, stopwatch.Elapsed);
                    }
                    else
                    {
                        parentWindow.Dispatcher.Invoke(appendInfoMessage, "Warning ! Image doesnt contain 32 bpp, Ignoring ...");
                    }
                }
                else
                {
                    parentWindow.Dispatcher.Invoke(appendInfoMessage, "Timeout when trying to load image via Flickr, Ignoring ...");
                }
            }
            catch (System.IO.IOException ioex)
            {
                // Only IO errors are caught per image, so the loop goes on; any other exception
                // ends the job and arrives as e.Error.
                Debugger.Log(0, "IO", ioex.Message);
                parentWindow.Dispatcher.Invoke(appendInfoMessage, "Could not read " + uri.AbsolutePath + " : " + ioex.Message + " Ignoring ...");
            }

        }

    }
}
