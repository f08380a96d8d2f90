/*
 * Defines bit flags for model kinds; several can be combined in one value.
 */
using System;

namespace SOLTAZO.CommonModels.Calibration
{
    [Flags]
    public enum CalibratableModels
    {
        /// <summary>
        /// Each value is a distinct power of two, so DBHI | HTI equals 5.
        /// </summary>
        DBHI = 1, HT = 2, HTI = 4
    }
}
