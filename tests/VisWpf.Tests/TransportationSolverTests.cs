using System;
using System.Collections.Generic;
using VisWpf.Clustering.Signatures;
using VisWpf.MDS.Transportation;
using Xunit;

namespace VisWpf.Tests
{
    public class TransportationSolverTests
    {
        private static double distance(string solverType, Signature signature1, Signature signature2)
        {
            // As EMDMatrixController does it: the solver gets both signatures, then the distance.
            TransporationSolver solver = solverType == "Russell" ? (TransporationSolver)new RussellSolver() : new VogelSolver();
            solver.Signature1 = signature1;
            solver.Signature2 = signature2;
            return solver.ComputeEarthMoversDistance();
        }

        private static Signature signature(params (double l, double a, double b, int weight)[] parts)
        {
            List<SignaturePart> list = new List<SignaturePart>();
            foreach (var part in parts)
            {
                list.Add(new SignaturePart(new double[] { part.l, part.a, part.b }, part.weight));
            }
            return new Signature(list);
        }

        [Theory]
        [InlineData("Russell")]
        [InlineData("Vogel")]
        public void ASignatureIsAtNoDistanceFromItself(string solverType)
        {
            Signature image = signature((50, 0, 0, 5), (20, 10, -10, 3), (80, -30, 40, 2));

            Assert.Equal(0.0, distance(solverType, image, image), 9);
        }

        [Theory]
        [InlineData("Russell")]
        [InlineData("Vogel")]
        public void OnePartSignaturesAreAtTheDistanceOfTheirCentroids(string solverType)
        {
            Assert.Equal(5.0, distance(solverType, signature((10, 0, 0, 7)), signature((13, 4, 0, 7))), 9);
        }

        [Theory]
        [InlineData("Russell")]
        [InlineData("Vogel")]
        public void TwoPartsASideFillTheCellTheMethodChoosesFirst(string solverType)
        {
            // Supply 3 at L 5 and 1 at L 0, demand 2 at L 0 and 2 at L 10. Vogel takes the row at
            // L 0 first (penalty 10 against 0, 5 and 5), Russell its cell to L 0 (reduced cost
            // 0 - 10 - 5 = -15): 1 unit at cost 0. The row at L 5 then sends 1 unit to L 0 and 2
            // to L 10, each 5 away: 15 over the total flow 4.
            Signature supply = signature((5, 0, 0, 3), (0, 0, 0, 1));
            Signature demand = signature((0, 0, 0, 2), (10, 0, 0, 2));

            Assert.Equal(3.75, distance(solverType, supply, demand), 9);
        }

        [Theory]
        [InlineData("Russell")]
        [InlineData("Vogel")]
        public void SignaturesOfUnequalTotalWeightAreRefused(string solverType)
        {
            Assert.Throws<NotImplementedException>(() => distance(solverType, signature((0, 0, 0, 3)), signature((0, 0, 0, 4))));
        }
    }
}
