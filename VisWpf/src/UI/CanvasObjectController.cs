using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;

using VisWpf.ImageInfo;
using VisWpf.Utils.ImageUtils;
using VisWpf.MDS;


namespace VisWpf.UI
{
    /// <summary>
    /// Helperclass to manage the layout and the flickr images
    /// </summary>
    public class CanvasObjectController
    {
        //Attributes
        private const double maxScale = 100;

        /// <summary>
        /// Owns the thumbnails on the navigator canvas, their layout positions, panning, zooming
        /// and the enlarged views.
        /// </summary>
        private Canvas navigatorCanvas;
        private OffsetTimer timer;

        //Controller for Image positions
        private ImageLayouter layouter;

        //All arrow containers
        private Image upArrow, downArrow, leftArrow, rightArrow, centerImage, resetImage;

        //Already Intialized ?
        private bool initialized = false;
        /// <summary>
        /// Becomes true after the first CreateNavigatorImages and never goes back to false.
        /// </summary>
        public bool Initialized
        {
            get { return this.initialized; }
        }

        //Stores all added images
        private List<Image> allImages = new List<Image>();

        //Stores the currently displayed images
        private List<Image> displayedImages = new List<Image>();

        //Stores the currently displayed image points
        private List<Vector> displayedImagePositions = new List<Vector>();
        //Stores all added image points
        private List<Vector> allImagePositions = new List<Vector>();

        //Segway to ui.xaml.cs trough an eventhandler
        public event EventHandler<QueryEventArgs> QueryEvent;

        //Holds an absolut image offset relative to Image (0,0)
        private Vector imageCenterOffset = new Vector(0, 0);

        //Image size
        private double navigatorImageWidth = 40;
        /// <summary>
        /// Thumbnails are always scaled to exactly 40x35, whatever the source's aspect ratio.
        /// </summary>
        private double navigatorImageHeight = 35;

        //Is it allowed to offset images
        private bool offsetAllowed = true;

        //Constructor
        public CanvasObjectController(Canvas navigatorCanvas)
        {
            //Save canvas for later access
            this.navigatorCanvas = navigatorCanvas;

            //Create a new image-layouter
            layouter = new ImageLayouter(new Vector(navigatorCanvas.Width / 2, navigatorCanvas.Height / 2));

            //Create a new controller
            timer = new OffsetTimer(this);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OffsetTimerElapsed);

            //Save earrowimages
            this.upArrow = (Image)navigatorCanvas.FindName("upArrow");
            this.downArrow = (Image)navigatorCanvas.FindName("downArrow");
            this.leftArrow = (Image)navigatorCanvas.FindName("leftArrow");
            this.rightArrow = (Image)navigatorCanvas.FindName("rightArrow");
            this.centerImage = (Image)navigatorCanvas.FindName("centerImage");
            this.resetImage = (Image)navigatorCanvas.FindName("resetImage");

            //Add eventlisteners
            this.leftArrow.MouseDown += new MouseButtonEventHandler(leftArrow_MouseDown);
            this.rightArrow.MouseDown += new MouseButtonEventHandler(rightArrow_MouseDown);
            this.upArrow.MouseDown += new MouseButtonEventHandler(upArrow_MouseDown);
            this.downArrow.MouseDown += new MouseButtonEventHandler(downArrow_MouseDown);
            this.resetImage.MouseDown += new MouseButtonEventHandler(resetLayout_MouseDown);
            this.centerImage.MouseDown += new MouseButtonEventHandler(centerImage_MouseDown);
            this.navigatorCanvas.MouseWheel += new MouseWheelEventHandler(navigatorCanvas_MouseWheel);
        }


