using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SOLTAZO.Management.Command
{
    /// <summary>
    /// represents a range of integers as an argument
    /// </summary>
    internal class IntRangeArg
    {
        #region Constructors

        /// <summary>
        /// creates a new instance of IntRangeArg
        /// </summary>
        /// <param name="arg">i.e. 1..12</param>
        public IntRangeArg(string arg)
        {
            Text = arg;
            Initialize(arg);
        }
        #endregion

        #region Properties

        public string Text { get; private set; }

        public int StartIndex { get; private set; }

        public int EndIndex { get; private set; }

        public int Length { get; private set; }
        #endregion

        #region Methods

        private void Initialize(string arg)
        {
            // Splitting on '..' must leave exactly two parts. '1..2..3' gives three and throws;
            // '1...2' leaves '.2', which is not an int.
            var split = Regex.Split(arg, @"\.\.");
            if (split.Length != 2)
            {
                throw new ArgumentException($"Failed to parse number range for argument: {arg}\r\nIf this argument is not intended to be interperted as number range, remove any '..' character combinations from the expression.", arg);
            }
            // Attempt to parse indices
            if (!int.TryParse(split[0], out var start) || start < 0 || !int.TryParse(split[1], out var end) || end < 0)
            {
                throw new ArgumentException($"Failed to parse number range for argument: {arg}\r\nThe start or end index must be a whole number >=0", arg);
            }
            // If different, verify the ascending order is correct -- end cannot be smaller than start
            if (start > end)
            {
                throw new ArgumentException($"Failed to parse number range for argument: {arg}\r\nThe start range index must be <= the end range index", arg);
            }
            // By here 0 <= start <= end, so equal bounds give a one-element range.
            StartIndex = start;
            EndIndex = end;
            // end == 0 forces start == 0, so this gives the same 1 as the general formula. '2..5'
            // gives 5 - 2 + 1 = 4.
            if (end == 0)
            {
                Length = 1;
            }
            else
            {
                Length = end - start + 1;
            }
        }

        /// <summary>
        /// gets a list of every integer within the range defined
        /// </summary>
        /// <returns></returns>
        public List<int> Expand()
        {
            List<int> numList = new List<int>(Length);
            // Both bounds are inclusive: '2..5' expands to 2, 3, 4, 5.
            for (int i = StartIndex; i <= EndIndex; i++)
            {
                numList.Add(i);
            }
            return numList;
        }

        public override string ToString()
        {
            // Returns the text as written, so logs show '1..12' rather than the expanded numbers.
            return Text;
        }
        #endregion
    }
}
