/*
 * Converts colors between sRGB, CIE XYZ and CIELAB. The forward path takes 32-bit pixel bytes,
 * linearizes each channel scaled to 0–1, multiplies by an RGB-to-XYZ matrix and then applies the
 * Lab formulas against a reference white. The reverse path undoes each step and rounds to 0–255
 * values. Both matrices are filled once in the constructor and only read afterward.
 */
using System;
using MatrixLibrary;
namespace VisWpf.Utils.ColorConversion
{

    //         We basically dont support CMYK !!!
    class LabColorConverter
    {

        /// <summary>
        /// Maps linear R, G, B column vectors to X, Y, Z; the matrix below maps XYZ back to linear
        /// RGB.
        /// </summary>
        Matrix cieXYZTransform = new Matrix(3, 3);
        Matrix inverseCieXYZTransform = new Matrix(3, 3);

        public LabColorConverter()
        {
            cieXYZTransform[0, 0] = 0.4124564;
            cieXYZTransform[0, 1] = 0.3575761;
            cieXYZTransform[0, 2] = 0.1804375;
            cieXYZTransform[1, 0] = 0.2126729;
            cieXYZTransform[1, 1] = 0.7151522;
            cieXYZTransform[1, 2] = 0.0721750;
            cieXYZTransform[2, 0] = 0.0193339;
            cieXYZTransform[2, 1] = 0.1191920;
            cieXYZTransform[2, 2] = 0.9503041;

            inverseCieXYZTransform[0, 0] = 3.2404542;
            inverseCieXYZTransform[0, 1] = -1.5371385;
            inverseCieXYZTransform[0, 2] = -0.4985314;
            inverseCieXYZTransform[1, 0] = -0.9692660;
            inverseCieXYZTransform[1, 1] = 1.8760108;
            inverseCieXYZTransform[1, 2] = 0.0415560;
            inverseCieXYZTransform[2, 0] = 0.0556434;
            inverseCieXYZTransform[2, 1] = -0.2040259;
            inverseCieXYZTransform[2, 2] = 1.0572252;
        }

        public double[][] ConvertSRGBArrayToLab(byte[] imageBytes)
        {
            // Each pixel takes four bytes in blue, green, red order with the fourth ignored, so a
            // 320 by 240 image gives 76800 Lab triples.
            double[][] labBytes = new double[imageBytes.Length / 4][];
            for (int i = 0; i < imageBytes.Length; i += 4)
            {
                double[] pixelVector = ConvertPointFromSRGBToXYZ(imageBytes[i + 2],      //Red
                                                                imageBytes[i + 1],       //Green
                                                                imageBytes[i + 0]);      //Blue
                labBytes[i / 4] = ConvertPointFromXYZToLab(pixelVector);
            }
            return labBytes;
        }

        public double[] ConvertPointFromSRGBToXYZ(byte r, byte g, byte b)
        {
            Matrix pixelVector = new Matrix(3, 1);

            // Channels are scaled to 0–1 and linearized before the matrix, which works on linear
            // values.
            double red = r / 255.0;
            double green = g / 255.0;
            double blue = b / 255.0;

            pixelVector[0, 0] = mapToLinearRgb(red);

            pixelVector[1, 0] = mapToLinearRgb(green);
            pixelVector[2, 0] = mapToLinearRgb(blue);
            Matrix xyzVector = Matrix.Multiply(cieXYZTransform, pixelVector);
            return new double[] { xyzVector[0, 0], xyzVector[1, 0], xyzVector[2, 0] };
        }

        public double[] ConvertPointFromXYZToLab(double[] vector)
        {
            // X and Z are divided by 0.95047 and 1.08883, which equal the first and third matrix
            // row sums, so full white maps to about 1, 1, 1.
            double x = (vector[0] * 100.0) / 95.047;
            double y = (vector[1] * 100.0) / 100.0;
            double z = (vector[2] * 100.0) / 108.883;

            // White gives f = 1 on every axis, so L = 100 and a = b = 0; black gives f = 16/116,
            // so L = 0.
            double l = (116 * toLabFunction(y) - 16);
            double a = (500 * (toLabFunction(x) - toLabFunction(y)));
            double b = (200 * (toLabFunction(y) - toLabFunction(z)));

            return new double[] { l, a, b };
        }
        /**
         *  From:  http://en.wikipedia.org/wiki/Lab_color_space
         */
        public double[] ConvertPointFromLabToXYZ(double[] labVector)
        {
            double epsilon = 0.008856;   // Intent is 216/24389
            double k = 903.3;    // Intent is 24389/27
            double xr = Math.Pow(fromLabFunctionFx(labVector[0], labVector[1]), 3);
            double yr;
            double zr = Math.Pow(fromLabFunctionFz(labVector[0], labVector[2]), 3);
            // Below the threshold the cube is replaced by the linear segment, which undoes the
            // lower branch of toLabFunction.
            if (xr <= epsilon)
            {
                xr = ((116 * fromLabFunctionFx(labVector[0], labVector[1])) - 16) / k;
            }
            // L is tested against k times epsilon, about 8, instead of cubing f(y).
            if (labVector[0] > (k * epsilon))
            {
                yr = Math.Pow(fromLabFunctionFy(labVector[0]), 3);
            }
            else
            {
                yr = labVector[0] / k;
            }

            if (zr <= epsilon)
            {
                zr = ((116 * fromLabFunctionFz(labVector[0], labVector[2])) - 16) / k;
            }
            double x = xr * 95.047;
            double y = yr * 100;
            double z = zr * 108.883;
            // Scales back to the 0–1 range that ConvertPointFromXYZToSRGB takes as input.
            return new double[] { x / 100, y / 100, z / 100 };
        }


