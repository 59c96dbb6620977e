using System;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis.Analysis
{
    /// <summary>
    /// The batch that is being analysed.
    /// </summary>
    public class BatchAnalysisContext
    {
        private static BatchAnalysisContext m_activeBatch;

        private short m_batchID;
        private bool m_averageMode;

        private BatchAnalysisContext(short batchID, bool averageMode)
        {
            m_batchID = batchID;
            m_averageMode = averageMode;
        }

        public static BatchAnalysisContext GetActiveBatch()
        {
            return m_activeBatch;
        }

        // makes the batch active; in average mode QC samples refer to the average of all reference samples
        public static void SetActiveBatch(short batchID, bool averageMode)
        {
            m_activeBatch = new BatchAnalysisContext(batchID, averageMode);
        }

        public short BatchID
        {
            get { return m_batchID; }
        }

        public bool IsAverageMode()
        {
            return m_averageMode;
        }
    }
}
