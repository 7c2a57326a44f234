/*
 * Runs non-metric multidimensional scaling through a MATLAB-compiled library. It reads the
 * iteration limit, tolerance and criterion from application settings and passes them to mdscale
 * together with a square distance matrix. It then converts the returned coordinates into 2D
 * vectors. Progress text goes to the observer given in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MathWorks.MATLAB.NET.Arrays;
using VisWpf.Properties;

namespace VisWpf.MDS
{
    public class MDSController : IObservable<string>
    {
        private IObserver<string> observer;

        public MDSController(IObserver<string> observer)
        {
            this.observer = observer;
        }

        private MdScale.Nmds mdsLib = new MdScale.Nmds();

        /// <summary>
        /// Run's the multi-dimensional scaling algorithm for the current EMD-Matrix
        /// </summary>
        /// <returns>A list of 2D-Vectors containing the result</returns>
        public List<Vector> ComputeMDS(double[,] currentEMDMatrix)
        {
            //Setup
            int iterations = Settings.Default.mdsIterations;
            double stressAbort = Settings.Default.stressAbort;
            // A true setting selects the "stress" criterion and false selects "sstress"; the same
            // string is shown in the message and passed to mdscale.
            string criteria = Settings.Default.stress ? "stress" : "sstress";
            observer.OnNext("Starting MDS Algorithm with " + iterations + " max Iterations, ");
            observer.OnNext("trying to achieve " + stressAbort + " minimum " + criteria + " ... ");


            //Compute MDS for EMD-Matrix
            MWNumericArray D = new MWNumericArray(currentEMDMatrix);
            List<Vector> resultList = new List<Vector>();

            // Name/value pairs for statset: MaxIter caps iterations and TolFun is the termination
            // tolerance, both taken from the same settings reported above.
            MWArray[] options = new MWArray[4];
            options[0] = new MWCharArray("MaxIter");
            options[1] = new MWNumericArray(Settings.Default.mdsIterations);
            options[2] = new MWCharArray("TolFun");
            options[3] = new MWNumericArray(Settings.Default.stressAbort);

            MWArray[] parameters = new MWArray[4];
            parameters[0] = new MWCharArray("criterion");
            parameters[1] = new MWCharArray(criteria);
            parameters[2] = new MWCharArray("options");
            // The options structure built by statset becomes the value of the "options" parameter.
            parameters[3] = mdsLib.statset(options);

            // 2.0 asks for two output dimensions, so each row of Y has two columns and corresponds
            // to one row of the input matrix.
            MWArray Y = mdsLib.mdscale(D, 2.0, parameters);

            double[,] result = (double[,])Y.ToArray();
            for (int i = 0; i < result.GetLength(0); i++)
            {
                // Row i becomes the i-th vector, so the list order matches the order of rows in
                // the distance matrix.
                resultList.Add(new Vector(result[i, 0], result[i, 1]));
            }
            observer.OnNext("MDS complete !");
            return resultList;
        }
        #region IObservable<string> Members

        public IDisposable Subscribe(IObserver<string> observer)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
