/*
 * Answers lookups on a QC configuration by building DataTable.Select filter strings. It returns
 * the first matching row cast to its typed class, or null when nothing matches.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Looks up the QC sample types and analytes of a QC configuration.
    /// </summary>
    public class QCDataSetWrapper
    {
        private QCConfigDataSet m_qcDataSet;

        public QCDataSetWrapper(QCConfigDataSet qcDataSet)
        {
            m_qcDataSet = qcDataSet;
        }

        public QCConfigDataSet QCDataSet
        {
            get { return m_qcDataSet; }
        }

        // the QC sample type whose ShortName is the batch row's SampleType
        public QCConfigDataSet.QCSampleRow GetQCSample(string sampleType)
        {
            // Single quotes are doubled, so a'b becomes 'a''b' inside the filter. A null
            // sampleType throws on Replace.
            return (QCConfigDataSet.QCSampleRow)FirstRow(m_qcDataSet.QCSample.Select(
                string.Format("ShortName='{0}'", sampleType.Replace("'", "''"))));
        }

        public QCConfigDataSet.QCSampleRow GetQCSample(int groupID, short qcSampleID)
        {
            return (QCConfigDataSet.QCSampleRow)FirstRow(m_qcDataSet.QCSample.Select(
                string.Format("GroupID={0} AND QCSampleID={1}", groupID, qcSampleID)));
        }

        public QCConfigDataSet.AnalyteRow GetAnalyte(int groupID, short qcSampleID, short compoundID)
        {
            return (QCConfigDataSet.AnalyteRow)FirstRow(m_qcDataSet.Analyte.Select(
                string.Format("GroupID={0} AND QCSampleID={1} AND CompoundID={2}", groupID, qcSampleID, compoundID)));
        }

        /// <summary>
        /// Returns null when nothing matches, so callers must check the result. When several rows
        /// match, only the first one Select returns is used.
        /// </summary>
        private static DataRow FirstRow(DataRow[] rows)
        {
            if (rows.Length > 0)
            {
                return rows[0];
            }
            return null;
        }
    }
}
