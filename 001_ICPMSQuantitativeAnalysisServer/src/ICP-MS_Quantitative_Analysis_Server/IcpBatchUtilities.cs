using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis.NonPublic
{
    /// <summary>
    /// Helpers for the rows of an ICP-MS batch.
    /// </summary>
    public static class IcpBatchUtilities
    {
        // a sample is disabled where its DisabledFlag is true; null counts as enabled
        public static bool IsSampleDisabled(QuantitationDataSet.BatchRow batchRow)
        {
            return !batchRow.IsNull("DisabledFlag") && (bool)batchRow["DisabledFlag"];
        }
    }
}