        public double[] ConvertPointFromXYZToSRGB(double[] xyzVector)
        {
            Matrix pixelVector = new Matrix(3, 1);

            pixelVector[0, 0] = xyzVector[0];
            pixelVector[1, 0] = xyzVector[1];
            pixelVector[2, 0] = xyzVector[2];

            Matrix rgbVector = Matrix.Multiply(inverseCieXYZTransform, pixelVector);

            rgbVector[0, 0] = mapFromLinearRgb(rgbVector[0, 0]);
            rgbVector[1, 0] = mapFromLinearRgb(rgbVector[1, 0]);
            rgbVector[2, 0] = mapFromLinearRgb(rgbVector[2, 0]);
            // Results are rounded but not clamped, so colors outside the sRGB gamut can give
            // values below 0 or above 255.
            rgbVector[0, 0] *= 255;
            rgbVector[1, 0] *= 255;
            rgbVector[2, 0] *= 255;
            rgbVector[0, 0] = Math.Round(rgbVector[0, 0], 0);
            rgbVector[1, 0] = Math.Round(rgbVector[1, 0], 0);
            rgbVector[2, 0] = Math.Round(rgbVector[2, 0], 0);

            return new double[] { rgbVector[0, 0], rgbVector[1, 0], rgbVector[2, 0] };
        }

        public double[] ConvertPointFromLabToSRGB(double[] labVector)
        {
            double[] xyzVector = ConvertPointFromLabToXYZ(labVector);
            return ConvertPointFromXYZToSRGB(xyzVector);
        }


        /// <summary>
        /// Undoes mapToLinearRgb; e.g. linear 0.214 maps back to about 0.5.
        /// </summary>
        private double mapFromLinearRgb(double sRGBColor)
        {
            if (sRGBColor <= 0.0031308)
            {
                return 12.92 * sRGBColor;
            }
            else
            {
                return Math.Pow(sRGBColor, 1.0 / 2.4) * 1.055 - 0.055;
            }
        }

        /// <summary>
        /// E.g. byte 10 is 0.0392, on the linear segment, giving 0.00304; 0.5 is on the power
        /// segment, giving about 0.214.
        /// </summary>
        private double mapToLinearRgb(double sRGBColor)
        {
            if (sRGBColor <= 0.04045)
            {
                return sRGBColor / 12.92;
            }
            else
            {
                return Math.Pow(((sRGBColor + 0.055) / 1.055), 2.4);
            }
        }

        /**
         * This method is part of the reversible transformation from XYZ to Lab Color Space
         */
        private double toLabFunction(double coord)
        {
            // Cube root above the threshold and linear segment below it; both give about 0.207 at
            // the threshold.
            if (coord > 0.008856)
            {
                return Math.Pow(coord, 1.0 / 3.0);
            }
            else
            {
                return (903.3 * coord + 16) / 116;
            }
        }

        /**
         *  from:  http://de.wikipedia.org/wiki/Lab-Farbraum#Umrechnungsformeln_von_Lab_in_XYZ 
         */
        private double fromLabFunctionFy(double l)
        {
            // Inverts L = 116 f(y) - 16; the callers below then recover f(x) = f(y) + a/500 and
            // f(z) = f(y) - b/200.
            return (l + 16) / 116;
        }

        private double fromLabFunctionFz(double l, double b)
        {
            return fromLabFunctionFy(l) - b / 200;
        }

        private double fromLabFunctionFx(double l, double a)
        {
            return a / 500 + fromLabFunctionFy(l);
        }

    }
}
