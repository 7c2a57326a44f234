// Stand-in for the MATLAB runtime's MathWorks.MATLAB.NET.Arrays, which can't be had here: plain
// .NET arrays behind the members that Image Cloud and the MdScale stand-in call.
using System;

namespace MathWorks.MATLAB.NET.Arrays
{
    public abstract class MWArray
    {
        /// <summary>
        /// The array's values as a .NET array.
        /// </summary>
        public abstract Array ToArray();
    }

    public class MWNumericArray : MWArray
    {
        private double[,] values;

        /// <summary>
        /// A 1 x 1 array holding the scalar.
        /// </summary>
        public MWNumericArray(double scalar)
        {
            values = new double[,] { { scalar } };
        }

        public MWNumericArray(double[,] values)
        {
            this.values = (double[,])values.Clone();
        }

        public override Array ToArray()
        {
            return (double[,])values.Clone();
        }
    }

    public class MWCharArray : MWArray
    {
        private string text;

        public MWCharArray(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// A 1 x n array of the characters.
        /// </summary>
        public override Array ToArray()
        {
            char[,] characters = new char[1, text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                characters[0, i] = text[i];
            }
            return characters;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
