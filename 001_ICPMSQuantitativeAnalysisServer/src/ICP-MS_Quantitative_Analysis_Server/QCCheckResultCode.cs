using System;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis.NonPublic
{
    /// <summary>
    /// Result of a QC check; the values are QCSample's result codes.
    /// </summary>
    public enum QCCheckResultCode : short
    {
        IgnoreResult = -2,
        NoResult = -1,
        Pass = 0,
        Fail = 1,
        Critical = 2
    }

    /// <summary>
    /// Name of the QC criteria that failed.
    /// </summary>
    public enum QCCriteriaName
    {
        Fc1,
        Fc2,
        Std
    }
}
