// Stand-in for MdScale, the compiled MATLAB component behind Image Cloud's layout, whose runtime
// can't be had here. statset and mdscale follow MATLAB's statset and mdscale: non-metric
// multidimensional scaling under Kruskal's stress or squared stress, started from classical scaling.
using System;
using System.Collections.Generic;
using MathWorks.MATLAB.NET.Arrays;

namespace MdScale
{
    public class Nmds
    {
        /// <summary>
        /// Bundles name and value pairs (MaxIter, TolFun) for the 'options' parameter of mdscale.
        /// </summary>
        public MWArray statset(MWArray[] nameValuePairs)
        {
            return new NameValueArray(nameValuePairs);
        }

        /// <summary>
        /// Returns an n x dimensions configuration whose pairwise distances fit the n x n
        /// dissimilarities; reads the pairs 'criterion' ("stress" or "sstress") and 'options'.
        /// </summary>
        public MWArray mdscale(MWArray dissimilarities, double dimensions, MWArray[] nameValuePairs)
        {
            double[,] d = (double[,])dissimilarities.ToArray();
            string criterion = "stress";
            int maxIter = 200;
            double tolFun = 1e-4;
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                string name = nameValuePairs[i].ToString();
                if (name == "criterion")
                {
                    criterion = nameValuePairs[i + 1].ToString();
                }
                else if (name == "options")
                {
                    MWArray[] options = (MWArray[])nameValuePairs[i + 1].ToArray();
                    for (int j = 0; j + 1 < options.Length; j += 2)
                    {
                        double value = ((double[,])options[j + 1].ToArray())[0, 0];
                        if (options[j].ToString() == "MaxIter")
                        {
                            maxIter = (int)value;
                        }
                        else if (options[j].ToString() == "TolFun")
                        {
                            tolFun = value;
                        }
                    }
                }
            }
            if (criterion != "stress" && criterion != "sstress")
            {
                throw new ArgumentException("Unknown criterion " + criterion);
            }
            bool squared = criterion == "sstress";

            double[,] x = classicalScaling(d, (int)dimensions);
            List<int[]> pairs = orderPairs(d);
            double[] disparities;
            double stress = computeStress(pairs, x, squared, out disparities);
            // Step length relative to the size of the configuration; grows after a success and
            // halves after a failure.
            double step = 0.1;
            for (int iteration = 0; iteration < maxIter && stress > 0 && step > 1e-12; iteration++)
            {
                double[,] gradient = computeGradient(x, disparities, squared, stress);
                double gradientNorm = norm(gradient);
                if (gradientNorm == 0)
                {
                    break;
                }
                double factor = step * norm(x) / gradientNorm;
                double[,] candidate = (double[,])x.Clone();
                for (int i = 0; i < x.GetLength(0); i++)
                {
                    for (int k = 0; k < x.GetLength(1); k++)
                    {
                        candidate[i, k] -= factor * gradient[i, k];
                    }
                }
                double[] candidateDisparities;
                double candidateStress = computeStress(pairs, candidate, squared, out candidateDisparities);
                if (candidateStress < stress)
                {
                    bool converged = stress - candidateStress < tolFun;
                    x = candidate;
                    disparities = candidateDisparities;
                    stress = candidateStress;
                    step *= 1.5;
                    if (converged)
                    {
                        break;
                    }
                }
                else
                {
                    step /= 2;
                }
            }
            return new MWNumericArray(x);
        }

