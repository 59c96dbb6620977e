/*
 * Builds the list of QC samples for the active batch and has each one evaluate itself.
 * CreateErrorDetector keeps one shared instance and replaces it only when the quantitation data
 * set or the QC data set changes. CreateQCSamples walks the enabled batch rows of the active batch
 * and pairs each row with its QC configuration row and, if there is one, its ISTD configuration
 * row. Where the configuration names a reference sample, GetReferringSamples adds the batch rows
 * to compare against. UpdateAll rebuilds that list and then calls Evaluate on each sample in
 * batch-row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.Icpms.DataAnalysis;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.Analysis;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.NonPublic;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Instances come only from CreateErrorDetector, because the constructor is private; the last
    /// one created is shared through a static field.
    /// </summary>
    public class IcpQCErrorDetector
    {
        /// <summary>
        /// Holds the most recently created detector. It stays null until CreateErrorDetector has
        /// run once, so GetInstance can return null.
        /// </summary>
        private static IcpQCErrorDetector m_Instance;

        private QuantitationDataSet m_quantDataSet;
        private QCDataSetWrapper m_qcWrapper;
        /// <summary>
        /// Stays null until CreateQCSamples runs, and each call replaces it with a new list.
        /// </summary>
        private List<QCSample> m_qcSampleList;

        private string m_BatchPath;

        private IcpQCErrorDetector(QuantitationDataSet dataSet, QCDataSetWrapper qcWrapper, string batchPath)
        {
            this.m_quantDataSet = dataSet;
            this.m_qcWrapper = qcWrapper;
            this.m_BatchPath = batchPath;
        }

        /// <summary>
        /// Returns the shared detector, creating a new one when none exists, when dataSet is a
        /// different object, or when the wrapper's QCDataSet differs from the cached one. A
        /// different batchPath alone still returns the old instance with its old path. When an
        /// instance already exists, a null qcWrapper throws NullReferenceException at the
        /// comparison.
        /// </summary>
        public static IcpQCErrorDetector CreateErrorDetector(QuantitationDataSet dataSet, QCDataSetWrapper qcWrapper, string batchPath)
        {
            lock (staticLockObj)
            {
                if (m_Instance == null || m_Instance.DataSet != dataSet || qcWrapper.QCDataSet != m_Instance.BatchQCDataSet.QCDataSet)
                {
                    m_Instance = new IcpQCErrorDetector(dataSet, qcWrapper, batchPath);
                }
                return m_Instance;
            }
        }

        public QuantitationDataSet DataSet
        {
            get { return this.m_quantDataSet; }
        }

        public QCDataSetWrapper BatchQCDataSet
        {
            get { return this.m_qcWrapper; }
        }

        /// <summary>
        /// Reads the shared field without taking the lock used by CreateErrorDetector.
        /// </summary>
        public static IcpQCErrorDetector GetInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// The sample list must be rebuilt before evaluation so the samples reflect the current
        /// rows of the active batch.
        /// </summary>
        public void UpdateAll()
        {
            CreateQCSamples();
            foreach (QCSample qcSample in this.m_qcSampleList)
            {
                qcSample.Evaluate();
            }
        }

        /// <summary>
        /// A batch row becomes a QCSample only if it is enabled, has a SampleType, and that type
        /// has a QC configuration row. A reference ID that resolves to nothing, or to a row without
        /// ShortName, throws ApplicationException. In that case the list keeps only the samples
        /// added before the throw.
        /// </summary>
        public void CreateQCSamples()
        {
            this.m_qcSampleList = new List<QCSample>();
            bool average = BatchAnalysisContext.GetActiveBatch().IsAverageMode();
            // The quantitation table can hold rows from several batches, so rows are limited to
            // the active batch's ID.
            string batchIdFilterString = string.Format("BatchID={0}", BatchAnalysisContext.GetActiveBatch().BatchID);
            QuantitationDataSet.BatchRow[] batchRows = (QuantitationDataSet.BatchRow[])this.m_quantDataSet.Batch.Select(batchIdFilterString);
            foreach (QuantitationDataSet.BatchRow batchRow in batchRows)
            {
                if (IcpBatchUtilities.IsSampleDisabled(batchRow))
                {
                    continue;
                }
                QCConfigDataSet.QCSampleRow typedSampleQcRow, typedIstdQcRow;
                typedSampleQcRow = null;
                typedIstdQcRow = null;
                if (!batchRow.IsSampleTypeNull())
                {
                    typedSampleQcRow = m_qcWrapper.GetQCSample(batchRow.SampleType);
                }
                if (typedSampleQcRow != null)
                {
                    // The ISTD configuration is looked up in the same group as the analyte
                    // configuration row.
                    if (!typedSampleQcRow.IsISTDTypeIDNull())
                        typedIstdQcRow = m_qcWrapper.GetQCSample(typedSampleQcRow.GroupID, typedSampleQcRow.ISTDTypeID);
                    QCSample qcSample = new QCSample(batchRow, typedSampleQcRow, typedIstdQcRow, m_BatchPath);

                    QCConfigDataSet.QCSampleRow referSampleRow;
                    if (!typedSampleQcRow.IsReferenceSampleIDNull())
                    {
                        referSampleRow = m_qcWrapper.GetQCSample(typedSampleQcRow.GroupID, typedSampleQcRow.ReferenceSampleID);
                        if (referSampleRow != null)
                        {
                            if (!referSampleRow.IsShortNameNull())
                            {
                                qcSample.ReferringSampleRows = GetReferringSamples(referSampleRow.ShortName, batchRow, average);
                            }
                            else
                            {
                                // ShortName was NULL
                                throw new ApplicationException();
                            }
                        }
                        else
                        {
                            // Referencing sample was not found 
                            throw new ApplicationException();
                        }
                    }

                    // ISTD reference rows are resolved only when the analyte configuration also
                    // has a reference sample ID.
                    if (typedIstdQcRow != null && !typedSampleQcRow.IsReferenceSampleIDNull() && !typedIstdQcRow.IsReferenceSampleIDNull())
                    {
                        referSampleRow = m_qcWrapper.GetQCSample(typedIstdQcRow.GroupID, typedIstdQcRow.ReferenceSampleID);
                        if (referSampleRow != null)
                        {
                            if (!referSampleRow.IsShortNameNull())
                            {
                                qcSample.IstdReferringSampleRows = GetReferringSamples(referSampleRow.ShortName, batchRow, average);
                            }
                            else
                            {
                                // ShortName was NULL
                                throw new ApplicationException();
                            }
                        }
                        else
                        {
                            // Referencing sample was not found 
                            throw new ApplicationException();
                        }
                    }
                    this.m_qcSampleList.Add(qcSample);
                }
            }
        }

        /// <summary>
        /// In average mode this returns every enabled row of the given sample type in the active
        /// batch. Otherwise it returns at most one row: the latest enabled row of that type
        /// acquired at or before the referring row. For example, with matching rows at 10:00 and
        /// 10:05 (disabled) and a referring row at 10:10, the rows are sorted DESC, 10:05 is
        /// skipped and 10:00 is returned. The list is empty if nothing matches.
        /// </summary>
        private List<QuantitationDataSet.BatchRow> GetReferringSamples(string sampleType, QuantitationDataSet.BatchRow referingSampleRow, bool average)
        {
            List<QuantitationDataSet.BatchRow> eqSampleRows = new List<QuantitationDataSet.BatchRow>();

            short batchID = BatchAnalysisContext.GetActiveBatch().BatchID;

            if (average)
            {
                // Single quotes in the sample type are doubled so the name stays inside the quoted
                // DataTable filter literal.
                string eqBatchFilterString = string.Format("BatchID={0} AND SampleType='{1}'", batchID, sampleType.Replace("'", "''"));

                QuantitationDataSet.BatchRow[] eqBatchRows = (QuantitationDataSet.BatchRow[])this.m_quantDataSet.Batch.Select(eqBatchFilterString);
                foreach (QuantitationDataSet.BatchRow eqBatchRow in eqBatchRows)
                {
                    if (IcpBatchUtilities.IsSampleDisabled(eqBatchRow))
                    {
                        continue;
                    }
                    eqSampleRows.Add(eqBatchRow);
                }
            }
            else
            {
                // Formatting with InvariantCulture puts the date between the # delimiters in the
                // invariant form that DataTable expressions parse, whatever the machine's culture
                // is.
                string eqBatchFilterString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "BatchID={0} AND SampleType='{1}' AND AcqDateTime <= #{2}#",
                    batchID, sampleType.Replace("'", "''"), referingSampleRow.AcqDateTime);

                QuantitationDataSet.BatchRow[] eqBatchRows = (QuantitationDataSet.BatchRow[])this.m_quantDataSet.Batch.Select(eqBatchFilterString, "AcqDateTime DESC");
                foreach (QuantitationDataSet.BatchRow eqBatchRow in eqBatchRows)
                {
                    if (IcpBatchUtilities.IsSampleDisabled(eqBatchRow))
                    {
                        continue;
                    }
                    eqSampleRows.Add(eqBatchRow);
                    break;
                }

            }

            return eqSampleRows;
        }
        /// <summary>
        /// The lock object for creating and replacing m_Instance. As a static field initializer it
        /// runs before any static method uses it.
        /// </summary>
        private static Object staticLockObj = new Object();

    }
}
