/*
 * Event data carrying a single distance value, fixed at construction and read-only.
 */
using System;

namespace VisWpf.UI
{
    public class QueryEventArgs : EventArgs
    {
        private double distance;

        public double Distance
        {
            get { return distance; }
        }
       

        public QueryEventArgs(double distance)
        {
            this.distance = distance;
        }
    }
}