        /// <summary>
        /// imageInfos and imagePositions are matched by index; a picture that fails to load keeps
        /// its place, without a Source.
        /// </summary>
        public void CreateNavigatorImages(IList<ImageInfoContainer> imageInfos, List<Vector> imagePositions)
        {  
            // Any earlier set is taken off the canvas and forgotten before loading.
            clearAllImageLists();
                       
            for (int i = 0; i < imageInfos.Count; i++)
            {
                try
                {
                    Image image = new Image();

                    BitmapImage srcImage;
                    // Web images go through GetImageViaWeb, which can return null; local files are
                    // loaded directly.
                    if (!imageInfos[i].ImageUri.IsFile)
                    {
                        //Load site via web and handle memory allocation
                        srcImage = ImUtils.GetImageViaWeb(imageInfos[i].ImageUri);
                    }
                    else
                    {
                        srcImage = new BitmapImage(imageInfos[i].ImageUri);
                    }
                    // A picture that fails to load keeps its place, Tag and transforms, only without
                    // a Source.
                    if (srcImage != null)
                    {
                        //Shrink image
                        image.Source = ImUtils.ScaleToSize((int)navigatorImageWidth, (int)navigatorImageHeight, srcImage);
                    }

                    image.Width = navigatorImageWidth;
                    image.Height = navigatorImageHeight;
                    // The Uri in Tag is the key that redrawCanvas uses to find the image
                    // again, and that the enlarged view uses to reload it.
                    image.Tag = imageInfos[i].ImageUri;

                    //Stores the clicked point on this picture
                    image.MouseUp += navigatorImageClicked;
                    // Each image goes into both lists, so the full set and the current set
                    // begin the same.
                    allImages.Add(image);
                    displayedImages.Add(image);

                    // Add our TransformGroup object.
                    TransformGroup group = new TransformGroup();

                    // Add a TranslateTransform object.
                    group.Children.Add(new TranslateTransform());

                    // Add a RotateTransform object.
                    group.Children.Add(new RotateTransform());

                    // Add a second TranslateTransform object.
                    group.Children.Add(new TranslateTransform());

                    // Set the RenderTransform property value on the image control.
                    image.RenderTransform = group;

                    //Add new image to canvas
                    navigatorCanvas.Children.Add(image);

                    //COLLECT
                    GC.Collect();
                }
                catch (OutOfMemoryException)
                {
                    MessageBox.Show("Sorry, ran out of memory !");                    
                    // When memory runs out, loading stops; images that already loaded are kept.
                    break;
                }
            }

            displayedImagePositions = imagePositions;
            // Both fields point at the same list instance that the caller passed in.
            allImagePositions = imagePositions;

            //Postioning shows all images by default
            PositionImages();

            //Set initialized
            this.initialized = true;
        }

        /// <summary>
        /// Every 60 wheel units change DistanceScale by 1, and the result is kept within
        /// 1..maxScale; a standard notch of 120 gives a step of 2.
        /// </summary>
        public void ChangePositionScaleAndRelayout(double mouseWheelDelta)
        {
            // A step that would leave the range is ignored completely instead of being clamped,
            // and a delta of zero does nothing.
            if ((mouseWheelDelta > 0 && (layouter.DistanceScale + (mouseWheelDelta / 60)) <= maxScale) || (mouseWheelDelta < 0 && (layouter.DistanceScale + (mouseWheelDelta / 60)) >= 1))
            {

                layouter.DistanceScale = layouter.DistanceScale + (mouseWheelDelta / 60);
                PositionImages();

                //Remove all maximized Images
                clearMaximizedFromCanvas();
            }
        }
        /// <summary>
        /// Positions each image after the respective image point in displayedImagePoints
        /// </summary>
        public void PositionImages()
        {
            // Positions are looked up by image index, so there must be at least as many positions
            // as displayed images.
            if (this.displayedImagePositions.Count > 0)
            {
                for (int i = 0; i < this.displayedImages.Count; i++)
                {
                    layouter.PositionImage(displayedImages[i], displayedImagePositions[i], timer.PositioningDuration);
                }
            }
        }

        /// <summary>
        /// Rotates all images in images level coordinate system
        /// </summary>
        private void RotateImages()
        {
            // Iterates allImages, not displayedImages, so hidden images are rotated as well.
            foreach (Image img in allImages)
            {
                layouter.RotateImage(img);
            }
        }

        /// <summary>
        /// Offset all images in tree level coordinate system
        /// </summary>
        public void OffsetImages(double xAmount, double yAmount)
        {

            // Pans are rejected until the timer clears offsetAllowed, so clicks made during the
            // 500 ms animation are lost.
            if (offsetAllowed)
            {
                //Modify the current image offset
                imageCenterOffset = new Vector(imageCenterOffset.X + xAmount, imageCenterOffset.Y + yAmount);

                // The offset is stored as an absolute sum, and every image gets the total offset,
                // not just the step.
                offsetAllowed = false;

                //offset all displayed images
                foreach (Image img in displayedImages)
                {
                    layouter.OffsetImage(img, imageCenterOffset, timer.OffsettingDuration);
                }

                // OffsetTimer stops itself after one interval, so each accepted pan opens exactly
                // one lockout window.
                timer.Start(); //makes sure offsetting is only possible if animations are finished

                //Remove all maximized Images
                clearMaximizedFromCanvas();
            }
        }



