/*
 * Lets the user drag, pinch-scale and rotate an image, and once a second publishes a JPEG snapshot
 * of it to the view model. During a gesture, the scale, rotate and translate transforms hold the
 * live values. When a gesture ends, TransferTransforms multiplies them into previousTransform and
 * resets them. A tap restores previousTransform to the matrix captured on navigation. The timer
 * renders the image with its current render transform, encodes it and hands the stream over.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Imaging;

namespace CropTest
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the latest snapshot and is replaced on every tick.
        /// </summary>
        WriteableBitmap wb = null;
        DispatcherTimer tmr;

        /// <summary>
        /// Filled from currentTransform on each navigation to the page; Reset writes it into
        /// previousTransform.
        /// </summary>
        Matrix oldMatrix = new Matrix();

        ViewModel.MainViewModel MainVM
        {
            get
            {
                // Requires the DataContext to be a ViewModelLocator; any other value makes the
                // as-cast yield null and this line throw.
                return (this.DataContext as ViewModel.ViewModelLocator).Main;
            }
        }

        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            oldMatrix = currentTransform.Value;

            // Every tick re-renders and publishes a new preview once per second, until
            // OnNavigatedFrom stops the timer; each visit starts a new one.
            tmr = new DispatcherTimer();
            tmr.Tick += new EventHandler(tmr_Tick);
            tmr.Interval = TimeSpan.FromSeconds( 1);
            tmr.Start();
        }

        /// <summary>
        /// Stops the preview timer when the page is left, so returns do not pile up timers.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            tmr.Stop();
        }

        void tmr_Tick(object sender, EventArgs e)
        {
            if (wb != null)
            {
                wb = null;
            }
            

            // Passing the element's own render transform makes the snapshot include the user's
            // current drag, pinch and rotation.
            System.Windows.Media.Transform transform = CustomImage.RenderTransform;

            // Offsets are logged only when the render transform is a single TranslateTransform;
            // for any other transform nothing is written.
            var tt = CustomImage.RenderTransform as TranslateTransform;
            if (tt != null)
            {
                System.Diagnostics.Debug.WriteLine("left: " + tt.Y + ", right: " + tt.X);
            }


            wb = new WriteableBitmap(CustomImage, transform);

            
            var ms = new MemoryStream();
            try
            {
                // Encodes at the bitmap's own pixel size, with orientation 0 and quality 100.
                wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 100);
                // Rewound so the reader of PreviewImage starts at the first byte.
                ms.Position = 0;

                // The view model keeps the published stream open; the finally block disposes it
                // only when encoding or publishing failed.
                MainVM.PreviewImage = ms;
                ms = null;
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }
        }   

        
        private void WhatsOnTheScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Reset();
        }

        
        bool isDragging = false;

        private void OnGestureListenerDragStarted(object sender, DragStartedGestureEventArgs args)
        {
            // A drag counts only when it starts on the image itself, and the flag keeps that
            // choice for the whole drag.
            isDragging = args.OriginalSource == CustomImage;
        }

        private void OnGestureListenerDragDelta(object sender, DragDeltaGestureEventArgs args)
        {
            if (isDragging)
            {
                // Deltas accumulate here; DragCompleted folds the total into previousTransform.
                this.translateTransform.X += args.HorizontalChange;
                this.translateTransform.Y += args.VerticalChange;
            }
        }

        private void OnGestureListenerDragCompleted(object sender, DragCompletedGestureEventArgs args)
        {
            if (isDragging)
            {
                TransferTransforms();
                this.isDragging = false;


            }
        }

        bool isPinching = false;
        Point ptPinchPositionStart;

        private void OnGestureListenerPinchStarted(object sender, PinchStartedGestureEventArgs args)
        {
            this.isPinching = args.OriginalSource == CustomImage;

            if (this.isPinching)
            {
                // Establish the centerpoints for the scaling and rotation
                Point ptElementalCenter =
                    args.GetPosition(CustomImage);
                // Maps the touch point through the accumulated transform, so scaling and rotation
                // pivot on where the fingers touch the image as currently placed.
                ptElementalCenter =
                    this.previousTransform.Transform(ptElementalCenter);
                this.scaleTransform.CenterX = ptElementalCenter.X;
                this.scaleTransform.CenterY = ptElementalCenter.Y;
                this.rotateTransform.CenterX = ptElementalCenter.X;
                this.rotateTransform.CenterY = ptElementalCenter.Y;

                // Establish the initial position of the center of the pinch
                ptPinchPositionStart = args.GetPosition(this);
            }
        }

        private void OnGestureListenerPinchDelta(object sender, PinchGestureEventArgs args)
        {
            if (this.isPinching)
            {
                // DistanceRatio is measured from the pinch start, so it is assigned rather than
                // multiplied; spreading from 100 to 150 pixels gives 1.5. TotalAngleDelta is
                // likewise cumulative.
                this.scaleTransform.ScaleX = args.DistanceRatio;
                this.scaleTransform.ScaleY = args.DistanceRatio;

                this.rotateTransform.Angle = args.TotalAngleDelta;

                Point ptPinchCenter = args.GetPosition(this);

                // Moving the fingers pans the image: a start of (100,200) and a current centre of
                // (130,180) give X = 30 and Y = -20.
                this.translateTransform.X =
                    ptPinchCenter.X - this.ptPinchPositionStart.X;
                this.translateTransform.Y =
                    ptPinchCenter.Y - this.ptPinchPositionStart.Y;
            }
        }

        private void OnGestureListenerPinchCompleted(object sender, PinchGestureEventArgs args)
        {
            if (this.isPinching)
            {
                TransferTransforms();

                this.isPinching = false;
            }
        }

        /// <summary>
        /// Runs at the end of every gesture. Resetting the live transforms to identity afterwards
        /// is what keeps a finished gesture from being applied twice, and lets the next gesture
        /// start from zero.
        /// </summary>
        private void TransferTransforms()
        {
            // Incorporate the existing transform into the previous transform
            this.previousTransform.Matrix = Multiply(this.previousTransform.Matrix, this.currentTransform.Value);


            // Reset the individual transforms to their default values
            this.scaleTransform.ScaleY = this.scaleTransform.ScaleX = 1.0;
            // Centres are cleared as well, so the next pinch sets its own pivot.
            this.scaleTransform.CenterY = this.scaleTransform.CenterX = 0.0;

            this.rotateTransform.Angle = 0.0;
            this.rotateTransform.CenterY = this.rotateTransform.CenterX = 0.0;

            this.translateTransform.Y = this.translateTransform.X = 0.0;
        }

        /// <summary>
        /// Affine product with the row-vector convention, A applied first: if A translates by
        /// (10,0) and B scales by 2, then OffsetX = 10·2 = 20.
        /// </summary>
        private Matrix Multiply(Matrix A, Matrix B)
        {
            return new Matrix(A.M11 * B.M11 + A.M12 * B.M21,
                              A.M11 * B.M12 + A.M12 * B.M22,
                              A.M21 * B.M11 + A.M22 * B.M21,
                              A.M21 * B.M12 + A.M22 * B.M22,
                              A.OffsetX * B.M11 + A.OffsetY * B.M21 + B.OffsetX,
                              A.OffsetX * B.M12 + A.OffsetY * B.M22 + B.OffsetY);
        }


        /// <summary>
        /// Restores the captured matrix and then calls TransferTransforms, which multiplies in any
        /// live gesture values and clears them.
        /// </summary>
        private void Reset()
        {
            System.Diagnostics.Debug.WriteLine("reset");

            previousTransform.Matrix = oldMatrix;

            TransferTransforms();
        }
    }
}
