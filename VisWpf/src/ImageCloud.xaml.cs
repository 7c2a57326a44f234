/*
 * Main window that holds the loaded image set in lbxLoadedImages and drives two background workers
 * from it. Images picked on disk or from a Flickr search are filtered against the list, and only
 * the new URIs go to clusteringWorker. Embedding, queries, saving and loading all read or replace
 * the list contents. navigatorWorker runs a full embedding with no argument, or a query with an
 * EMDQuery built from a navigator click. The handlers start a worker only when neither IsBusy flag
 * is set, so the two do not overlap. The public methods let objects holding this window, such as
 * the workers it passes itself to, add entries, append status text and place navigator images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using VisWpf.ImageInfo;
using VisWpf.UI;
using VisWpf.UI.Workers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VisWpf.Clustering.Signatures;
using System.Windows.Media.Animation;

using Microsoft.Win32;
using System.IO;


namespace VisWpf
{
    public partial class ImageCloud : Window
    {


        /// <summary>
        /// Draws onto navigatorCanvas and raises QueryEvent on an image click; its Initialized flag
        /// decides whether the navigator tab may be opened.
        /// </summary>
        private CanvasObjectController canvasObjectController;

        private ClusteringWorker clusteringWorker;

        /// <summary>
        /// Also receives canvasObjectController, so both this window and the worker reach the same
        /// canvas state.
        /// </summary>
        private NavigatorWorker navigatorWorker;


        public ImageCloud()
        {
           
            // Must run before anything else, because navigatorCanvas and the other named controls
            // only exist after it.
            InitializeComponent();

            canvasObjectController = new CanvasObjectController(navigatorCanvas);

            canvasObjectController.QueryEvent += new EventHandler<QueryEventArgs>(navigatorQuery);

            clusteringWorker = new ClusteringWorker(this);

            navigatorWorker = new NavigatorWorker(this, canvasObjectController);

            // Begun with isControllable true on this window so that the later Pause and Seek calls
            // in mainTabControl_SelectionChanged can control the same clock.
            Storyboard sb1 = (Storyboard)FindResource("Sb1");
            sb1.Begin(this, true);
        }


        private void tabControl2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stops the routed SelectionChanged from bubbling further up, where an enclosing
            // selector's handler would otherwise react to this inner tab switch.
            e.Handled = true;
        }

        private void btnStartEmbedding_Click(object sender, RoutedEventArgs e)
        {
            // An embedding needs at least two images and idle workers. For example, one image with
            // both workers idle falls through to the last branch, while five images with
            // clustering running show "Already Working".
            if (lbxLoadedImages.Items.Count > 1 && ! navigatorWorker.IsBusy && ! clusteringWorker.IsBusy)
            {
                navigatorWorker.RunWorkerAsync();
            }
            else if (navigatorWorker.IsBusy || clusteringWorker.IsBusy)
            {
                MessageBox.Show("Already Working !");
            }
            else
            {
                MessageBox.Show("Compute some image signatures first !");
            }
        }

        private void loadedImagesListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the bubbling SelectionChanged as handled so that it does not reach
            // mainTabControl_SelectionChanged.
            e.Handled = true;

            // SelectedItem becomes null when the selected entry is removed by Delete or by Clear,
            // and then nothing is redrawn.
            if ((sender as ListBox).SelectedItem != null)
            {
                //set the signature image property
                this.signatureLoadedImage.Source = ((sender as ListBox).SelectedItem as ImageInfoContainer).SignatureImage;

                //set the loaded image
                BitmapImage bi = new BitmapImage();
                // UriSource can only be set between BeginInit and EndInit. The URI may be a file
                // or a web address.
                bi.BeginInit();
                bi.UriSource = ((sender as ListBox).SelectedItem as ImageInfoContainer).ImageUri;
                bi.EndInit();

                this.loadedImage.Source = bi;

                //set the signature info properties
                this.signatureClusteredTextBox.Text = ((sender as ListBox).SelectedItem as ImageInfoContainer).ClusteredSignatureInfo;
                this.signatureClusteredCount.Text = ((sender as ListBox).SelectedItem as ImageInfoContainer).ClusteredSignature.SignatureParts.Count.ToString();

                this.signatureUnclusteredTextBox.Text = ((sender as ListBox).SelectedItem as ImageInfoContainer).UnclusteredSignatureInfo;
                this.signatureUnclusteredCount.Text = ((sender as ListBox).SelectedItem as ImageInfoContainer).UnclusteredSignature.SignatureParts.Count.ToString();

                this.timeLabel.Content = ((sender as ListBox).SelectedItem as ImageInfoContainer).SignatureExtractionTime.ToString();


            }
        }

    

        #region OptionsMenu

        private void optionsMenuClick(object sender, RoutedEventArgs e)
        {
            Configuration c = new Configuration();
            c.Owner = this;
            c.ShowDialog();
        }

        #endregion

        #region ImageImport

        

        private void loadImagesDisk_Click(object sender, RoutedEventArgs e)
        {
            // Importing is refused while either worker runs, because the new entries would be
            // added to the list that the running worker is using.
            if (!clusteringWorker.IsBusy && !navigatorWorker.IsBusy)
            {

                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Jpg-Files(*.jpg)|*.jpg|Gif-Files(*.gif)|*gif|Png-Files(*.png)|*.png";
                dlg.Multiselect = true;

                bool? result = dlg.ShowDialog();

                if (result.Value)
                {

                    this.progressDescriptor.Visibility = Visibility.Visible;
                    this.clusteringProgressBar.Visibility = Visibility.Visible;

                    List<Uri> newUries = new List<Uri>();
                    // Takes a snapshot of the current entries so that URIs already loaded are not
                    // processed again.
                    List<ImageInfoContainer> existing = new List<ImageInfoContainer>(from ImageInfoContainer image in lbxLoadedImages.Items.SourceCollection select image);

                    foreach (String f in dlg.FileNames)
                    {
                        Uri newone = new Uri(f);
                        // Uri equality compares values. If a.jpg and b.jpg are chosen while a.jpg
                        // is loaded, only b.jpg is passed on.
                        if (!existing.Exists(delegate(ImageInfoContainer x) { return newone == x.ImageUri; }))
                        {
                            newUries.Add(newone);
                        }
                    }

                       
                    this.clusteringProgressBar.Value = 0;
                    // The array may be empty if every chosen file was already loaded; the worker
                    // is started anyway.
                    clusteringWorker.RunWorkerAsync(newUries.ToArray());
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Already working !");
            }
        }

        private void btnLoadFlickr_Click(object sender, RoutedEventArgs e)
        {
            if (!clusteringWorker.IsBusy && !navigatorWorker.IsBusy)
            {
                FlickrSearch flickrS = new FlickrSearch();
                flickrS.Owner = this;
                bool? result = flickrS.ShowDialog();

                // Urls is read before the dialog result, so a non-empty list with a cancelled
                // dialog still imports nothing.
                if (flickrS.Urls.Count > 0 && result.HasValue && result.Value)
                {
                    this.progressDescriptor.Visibility = Visibility.Visible;
                    this.clusteringProgressBar.Visibility = Visibility.Visible;

                    List<Uri> newUries = new List<Uri>();

                    List<ImageInfoContainer> existing = new List<ImageInfoContainer>(from ImageInfoContainer image in lbxLoadedImages.Items.SourceCollection select image);

                    foreach (Uri u in flickrS.Urls)
                    {
                        if (!existing.Exists(delegate(ImageInfoContainer x) { return u == x.ImageUri; }))
                        {
                            newUries.Add(u);
                        }
                    }

                    this.clusteringProgressBar.Value = 0;
                    clusteringWorker.RunWorkerAsync(newUries.ToArray());
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Already working !");
            }
        }

        #endregion

        #region CanvasBackgroundWorkerEvents


        private void mainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The navigator tab is useless until the controller has images, so the selection is
            // sent back to the clustering tab.
            if (mainTabControl.SelectedItem == navigatorTab && !canvasObjectController.Initialized)
            {
                MessageBox.Show("Please import some Images first !", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Setting SelectedItem raises SelectionChanged again. That nested call takes the
                // imageClustering branch below before this call continues.
                mainTabControl.SelectedItem = imageClustering;

                Storyboard sb1 = (Storyboard)FindResource("Sb1");
                sb1.Pause();
                // The clustering tab seeks Sb1 back to its BeginTime, while any other tab seeks it
                // to zero; in both cases it is left paused.
                sb1.Seek(this, (TimeSpan)sb1.BeginTime, TimeSeekOrigin.BeginTime);

                return;
            }

            if (mainTabControl.SelectedItem == imageClustering)
            {
                Storyboard sb1 = (Storyboard)FindResource("Sb1");
                sb1.Pause();
                sb1.SeekAlignedToLastTick(this, (TimeSpan)sb1.BeginTime, TimeSeekOrigin.BeginTime);
            }
            else
            {
                Storyboard sb1 = (Storyboard)FindResource("Sb1");
                sb1.Pause();
                sb1.Seek(TimeSpan.Zero);
            }

        }


        #endregion

        #region ButtonEvents

        private void mbtSave_Click(object sender, RoutedEventArgs e)
        {
            SaveSignatures();
        }

        private void mbtLoad_Click(object sender, RoutedEventArgs e)
        {
            LoadSignatures();
        }

        private void mbtClear_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is the default, so pressing Enter does not wipe the set.
            MessageBoxResult result = MessageBox.Show("Do you really want to clear the Current Signature set ?", " Clear Signatures ?", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                // Only the list is emptied; whatever the navigator canvas already shows is left as
                // it is.
                lbxLoadedImages.Items.Clear();
            }
        }


        private void lbxLoadedImages_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (lbxLoadedImages.SelectedItem != null)
                {
                    lbxLoadedImages.Items.Remove(lbxLoadedImages.SelectedItem);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only one worker is cancelled per click, with clustering checked first.
            if (clusteringWorker.IsBusy)
            {
                clusteringWorker.CancelAsync();
            }
            else if (navigatorWorker.IsBusy)
            {
                navigatorWorker.CancelAsync();
            }
        }



        #endregion


        #region NavigatorWindowEventHandlers

        private void navigatorQuery(Object sender, QueryEventArgs qe)
        {
            // The sender is the clicked navigator Image, whose Tag carries the image URI for the
            // query.
            Image img = sender as Image;

            Algorithm.EMDQuery emdQ = new Algorithm.EMDQuery();

            emdQ.distance = qe.Distance;
            emdQ.imageUri = img.Tag as Uri;
            // A query that arrives while the navigator worker is running is dropped without a
            // message.
            if (!navigatorWorker.IsBusy) navigatorWorker.RunWorkerAsync(emdQ);
        }

        #endregion


        #region BackgroundWorkerCommunication

        //for the clustering background Worker to communicate back

        public void AddImageInfoToListBox(Uri uri, Clustering.Signatures.Signature signature, Clustering.Signatures.Signature mergedSignature, TimeSpan timeTaken)
        {
            // The constructor takes the unclustered signature before the clustered one, so
            // signature is stored as the unclustered signature and mergedSignature as the
            // clustered one.
            ImageInfoContainer iic = new ImageInfoContainer(uri, signature, mergedSignature, timeTaken);
            lbxLoadedImages.Items.Add(iic);
        }

        public void AppendInfoMessageToExtractionTextBox(String message)
        {
            this.extractionStatusBox.Text += message + Environment.NewLine;
            // Scrolls so that the newest status line stays visible.
            this.extractionStatusBox.ScrollToEnd();
        }

        public void StartNavigatorWorker()
        {
            // With more than one image and a busy worker, neither of the first two branches
            // applies, and the last message is shown.
            if (this.lbxLoadedImages.Items.Count > 1 && !this.navigatorWorker.IsBusy)
            {
                this.AppendInfoMessageToExtractionTextBox("Starting EMD Computation ...");
                this.navigatorWorker.RunWorkerAsync();
            }
            else if (this.lbxLoadedImages.Items.Count < 2)
            {
                MessageBox.Show("Please select 2 or more Images before starting the EMD Algorithm");
            }
            else if (this.navigatorWorker.IsBusy)
            {
                MessageBox.Show("Couldnt start MDS. Operation still in process");
            }
        }

        public void InvokeNavigatorImageCreation(List<Vector> imagePositions)
        {
            // Passes the entries in list order together with the positions from the caller to the
            // canvas controller.
            IList<ImageInfoContainer> list = new List<ImageInfoContainer>(from ImageInfoContainer image in lbxLoadedImages.Items select image);
            this.canvasObjectController.CreateNavigatorImages(list, imagePositions);

        }

        

        #endregion

        #region LabelAndProgressBarVisibilityManipulation

        public void ShowHideQueryLabel()
        {
            // Only Hidden turns into Visible. Visible or Collapsed both become Hidden.
            if (queryLabel.Visibility == Visibility.Hidden)
            {
                queryLabel.Visibility = Visibility.Visible;
            }
            else
            {
                queryLabel.Visibility = Visibility.Hidden;
            }
        }

        public void ShowHideCancelButton()
        {
            if (btnCancel.Visibility == Visibility.Hidden)
            {
                btnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                btnCancel.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region IOMethods

        private void SaveSignatures()
        {
            SaveFileDialog dlg = new SaveFileDialog();


            dlg.Filter = "Image Info Container File (.iif) | *.iif";
            dlg.DefaultExt = ".iif";
            dlg.FilterIndex = 0;


            bool? result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result.HasValue && result.Value)
            {

                // The count is checked after the dialog closes, so with fewer than two entries the
                // file is never created.
                if (lbxLoadedImages.Items.Count > 1)
                {
                    List<ImageInfoContainer> listToSave = new List<ImageInfoContainer>(from ImageInfoContainer image in lbxLoadedImages.Items select image);

                    // FileMode.Create overwrites a file of the same name. The bitmap field is not
                    // written, because it is marked NonSerialized.
                    Stream stream = File.Open(dlg.FileName, FileMode.Create);

                    BinaryFormatter formatter = new BinaryFormatter();

                    formatter.Serialize(stream, listToSave);

                    stream.Close();
                }
                else
                {
                    MessageBox.Show("Load a minimum of 2 Signatures to Save them !");
                }
            }
        }


        private void LoadSignatures()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image Info Container File (.iif) | *.iif";
            dlg.FilterIndex = 0;

            // Show open file dialog box 
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result.HasValue && result.Value)
            {
                List<ImageInfoContainer> loaded;
                // The stream is closed whether or not the file reads, and a file that is no
                // signature list, or names other types, is refused with a message.
                try
                {
                    using (Stream s = dlg.OpenFile())
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        // The binder limits the types the stream may create; any other type name
                        // throws and lands in the catch below.
                        formatter.Binder = new SignatureFileBinder();
                        loaded = (List<ImageInfoContainer>)formatter.Deserialize(s);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could not load the signatures: " + ex.Message);
                    return;
                }
                // The list is cleared only after a successful read, so a file that fails to load
                // leaves the current set in place.
                this.lbxLoadedImages.Items.Clear();

                foreach (ImageInfoContainer iic in loaded)
                {
                    // Web URIs are kept unchecked, while a file URI is kept only if its file still
                    // exists. For example, a moved photo is skipped with a status line.
                    if (!iic.ImageUri.IsFile || File.Exists(iic.ImageUri.LocalPath))
                    {
                        this.lbxLoadedImages.Items.Add(iic);
                    }
                    else
                    {
                        this.extractionStatusBox.Text += " Could not find " + iic.ImageUri.AbsolutePath + " Skipping ..." + Environment.NewLine;
                    }
                }

                // When cbEmbed is checked, loading a set starts an embedding straight away.
                if (cbEmbed.IsChecked.HasValue && cbEmbed.IsChecked.Value)
                {
                    if (!navigatorWorker.IsBusy)
                    {
                        navigatorWorker.RunWorkerAsync();
                    }
                    else
                    {
                        MessageBox.Show("Please wait till current import process is complete !");
                    }
                }
            }
        }




        #endregion


      
        private void mbtHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow hw = new HelpWindow();
            hw.Owner = this;
            hw.ShowDialog();
        }
    }

    /// <summary>
    /// Lets a signature file bring back only the types that SaveSignatures writes into it.
    /// </summary>
    internal class SignatureFileBinder : SerializationBinder
    {
        /// <summary>
        /// Lists every type that may be created when a signature file is read.
        /// </summary>
        private static readonly Type[] allowedTypes = { typeof(List<ImageInfoContainer>), typeof(ImageInfoContainer), typeof(Uri), typeof(Signature), typeof(List<SignaturePart>), typeof(SignaturePart) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches on the full type name only and ignores assemblyName. For a generic list the
            // full name includes the assembly-qualified name of its type argument, so that must
            // match too. For example, "System.Uri" yields typeof(Uri), and an unlisted name
            // throws.
            Type type = Array.Find(allowedTypes, t => t.FullName == typeName);
            if (type == null)
                throw new SerializationException("Not a signature file, it holds " + typeName);
            return type;
        }
    }
}
