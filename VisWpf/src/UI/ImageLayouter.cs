using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VisWpf.UI
{
    /// <summary>
    /// Offers methods for offsetting / moving / rotating images in the image canvas.
    /// Every single image is offsettet by using its given point coordinates in 2D space.
    /// </summary>
    internal class ImageLayouter
    {
        /// <summary>
        /// Scales the image points eventually given by the MDS-module (distance adjusting of images)
        /// </summary>
        public double DistanceScale { get; set; }
        /// <summary>
        /// The angle, in degrees, that RotateImage turns the images to.
        /// </summary>
        private double rotationAngle;
        public double RotationAngle
        {
            get { return rotationAngle; }
            set { rotationAngle = value; }
        }
        /// <summary>
        /// Vector, which points out to the medion of the image canvas.
        /// </summary>
        public Vector canvasCenterOffset;


        /// <summary>
        /// Constructor, which has to be provided with a given image canvas center.
        /// </summary>
        /// <param name="canvasCenter">Center of the image canvas</param>
        public ImageLayouter(Vector canvasCenter)
        {

            canvasCenterOffset = canvasCenter;
            DistanceScale = 10;
        }

        /// <summary>
        /// Changes the given images position in its transform group to offset it according to the
        /// canvas center, the points given by MDS, the animation time (and image center of course).
        /// </summary>
        /// <param name="image">The image to offset.</param>
        /// <param name="mdsImagePos">Images point in two-dimensional space given by MDS-module.</param>
        /// <param name="positionAnimationTime">How long the animation should take.</param>
        public void PositionImage(Image image, Vector mdsImagePos, int positionAnimationTime)
        {
            // The image size must be set explicitly; an unset Width or Height is NaN and would
            // spread NaN through the position.
            Vector imageCenter = new Vector(image.Width / 2, image.Height / 2);
            // RenderTransform must be a TransformGroup with at least three children: a translation
            // at 0, a rotation at 1 and a translation at 2.
            TransformGroup tfg = (TransformGroup)image.RenderTransform;
            TranslateTransform posTf = tfg.Children[0] as TranslateTransform;
            double oldX = posTf.X;
            double oldY = posTf.Y;
            // first and foremost: overwrite the first transform, which in this case is a translation
            TranslateTransform newTranslateTransform = new TranslateTransform();
            // A new transform is swapped in, because the old one may already be running an
            // animation.
            tfg.Children[0] = newTranslateTransform;
            // Position = DistanceScale * mdsPos + canvasCenter - imageCenter; for example scale
            // 10, pos (2,-1), center (400,300) and a 100x80 image give (370,250).
            Vector distPosition
                = Vector.Subtract(
                        Vector.Add(
                            Vector.Multiply(
                                DistanceScale,
                                    mdsImagePos)
                            , canvasCenterOffset)
                     , imageCenter);

            // Starts from the old translation so the image glides there instead of jumping.
            DoubleAnimation xAnimation =
        new DoubleAnimation(oldX, distPosition.X, new Duration(new System.TimeSpan(0, 0, 0, 0, positionAnimationTime)));
            DoubleAnimation yAnimation =
        new DoubleAnimation(oldY, distPosition.Y, new Duration(new System.TimeSpan(0, 0, 0, 0, positionAnimationTime)));
            newTranslateTransform.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            newTranslateTransform.BeginAnimation(TranslateTransform.YProperty, yAnimation);
        }

        /// <summary>
        /// Rotates an image to a given angle respectingly the center of the image canvas.
        /// </summary>
        /// <param name="image">The image to be rotated</param>
        public void RotateImage(Image image)
        {
            TransformGroup transformGroup = image.RenderTransform as TransformGroup;
            RotateTransform oldRotationTransform = transformGroup.Children[1] as RotateTransform;
            RotateTransform newRotationTransform =
                new RotateTransform(oldRotationTransform.Angle, canvasCenterOffset.X, canvasCenterOffset.Y);
            DoubleAnimation angleAnimation =
    new DoubleAnimation(oldRotationTransform.Angle, rotationAngle, new Duration(new System.TimeSpan(0, 0, 0, 0, 500)));
            transformGroup.Children[1] = newRotationTransform;
            newRotationTransform.BeginAnimation(RotateTransform.AngleProperty, angleAnimation);
        }

        /// <summary>
        /// Offsets an image according to the given center of it (third transformation in render transform group.)
        /// </summary>
        /// <param name="image">The image to offset.</param>
        /// <param name="imageCenterOffset"> Distance between the center of the image and its left upper point.</param> 
        /// <param name="offsetAnimationTime">Offset animation time.</param>
        public void OffsetImage(Image image, Vector imageCenterOffset, int offsetAnimationTime)
        {
            TransformGroup tfg = (image.RenderTransform as TransformGroup);
            TranslateTransform posTransform = tfg.Children[2] as TranslateTransform;
            TranslateTransform centerOffsetTransform = new TranslateTransform();
            DoubleAnimation xCenterOffsetAnimation =
        new DoubleAnimation(posTransform.X, imageCenterOffset.X, new Duration(new System.TimeSpan(0, 0, 0, 0, offsetAnimationTime)));
            DoubleAnimation yCenterOffsetAnimation =
        new DoubleAnimation(posTransform.Y, imageCenterOffset.Y, new Duration(new System.TimeSpan(0, 0, 0, 0, offsetAnimationTime)));
            // The transform is replaced only after the animations read the old offset as their
            // start value.
            tfg.Children[2] = centerOffsetTransform;
            centerOffsetTransform.BeginAnimation(TranslateTransform.XProperty, xCenterOffsetAnimation);
            centerOffsetTransform.BeginAnimation(TranslateTransform.YProperty, yCenterOffsetAnimation);
        }
    }
}