        /// <summary>
        /// The pairs i &lt; j as { i, j, number }, numbered row by row over the upper triangle and
        /// ordered by their dissimilarity.
        /// </summary>
        private static List<int[]> orderPairs(double[,] d)
        {
            int n = d.GetLength(0);
            List<int[]> pairs = new List<int[]>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    pairs.Add(new int[] { i, j, pairs.Count });
                }
            }
            // Ties in d keep the pairs' own order, so the regression is deterministic.
            pairs.Sort((p, q) => d[p[0], p[1]] != d[q[0], q[1]] ? d[p[0], p[1]].CompareTo(d[q[0], q[1]]) : p[2].CompareTo(q[2]));
            return pairs;
        }

        /// <summary>
        /// Normalised stress-1 of the distances (squared distances for sstress) against their
        /// disparities, the monotone regression of the distances on the pairs' order.
        /// </summary>
        private static double computeStress(List<int[]> pairs, double[,] x, bool squared, out double[] disparities)
        {
            double[] fitted = new double[pairs.Count];
            for (int k = 0; k < pairs.Count; k++)
            {
                fitted[k] = fittedValue(x, pairs[k][0], pairs[k][1], squared);
            }
            double[] regression = monotoneRegression(fitted);

            disparities = new double[pairs.Count];
            double raw = 0;
            double scale = 0;
            for (int k = 0; k < pairs.Count; k++)
            {
                disparities[pairs[k][2]] = regression[k];
                raw += (fitted[k] - regression[k]) * (fitted[k] - regression[k]);
                scale += fitted[k] * fitted[k];
            }
            return scale == 0 ? 0 : Math.Sqrt(raw / scale);
        }

        /// <summary>
        /// Direction of the stress gradient with the disparities held fixed (a positive multiple
        /// of it; the caller scales the step); pairs are numbered row by row over the upper
        /// triangle, as in orderPairs.
        /// </summary>
        private static double[,] computeGradient(double[,] x, double[] disparities, bool squared, double stress)
        {
            int n = x.GetLength(0);
            int dims = x.GetLength(1);
            double[,] gradient = new double[n, dims];
            int pair = 0;
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++, pair++)
                {
                    double distance = Math.Sqrt(fittedValue(x, i, j, true));
                    if (distance == 0)
                    {
                        continue;
                    }
                    double fitted = squared ? distance * distance : distance;
                    // Derivative of the fitted value along the pair's direction.
                    double slope = squared ? 2 * distance : 1;
                    double coefficient = slope * (fitted - disparities[pair] - stress * stress * fitted);
                    for (int k = 0; k < dims; k++)
                    {
                        double change = coefficient * (x[i, k] - x[j, k]) / distance;
                        gradient[i, k] += change;
                        gradient[j, k] -= change;
                    }
                }
            }
            return gradient;
        }

        private static double fittedValue(double[,] x, int i, int j, bool squared)
        {
            double sum = 0;
            for (int k = 0; k < x.GetLength(1); k++)
            {
                sum += (x[i, k] - x[j, k]) * (x[i, k] - x[j, k]);
            }
            return squared ? sum : Math.Sqrt(sum);
        }

        /// <summary>
        /// Pool adjacent violators: the non-decreasing sequence closest to values in least squares.
        /// </summary>
        private static double[] monotoneRegression(double[] values)
        {
            List<double> means = new List<double>();
            List<int> sizes = new List<int>();
            foreach (double value in values)
            {
                means.Add(value);
                sizes.Add(1);
                while (means.Count > 1 && means[means.Count - 2] > means[means.Count - 1])
                {
                    int last = means.Count - 1;
                    int size = sizes[last - 1] + sizes[last];
                    means[last - 1] = (means[last - 1] * sizes[last - 1] + means[last] * sizes[last]) / size;
                    sizes[last - 1] = size;
                    means.RemoveAt(last);
                    sizes.RemoveAt(last);
                }
            }
            double[] result = new double[values.Length];
            int index = 0;
            for (int block = 0; block < means.Count; block++)
            {
                for (int k = 0; k < sizes[block]; k++)
                {
                    result[index++] = means[block];
                }
            }
            return result;
        }

        /// <summary>
        /// Torgerson's classical scaling: the leading eigenvectors of the double-centred squared
        /// dissimilarities, found by power iteration from fixed start vectors.
        /// </summary>
        private static double[,] classicalScaling(double[,] d, int dimensions)
        {
            int n = d.GetLength(0);
            double[,] b = new double[n, n];
            double[] rowMeans = new double[n];
            double grandMean = 0;
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    b[i, j] = -0.5 * d[i, j] * d[i, j];
                    rowMeans[i] += b[i, j] / n;
                }
                grandMean += rowMeans[i] / n;
            }
            // The shift makes every eigenvalue non-negative, so power iteration finds the largest.
            double shift = 0;
            for (int i = 0; i < n; i++)
            {
                double rowSum = 0;
                for (int j = 0; j < n; j++)
                {
                    b[i, j] = b[i, j] - rowMeans[i] - rowMeans[j] + grandMean;
                    rowSum += Math.Abs(b[i, j]);
                }
                shift = Math.Max(shift, rowSum);
            }

            double[,] x = new double[n, dimensions];
            List<double[]> found = new List<double[]>();
            for (int k = 0; k < dimensions; k++)
            {
                double[] v = new double[n];
                for (int i = 0; i < n; i++)
                {
                    v[i] = Math.Pow(i + 1, k + 1);
                }
                v = orthonormalise(v, found);
                for (int iteration = 0; iteration < 1000 && v != null; iteration++)
                {
                    double[] w = new double[n];
                    for (int i = 0; i < n; i++)
                    {
                        for (int j = 0; j < n; j++)
                        {
                            w[i] += (b[i, j] + (i == j ? shift : 0)) * v[j];
                        }
                    }
                    v = orthonormalise(w, found);
                }
                if (v == null)
                {
                    break;
                }
                double eigenvalue = 0;
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        eigenvalue += v[i] * b[i, j] * v[j];
                    }
                }
                for (int i = 0; i < n; i++)
                {
                    x[i, k] = Math.Sqrt(Math.Max(eigenvalue, 0)) * v[i];
                }
                found.Add(v);
            }
            return x;
        }

        /// <summary>
        /// Centres v, removes its parts along the found unit vectors and scales it to unit length;
        /// null when nothing is left.
        /// </summary>
        private static double[] orthonormalise(double[] v, List<double[]> found)
        {
            double mean = 0;
            foreach (double value in v)
            {
                mean += value / v.Length;
            }
            for (int i = 0; i < v.Length; i++)
            {
                v[i] -= mean;
            }
            foreach (double[] u in found)
            {
                double dot = 0;
                for (int i = 0; i < v.Length; i++)
                {
                    dot += v[i] * u[i];
                }
                for (int i = 0; i < v.Length; i++)
                {
                    v[i] -= dot * u[i];
                }
            }
            double length = 0;
            foreach (double value in v)
            {
                length += value * value;
            }
            length = Math.Sqrt(length);
            if (length < 1e-12)
            {
                return null;
            }
            for (int i = 0; i < v.Length; i++)
            {
                v[i] /= length;
            }
            return v;
        }

        private static double norm(double[,] values)
        {
            double sum = 0;
            foreach (double value in values)
            {
                sum += value * value;
            }
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// The struct that statset returns: ToArray gives back the name and value pairs.
        /// </summary>
        private class NameValueArray : MWArray
        {
            private MWArray[] pairs;

            public NameValueArray(MWArray[] pairs)
            {
                this.pairs = (MWArray[])pairs.Clone();
            }

            public override Array ToArray()
            {
                return (MWArray[])pairs.Clone();
            }
        }
    }
}