        /// <summary>
        /// Clears the Canvas and redraws everything from the given MDSQueryResult
        /// </summary>
        /// <param name="qResult"></param>
        private void redrawCanvas(EMDQueryResult qResult)
        {
            //Clear everything
            clearAllFromCanvas();
            // Images stay in allImages; only the displayed set and the canvas are replaced.
            displayedImages.Clear();

            //Add all images from queryresult
            Image imgTmp;
            foreach (ImageInfoContainer iCont in qResult.ImageInfos)
            {
                // Matched by Uri equality against Tag; an image without a thumbnail is left out,
                // together with its position.
                imgTmp = allImages.Find(x => (x.Tag as Uri) == iCont.ImageUri);
                if (imgTmp == null)
                {
                    qResult.ImagePositions.RemoveAt(displayedImages.Count);
                    continue;
                }
                displayedImages.Add(imgTmp);
                this.navigatorCanvas.Children.Add(imgTmp);
            }
            // From here on positions come from the query result and are matched to its ImageInfos
            // by index.
            displayedImagePositions = qResult.ImagePositions;

            //Position the new images
            PositionImages();
            // ResetOffset goes through OffsetImages, so it is ignored while the pan lockout from
            // an earlier offset is still running.
            ResetOffset();
        }


        /// <summary>
        /// Clears the Canvas and redraws all images
        /// </summary>
        public void ResetCanvas()
        {
            //Clear everything
            clearAllFromCanvas();
            // The list is cleared and then replaced, so any earlier reference to the old list now
            // sees it empty.
            displayedImages.Clear();

            //New copy of memoryimages
            displayedImages = new List<Image>(allImages);

            //Add all images from queryresult
            foreach (Image i in displayedImages)
            {
                navigatorCanvas.Children.Add(i);
            }

            //New position data
            displayedImagePositions = allImagePositions;
            // Positions go back to the list from the original call to CreateNavigatorImages.
            PositionImages();
            ResetOffset();
        }

        /// <summary>
        /// Simple wrapper to reset an existing offset by calling OffsetImages
        /// </summary>
        public void ResetOffset()
        {
            // Applies the negated accumulated offset, which brings imageCenterOffset back to
            // (0,0).
            OffsetImages(-imageCenterOffset.X, -imageCenterOffset.Y);
        }

        /// <summary>
        /// Clears all images from canvas and list
        /// </summary>
        private void clearAllImageLists()
        {
            // The canvas has to be cleared before allImages, because clearAllFromCanvas uses
            // allImages to know which children are thumbnails.
            clearAllFromCanvas();
            displayedImages.Clear();
            allImages.Clear();

            // Forces a collection so the decoded bitmaps that were just released are freed before
            // new ones load.
            GC.Collect();
        }

        /// <summary>
        /// Removes all maximized images from canvas
        /// </summary>
        private void clearMaximizedFromCanvas()
        {
            //Create an temporary list for all elements to remove
            List<UIElement> removeList = new List<UIElement>();

            //Search for all border elements
            foreach (UIElement ui in navigatorCanvas.Children)
            {
                // Every Border on the canvas counts as an enlarged view, since those are the only
                // Borders this class adds.
                if (ui is Border)
                {
                    removeList.Add(ui);
                }
            }

            //Remove all found border elemnents
            foreach (UIElement ui in removeList)
            {
                // Children cannot be changed while being enumerated, so the removal is done in a
                // second pass.
                navigatorCanvas.Children.Remove(ui);
            }

        }

        /// <summary>
        /// Clears all images from canvas
        /// </summary>
        private void clearAllFromCanvas()
        {
            List<UIElement> removeList = new List<UIElement>();

            //Add all allImages-entries
            foreach (UIElement ui in navigatorCanvas.Children)
            {
                // Only thumbnails and enlarged views are removed; arrows, the slider and other
                // XAML children stay.
                if (this.allImages.Contains(ui) || ui is Border)
                {
                    removeList.Add(ui);
                }
            }

            //Remove the from canvas;
            foreach (UIElement ui in removeList)
            {
                this.navigatorCanvas.Children.Remove(ui);
            }
        }

        /// <summary>
        /// Creates a new RenderTransform from a maximized Image for a smooth entry
        /// </summary>
        /// <param name="b"></param>
        /// <param name="selectedImage"></param>
        private void createMaximizedImageRenderTranform(Border b, Image selectedImage)
        {
            //Get absolute position of selected image element
            Point tmp = selectedImage.RenderTransform.Transform(new Point(0, 0));
            // The Border is centred on the thumbnail's rendered origin, so half the enlarged size
            // is subtracted from it.
            Image maxImage = (b.Child as Image);
            TranslateTransform renderTranform = new TranslateTransform(tmp.X - (maxImage.Width / 2), tmp.Y - (maxImage.Height / 2));

            //Set Transfrom to maximized Image-Container
            b.RenderTransform = renderTranform;
        }

