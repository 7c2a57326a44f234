/*
 * Runs the navigator's EMD and MDS computations on a background thread and sends every UI effect
 * through the main window's Dispatcher. A null argument builds a new EMDMatrixController from the
 * loaded images, computes the initial MDS positions and has the window create navigator images. An
 * EMDQuery argument reuses the controller stored by such an earlier run to recompute positions and
 * redraw the canvas. As a string observer, it forwards each message to the window's info text box.
 * The busy label is toggled when work starts and again on completion, so the two toggles pair up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using VisWpf.Algorithm;
using VisWpf.UI.Workers;
using VisWpf.MDS;
using System.Windows.Media;
using System.Threading;
using System.Windows;
using VisWpf.ImageInfo;

namespace VisWpf.UI.Workers
{
    public class NavigatorWorker : BackgroundWorker, System.IObserver<string>
    {
        private MDSController mdsController;
        private EMDMatrixController emdController;
        private ImageCloud mainWindow;
        private CanvasObjectController canvasController;
        /// <summary>
        /// Window methods are cached as delegates so Dispatcher.Invoke can run them on the UI
        /// thread.
        /// </summary>
        private Action<string> appendInfoMessage;
        private Action showHideQueryLabel;


        public NavigatorWorker(ImageCloud mainWindow, CanvasObjectController canvasController)
        {
            this.WorkerReportsProgress = true;
            this.mainWindow = mainWindow;
            this.canvasController = canvasController;

            appendInfoMessage = this.mainWindow.AppendInfoMessageToExtractionTextBox;
            showHideQueryLabel = this.mainWindow.ShowHideQueryLabel;

            mdsController = new MDSController(this);
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);

            try
            {
                //Set information to Busy
                mainWindow.Dispatcher.Invoke(showHideQueryLabel);

                //Extract loaded image information
                IList<ImageInfoContainer> containers = new List<ImageInfoContainer>(mainWindow.lbxLoadedImages.Items.Cast<ImageInfoContainer>());

                //if no EMDQuery Object exists
                if (e.Argument == null)
                {
                    //Create EMD Matrix from loaded images
                    emdController = new EMDMatrixController(this, containers);

                    ComputeInitialPositionsAndInvokeNavigatorImageCreation();
                }
                else //Query has been specified
                {
                    // A query run needs emdController from an earlier non-query run; an argument
                    // of another type becomes null through the as cast.
                    executeEmdQueryAndUpdateNavigator(e.Argument as EMDQuery);
                }

                mainWindow.Dispatcher.Invoke(appendInfoMessage, "Done !"); 
            }
            catch (Exception exception)
            {
                // The message is posted before rethrowing, so the error reaches RunWorkerCompleted
                // as e.Error and the tab switch is skipped.
                mainWindow.Dispatcher.Invoke(appendInfoMessage, "Error while executing Matlab Algorithm. Message returned : " + Environment.NewLine + exception.Message);
                throw;
            }
        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
        }

        private void executeEmdQueryAndUpdateNavigator(EMDQuery query)
        {
            // The query updates the controller's EMD matrix, which the MDS step below then reads.
            EMDQueryResult results = emdController.RecomputeImagePositions(query);
            
            if (!results.RangeToSmall)
            {
                // MDS positions replace whatever positions the query result carried before the
                // redraw.
                results.ImagePositions = mdsController.ComputeMDS(emdController.EMDMatrix);
                Action<EMDQueryResult> redrawAction = canvasController.RedrawCanvas;
                mainWindow.Dispatcher.Invoke(redrawAction, results);
            }
            else
            {
                MessageBox.Show("Range to small !");
            }
            
        }

        private void ComputeInitialPositionsAndInvokeNavigatorImageCreation()
        {
            List<Vector> initialPositions = mdsController.ComputeMDS(emdController.EMDMatrix);
            mainWindow.Dispatcher.Invoke(appendInfoMessage, "Loading and scaling Images ...");
            
            //Wait until is message is save appended
            Thread.Sleep(100);

            // Image creation is dispatched after the slider value below, so the slider range is
            // set first.
            Action <List<Vector>> action = mainWindow.InvokeNavigatorImageCreation;

            //Inform the Canvas Controller about the avarage distanc to compute the slider range
            Action<double> sliderAction = canvasController.SetSliderValue;
            mainWindow.Dispatcher.Invoke(sliderAction, this.emdController.AverageDistance);

            mainWindow.Dispatcher.Invoke(action, initialPositions);
        }

        /// <summary>
        /// The base method is not called, so handlers attached to the RunWorkerCompleted event are
        /// not raised.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            if(e.Error == null)
            {
                // The tab switches to the navigator only when the work finished without an
                // exception.
                mainWindow.mainTabControl.SelectedItem = mainWindow.navigatorTab;
            }
            //Set information to Not Busy
            mainWindow.Dispatcher.Invoke(showHideQueryLabel);
        }

        #region Implementation of Observer

        /// <summary>
        /// Completion and error notifications are ignored; only OnNext has an effect.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(string value)
        {
            // Invoke blocks the notifying thread until the UI has appended the message.
            mainWindow.Dispatcher.Invoke(appendInfoMessage, value);
        }

        #endregion
    }
}
