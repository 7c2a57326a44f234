/*
 * Holds a query image URI and a distance, passed as the navigator worker's argument to trigger
 * position recomputation.
 */
using System;

namespace VisWpf.Algorithm
{
    public class EMDQuery
    {
        public Uri imageUri;
        public double distance;
    }
}