        /// <summary>
        /// Entry point for callers outside this class after a similarity query.
        /// </summary>
        public void RedrawCanvas(EMDQueryResult qResult)
        {
            //Redraw the canvas
            this.redrawCanvas(qResult);
        }

        /// <summary>
        /// Values outside the slider's range are clamped to Minimum or Maximum.
        /// </summary>
        public void SetSliderValue(double value)
        {
            Slider slider = (Slider)this.navigatorCanvas.FindName("slDistance");
            if (value > slider.Maximum)
            {
                slider.Value = slider.Maximum;
            }
            else if (value < slider.Minimum)
            {
                slider.Value = slider.Minimum;
            }
            else
            {
                slider.Value = value;
            }
        }

        #region UI
        /// <summary>
        /// Marshals to the UI thread because it is called from the timer's Elapsed event, which
        /// runs on a thread pool thread.
        /// </summary>
        public void ResetArrows()
        {
            DispatcherDelegate delegateReset = new DispatcherDelegate(resetArrowsInvoke);
            navigatorCanvas.Dispatcher.Invoke(delegateReset);

        }

        private void resetArrowsInvoke()
        {
            upArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/uparrow.png"));
            downArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/downarrow.png"));
            leftArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/leftarrow.png"));
            rightArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/rightarrow.png"));
        }

        /// <summary>
        /// Template event for an image-click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        public void navigatorImageClicked(object sender, MouseButtonEventArgs ea)
        {
            // Left button runs a query with the first slider's value; any other button opens an
            // enlarged view.
            Image img = (Image)sender;

            //Left Clicked -> Query
            if (ea.ChangedButton == MouseButton.Left)
            {
                IEnumerable<Slider> query = navigatorCanvas.Children.OfType<Slider>();
                if (QueryEvent != null)
                {
                    QueryEvent(img, new QueryEventArgs(query.ElementAt(0).Value));
                }
            }
            //Right clicked -> Maximize Image
            else
            {
                //Create a new Storyboard that shows a smooth animation
                Storyboard sb = new Storyboard();

                //create a border containter
                Border b = new Border();
                b.BorderBrush = new SolidColorBrush(Colors.Silver);
                b.BorderThickness = new Thickness(2, 2, 2, 2);
                b.Height = Double.NaN;
                b.Width = Double.NaN;
                b.Background = new SolidColorBrush(Colors.Silver);
                //Save refference to original image
                b.Tag = img;

                Image resizedImage = new Image();
                Uri srcUri = img.Tag as Uri;
                // The full image is loaded again from its Uri instead of using the 40x35
                // thumbnail.
                if (srcUri.IsFile)
                {
                    resizedImage.Source = new BitmapImage(srcUri);
                }
                else
                {
                    resizedImage.Source = ImUtils.GetImageViaWeb(srcUri);
                }
                // A web picture that fails to load again is not enlarged.
                if (resizedImage.Source == null)
                {
                    return;
                }
                resizedImage.ToolTip = img.Tag;

                b.Child = resizedImage;

                double width = resizedImage.Source.Width;
                double height = resizedImage.Source.Height;
                // The size is halved until it fits in 320x240, which keeps the aspect ratio;
                // 1600x1200 becomes 200x150.
                while (height > 240 || width > 320)
                {
                    width = width / 2;
                    height = height / 2;
                }

                resizedImage.Height = height;
                resizedImage.Width = width;

                resizedImage.UseLayoutRounding = true;

                //Create an opacity animation that fades the Image in in 1 second
                DoubleAnimation transitionAnimation = new DoubleAnimation();
                transitionAnimation.From = 0;
                transitionAnimation.To = 1;
                transitionAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));
                // The click handler is only attached once fade-in finishes, so clicks during the
                // fade do nothing.
                transitionAnimation.Completed += new EventHandler(fadeInAnimationCompleted);
                sb.Children.Add(transitionAnimation);

                //Set the animation target properties
                Storyboard.SetTarget(transitionAnimation, b);
                Storyboard.SetTargetProperty(transitionAnimation, new PropertyPath(UIElement.OpacityProperty));

                //Play the storyboard and enable the pic
                sb.Begin();

                //Add the container with the otiginal image  to the canvas
                navigatorCanvas.Children.Add(b);

