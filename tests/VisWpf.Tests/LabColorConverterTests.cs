/*
 * Checks LabColorConverter on known colours: greys go from sRGB through XYZ to Lab with the right
 * lightness and no colour, and a Lab triple comes back as its sRGB channels.
 */
using VisWpf.Utils.ColorConversion;
using Xunit;

namespace VisWpf.Tests
{
    public class LabColorConverterTests
    {
        private readonly LabColorConverter converter = new LabColorConverter();

        [Theory]
        [InlineData(255, 100.0)]
        [InlineData(0, 0.0)]
        public void GreysConvertToLabWithoutColour(byte level, double lightness)
        {
            double[] lab = converter.ConvertPointFromXYZToLab(converter.ConvertPointFromSRGBToXYZ(level, level, level));

            // The 3 is the number of decimal places both values are rounded to before they are
            // compared.
            Assert.Equal(lightness, lab[0], 3);
            Assert.Equal(0.0, lab[1], 3);
            Assert.Equal(0.0, lab[2], 3);
        }

        [Fact]
        public void LabConvertsBackToSRGB()
        {
            // sRGB (200, 100, 50) in Lab, from the sRGB and CIELAB formulas.
            double[] rgb = converter.ConvertPointFromLabToSRGB(new double[] { 53.6295, 36.3058, 45.3795 });

            // The arrays are compared element by element with no tolerance, so each channel must
            // come back as exactly that whole number.
            Assert.Equal(new double[] { 200, 100, 50 }, rgb);
        }
    }
}
