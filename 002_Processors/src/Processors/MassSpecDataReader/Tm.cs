/*
 * Holds one fixed message text saying that the data reader caught an exception.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Trace messages
    /// </summary>
    internal static class Tm
    {
        internal const string Caught = "MassSpecDataReader caught an exception:";
    }
}