                //Set Indivial Image transition
                createMaximizedImageRenderTranform(b, img);
            }
        }
        #endregion

        #region Eventhandler


        /// <summary>
        /// Acceptable image offset -> allow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OffsetTimerElapsed(object sender, System.Timers.ElapsedEventArgs ea)
        {
            // Runs on a thread pool thread; the only effect here is setting the flag.
            offsetAllowed = true;
        }

        //Fade out ending subroutine for maximized images
        //Always called when the image was fully faded out
        private void fadeOutAnimationCompleted(object sender, EventArgs e)
        {
            //Get orginal parent
            Border parentContainer = (Border)Storyboard.GetTarget((sender as AnimationClock).Timeline);

            // The Border is taken off the canvas only after the fade-out has finished.
            navigatorCanvas.Children.Remove(parentContainer);
        }

        private void fadeInAnimationCompleted(object sender, EventArgs e)
        {
            //Get orginal parent
            Border parentContainer = (Border)Storyboard.GetTarget((sender as AnimationClock).Timeline);
            (parentContainer.Child as Image).MouseDown += maximizedImageClicked;
        }

        /// <summary>
        /// Visualises an maxmimized Image even further
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void maximizedImageClicked(object sender, RoutedEventArgs e)
        {
            //Close maximized image on rightclick
            MouseEventArgs mouseArgs = e as MouseEventArgs;
            Image maximizedImage = (Image)sender;
            
            //Close current Window
            if (mouseArgs.RightButton == MouseButtonState.Pressed)
            {
                //Remove the click handler
                maximizedImage.MouseDown -= maximizedImageClicked;

                //Create an animation storyboard
                Storyboard sb = new Storyboard();
                // The Image's parent is the Border built in navigatorImageClicked.
                Border maximizedImageContainer = (Border)(maximizedImage.Parent);

                //Create an Opacity transition animation for 1 sec 
                DoubleAnimation transitionAnimation = new DoubleAnimation();
                transitionAnimation.From = 1;
                transitionAnimation.To = 0;
                transitionAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));
                sb.Children.Add(transitionAnimation);

                transitionAnimation.Completed += new EventHandler(fadeOutAnimationCompleted);

                //Set the animation target properties
                Storyboard.SetTarget(transitionAnimation, maximizedImageContainer);
                Storyboard.SetTargetProperty(transitionAnimation, new PropertyPath(UIElement.OpacityProperty));

                //Play the storyboard
                sb.Begin();
            }
            //Open url
            else if (mouseArgs.LeftButton == MouseButtonState.Pressed)
            {
                // The ToolTip holds the thumbnail's Uri, set in navigatorImageClicked.
                if ((maximizedImage.ToolTip as Uri).IsFile)
                {
                    //On the local disc
                    Process.Start((maximizedImage.ToolTip as Uri).LocalPath);
                }
                else
                {
                    //Online !
                    Process.Start("iexplore.exe", (maximizedImage.ToolTip as Uri).AbsoluteUri);
                }
            }
        }

        void navigatorCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ChangePositionScaleAndRelayout(e.Delta);
        }

        void centerImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ResetOffset();
        }

        void resetLayout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ResetCanvas();
        }

        void upArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            upArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/uparroworange.png"));
            // Arrows pan by maxScale (100) units per accepted click.
            OffsetImages(0, -maxScale);
        }

        void downArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            downArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/downarroworange.png"));
            OffsetImages(0, maxScale);
        }

        void leftArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            leftArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/leftarroworange.png"));
            OffsetImages(-maxScale, 0);
        }

        void rightArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            rightArrow.Source = new BitmapImage(new Uri("pack://application:,,,/VisWpf;component/images/rightarroworange.png"));
            OffsetImages(maxScale, 0);
        }

        #endregion
    }

    /// <summary>
    /// Runs once per pan: it fires after the offset animation time, stops itself and restores the
    /// normal arrow images.
    /// </summary>
    internal class OffsetTimer : System.Timers.Timer
    {
        //Attributes

        //Duration (miliseconds) of animation that happens if picture is newly positioned
        private const int offsettingDuration = 500;
        private const int positioningDuration = 1000;

        private CanvasObjectController controller;

        //Getter
        public int PositioningDuration
        {
            get { return positioningDuration; }
        }

        public int OffsettingDuration
        {
            get { return offsettingDuration; }
        }

        //Constructor
        public OffsetTimer(CanvasObjectController controller) : base()
        {
            // The interval equals the offset animation length, so the lockout ends when the pan
            // animation does.
            this.Interval = offsettingDuration;
            this.controller = controller;
            this.Elapsed += new System.Timers.ElapsedEventHandler(ElapsedEventHandler);
        }


        //Handler
        private void ElapsedEventHandler(object sender, System.Timers.ElapsedEventArgs ea)
        {
            this.Stop();
            // Stopping first means the timer fires only once per Start.
            this.controller.ResetArrows();
        }
    }

}
