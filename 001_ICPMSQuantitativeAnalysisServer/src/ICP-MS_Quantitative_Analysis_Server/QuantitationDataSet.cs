/*
 * Defines a quantitation batch as a DataSet built in code with three tables: Batch (one row per
 * sample), TargetCompound (one row per compound of a sample) and Calibration (one row per
 * calibration level). They share BatchID and SampleID columns that are matched by value, since no
 * keys or relations are declared. Input columns are read-only on the typed rows, while the QC
 * result columns have setters and Set...Null methods so a QC run can write or clear them before
 * Program saves the set with WriteXml. Typed getters cast the raw cell, so reading a DBNull throws
 * InvalidCastException.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Typed DataSet of a quantitation batch: its samples, their compounds and the calibration levels.
    /// </summary>
    public class QuantitationDataSet : DataSet
    {
        /// <summary>
        /// Created once in the constructor and kept beside Tables, so Batch, TargetCompound and
        /// Calibration always return the same table objects that ReadXml fills.
        /// </summary>
        private BatchDataTable m_tableBatch;
        private TargetCompoundDataTable m_tableTargetCompound;
        private CalibrationDataTable m_tableCalibration;

        /// <summary>
        /// The name passed to each table constructor is what ReadXml and WriteXml match to element
        /// names, so renaming a table changes the batch file format.
        /// </summary>
        public QuantitationDataSet()
        {
            DataSetName = "QuantitationDataSet";
            m_tableBatch = new BatchDataTable();
            Tables.Add(m_tableBatch);
            m_tableTargetCompound = new TargetCompoundDataTable();
            Tables.Add(m_tableTargetCompound);
            m_tableCalibration = new CalibrationDataTable();
            Tables.Add(m_tableCalibration);
        }

        public BatchDataTable Batch
        {
            get { return m_tableBatch; }
        }

        public TargetCompoundDataTable TargetCompound
        {
            get { return m_tableTargetCompound; }
        }

        public CalibrationDataTable Calibration
        {
            get { return m_tableCalibration; }
        }

        /// <summary>
        /// The Batch table.
        /// </summary>
        public class BatchDataTable : DataTable
        {
            /// <summary>
            /// The first six columns describe the sample, and FailedQCCriteriaName through
            /// ISTDCheckPassFail hold QC results that Program prints per row after the QC run.
            /// DisabledFlag has no typed accessor; IcpBatchUtilities.IsSampleDisabled reads it by
            /// name and treats DBNull as enabled.
            /// </summary>
            public BatchDataTable() : base("Batch")
            {
                Columns.Add("BatchID", typeof(short));
                Columns.Add("SampleID", typeof(int));
                Columns.Add("SampleType", typeof(string));
                Columns.Add("AcqDateTime", typeof(DateTime));
                Columns.Add("DataFileName", typeof(string));
                Columns.Add("DisabledFlag", typeof(bool));
                Columns.Add("FailedQCCriteriaName", typeof(string));
                Columns.Add("NumAllowedQCFailure", typeof(int));
                Columns.Add("NumQCFailure", typeof(int));
                Columns.Add("NumAllowedISTDFailure", typeof(int));
                Columns.Add("NumISTDFailure", typeof(int));
                Columns.Add("QCCheckPassFail", typeof(string));
                Columns.Add("ISTDCheckPassFail", typeof(string));
            }

            /// <summary>
            /// With NewRowFromBuilder, this makes every row of this table a BatchRow, so casts such
            /// as Program's (BatchRow)dataSet.Batch.Rows[0] succeed.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(BatchRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BatchRow(builder);
            }
        }

        /// <summary>
        /// A row of the Batch table.
        /// </summary>
        public class BatchRow : DataRow
        {
            internal BatchRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Unlike the QCConfigDataSet rows, these getters cast the cell directly, so a DBNull
            /// throws InvalidCastException without naming the column. Among the input columns, only
            /// SampleType has an IsNull check.
            /// </summary>
            public short BatchID
            {
                get { return (short)this["BatchID"]; }
            }

            public int SampleID
            {
                get { return (int)this["SampleID"]; }
            }

            public string SampleType
            {
                get { return (string)this["SampleType"]; }
            }

            public bool IsSampleTypeNull()
            {
                return IsNull("SampleType");
            }

            /// <summary>
            /// ReadXml converts the stored text to DateTime from the column type. There is no
            /// IsNull check, so a row without a value throws when this is read.
            /// </summary>
            public DateTime AcqDateTime
            {
                get { return (DateTime)this["AcqDateTime"]; }
            }

            public string DataFileName
            {
                get { return (string)this["DataFileName"]; }
            }

            /// <summary>
            /// FailedQCCriteriaName has a setter and SetFailedQCCriteriaNameNull but no IsNull
            /// check. Program therefore reads it through the untyped indexer, where a DBNull prints
            /// as an empty field instead of throwing.
            /// </summary>
            public string FailedQCCriteriaName
            {
                get { return (string)this["FailedQCCriteriaName"]; }
                set { this["FailedQCCriteriaName"] = value; }
            }

            /// <summary>
            /// Clearing to DBNull rather than an empty string leaves the element out of the XML
            /// that WriteXml saves.
            /// </summary>
            public void SetFailedQCCriteriaNameNull()
            {
                this["FailedQCCriteriaName"] = Convert.DBNull;
            }

            /// <summary>
            /// The four failure counters are ints whose getters throw on DBNull, and they have no
            /// Set...Null method. Program prints them as counted/allowed pairs, so two QC failures
            /// with three allowed appear as 2/3.
            /// </summary>
            public int NumAllowedQCFailure
            {
                get { return (int)this["NumAllowedQCFailure"]; }
                set { this["NumAllowedQCFailure"] = value; }
            }

            public int NumQCFailure
            {
                get { return (int)this["NumQCFailure"]; }
                set { this["NumQCFailure"] = value; }
            }

            public int NumAllowedISTDFailure
            {
                get { return (int)this["NumAllowedISTDFailure"]; }
                set { this["NumAllowedISTDFailure"] = value; }
            }

            public int NumISTDFailure
            {
                get { return (int)this["NumISTDFailure"]; }
                set { this["NumISTDFailure"] = value; }
            }

            /// <summary>
            /// Program tests IsQCCheckPassFailNull to decide whether a sample gets a summary line,
            /// so SetQCCheckPassFailNull removes that sample from the output.
            /// </summary>
            public string QCCheckPassFail
            {
                get { return (string)this["QCCheckPassFail"]; }
                set { this["QCCheckPassFail"] = value; }
            }

            public bool IsQCCheckPassFailNull()
            {
                return IsNull("QCCheckPassFail");
            }

            public void SetQCCheckPassFailNull()
            {
                this["QCCheckPassFail"] = Convert.DBNull;
            }

            /// <summary>
            /// ISTDCheckPassFail can be set or cleared but has no IsNull check, so reading it while
            /// it is DBNull throws.
            /// </summary>
            public string ISTDCheckPassFail
            {
                get { return (string)this["ISTDCheckPassFail"]; }
                set { this["ISTDCheckPassFail"] = value; }
            }

            public void SetISTDCheckPassFailNull()
            {
                this["ISTDCheckPassFail"] = Convert.DBNull;
            }
        }

        /// <summary>
        /// The TargetCompound table.
        /// </summary>
        public class TargetCompoundDataTable : DataTable
        {
            /// <summary>
            /// Each row is one compound of one sample, identified by BatchID, SampleID and
            /// CompoundID. Columns from RAmount onward have setters. The QCMainCriteria* and
            /// QCFilterCriteria* columns parallel the Main* and Filter* limit columns of the
            /// Analyte configuration table: Main keeps separate Error1 and Error2 limits, while
            /// Filter has one upper and one lower limit.
            /// </summary>
            public TargetCompoundDataTable() : base("TargetCompound")
            {
                Columns.Add("BatchID", typeof(short));
                Columns.Add("SampleID", typeof(int));
                Columns.Add("CompoundID", typeof(short));
                Columns.Add("CompoundName", typeof(string));
                // MZ is a double while QCResult takes mass as an int, so passing MZ there needs an
                // explicit conversion.
                Columns.Add("MZ", typeof(double));
                Columns.Add("TuneStep", typeof(int));
                // ISTDFlag and TuneStep have no IsNull check and throw on DBNull, while FQUsedFlag
                // does have one.
                Columns.Add("ISTDFlag", typeof(bool));
                Columns.Add("FQUsedFlag", typeof(bool));
                Columns.Add("AverageConcentration", typeof(double));
                Columns.Add("Multiplier", typeof(double));
                Columns.Add("CurveFitR", typeof(double));
                Columns.Add("AverageTargetResponse", typeof(double));
                Columns.Add("ISTDRecoveryPercent", typeof(double));
                Columns.Add("CPSSD", typeof(double));
                Columns.Add("RAmount", typeof(double));
                Columns.Add("ROrRPDRefValue", typeof(double));
                Columns.Add("QCMainCriteriaMeasuredValue", typeof(double));
                Columns.Add("QCMainCriteriaUpperExpectedValue", typeof(double));
                Columns.Add("QCMainCriteriaLowerExpectedValue", typeof(double));
                Columns.Add("QCMainCriteriaUpperError1Limit", typeof(double));
                Columns.Add("QCMainCriteriaUpperError2Limit", typeof(double));
                Columns.Add("QCMainCriteriaLowerError1Limit", typeof(double));
                Columns.Add("QCMainCriteriaLowerError2Limit", typeof(double));
                Columns.Add("QCFilterCriteriaMeasuredValue", typeof(double));
                Columns.Add("QCFilterCriteriaUpperExpectedValue", typeof(double));
                Columns.Add("QCFilterCriteriaLowerExpectedValue", typeof(double));
                Columns.Add("QCFilterCriteriaUpperLimit", typeof(double));
                Columns.Add("QCFilterCriteriaLowerLimit", typeof(double));
                // The three bool flags and QCTotalErrorFlag can be set or cleared but cannot be
                // tested for null through the typed row. Call IsNull with the column name before
                // reading them if they may be unset.
                Columns.Add("QCReportFlag", typeof(bool));
                Columns.Add("QCCheckedFlag", typeof(bool));
                Columns.Add("QCFailedFlag", typeof(bool));
                Columns.Add("QCFilterCriteriaErrorFlag", typeof(string));
                Columns.Add("QCMainCriteriaErrorFlag", typeof(string));
                Columns.Add("QCTotalErrorFlag", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(TargetCompoundRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TargetCompoundRow(builder);
            }
        }

        /// <summary>
        /// A row of the TargetCompound table.
        /// </summary>
        public class TargetCompoundRow : DataRow
        {
            internal TargetCompoundRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Rows are tied to their Batch row only by equal BatchID and SampleID values. There is
            /// no DataRelation to navigate, so find them with Select or by scanning.
            /// </summary>
            public short BatchID
            {
                get { return (short)this["BatchID"]; }
            }

            public int SampleID
            {
                get { return (int)this["SampleID"]; }
            }

            public short CompoundID
            {
                get { return (short)this["CompoundID"]; }
            }

            public string CompoundName
            {
                get { return (string)this["CompoundName"]; }
            }

            public bool IsCompoundNameNull()
            {
                return IsNull("CompoundName");
            }

            public double MZ
            {
                get { return (double)this["MZ"]; }
            }

            public int TuneStep
            {
                get { return (int)this["TuneStep"]; }
            }

            public bool ISTDFlag
            {
                get { return (bool)this["ISTDFlag"]; }
            }

            public bool FQUsedFlag
            {
                get { return (bool)this["FQUsedFlag"]; }
            }

            public bool IsFQUsedFlagNull()
            {
                return IsNull("FQUsedFlag");
            }

            /// <summary>
            /// Each measured value from AverageConcentration to CPSSD has an IsNull method. Test it
            /// first, because an absent value throws InvalidCastException instead of reading as 0.
            /// </summary>
            public double AverageConcentration
            {
                get { return (double)this["AverageConcentration"]; }
            }

            public bool IsAverageConcentrationNull()
            {
                return IsNull("AverageConcentration");
            }

            public double Multiplier
            {
                get { return (double)this["Multiplier"]; }
            }

            public bool IsMultiplierNull()
            {
                return IsNull("Multiplier");
            }

            public double CurveFitR
            {
                get { return (double)this["CurveFitR"]; }
            }

            public bool IsCurveFitRNull()
            {
                return IsNull("CurveFitR");
            }

            public double AverageTargetResponse
            {
                get { return (double)this["AverageTargetResponse"]; }
            }

            public bool IsAverageTargetResponseNull()
            {
                return IsNull("AverageTargetResponse");
            }

            public double ISTDRecoveryPercent
            {
                get { return (double)this["ISTDRecoveryPercent"]; }
            }

            public bool IsISTDRecoveryPercentNull()
            {
                return IsNull("ISTDRecoveryPercent");
            }

            public double CPSSD
            {
                get { return (double)this["CPSSD"]; }
            }

            public bool IsCPSSDNull()
            {
                return IsNull("CPSSD");
            }

            /// <summary>
            /// RAmount and ROrRPDRefValue have setters but no IsNull check, so after Set...Null,
            /// reading them throws until a value is set again.
            /// </summary>
            public double RAmount
            {
                get { return (double)this["RAmount"]; }
                set { this["RAmount"] = value; }
            }

            /// <summary>
            /// Writing DBNull rather than a sentinel such as NaN means WriteXml leaves this element
            /// out of the saved batch file.
            /// </summary>
            public void SetRAmountNull()
            {
                this["RAmount"] = Convert.DBNull;
            }

            public double ROrRPDRefValue
            {
                get { return (double)this["ROrRPDRefValue"]; }
                set { this["ROrRPDRefValue"] = value; }
            }

            public void SetROrRPDRefValueNull()
            {
                this["ROrRPDRefValue"] = Convert.DBNull;
            }

            /// <summary>
            /// The seven QCMainCriteria* values parallel the Analyte Main* settings by name:
            /// measured value, upper and lower expected values, and upper and lower limits for
            /// error 1 and error 2.
            /// </summary>
            public double QCMainCriteriaMeasuredValue
            {
                get { return (double)this["QCMainCriteriaMeasuredValue"]; }
                set { this["QCMainCriteriaMeasuredValue"] = value; }
            }

            public void SetQCMainCriteriaMeasuredValueNull()
            {
                this["QCMainCriteriaMeasuredValue"] = Convert.DBNull;
            }

            public double QCMainCriteriaUpperExpectedValue
            {
                get { return (double)this["QCMainCriteriaUpperExpectedValue"]; }
                set { this["QCMainCriteriaUpperExpectedValue"] = value; }
            }

            public void SetQCMainCriteriaUpperExpectedValueNull()
            {
                this["QCMainCriteriaUpperExpectedValue"] = Convert.DBNull;
            }

            public double QCMainCriteriaLowerExpectedValue
            {
                get { return (double)this["QCMainCriteriaLowerExpectedValue"]; }
                set { this["QCMainCriteriaLowerExpectedValue"] = value; }
            }

            public void SetQCMainCriteriaLowerExpectedValueNull()
            {
                this["QCMainCriteriaLowerExpectedValue"] = Convert.DBNull;
            }

            public double QCMainCriteriaUpperError1Limit
            {
                get { return (double)this["QCMainCriteriaUpperError1Limit"]; }
                set { this["QCMainCriteriaUpperError1Limit"] = value; }
            }

            public void SetQCMainCriteriaUpperError1LimitNull()
            {
                this["QCMainCriteriaUpperError1Limit"] = Convert.DBNull;
            }

            public double QCMainCriteriaUpperError2Limit
            {
                get { return (double)this["QCMainCriteriaUpperError2Limit"]; }
                set { this["QCMainCriteriaUpperError2Limit"] = value; }
            }

            public void SetQCMainCriteriaUpperError2LimitNull()
            {
                this["QCMainCriteriaUpperError2Limit"] = Convert.DBNull;
            }

            public double QCMainCriteriaLowerError1Limit
            {
                get { return (double)this["QCMainCriteriaLowerError1Limit"]; }
                set { this["QCMainCriteriaLowerError1Limit"] = value; }
            }

            public void SetQCMainCriteriaLowerError1LimitNull()
            {
                this["QCMainCriteriaLowerError1Limit"] = Convert.DBNull;
            }

            public double QCMainCriteriaLowerError2Limit
            {
                get { return (double)this["QCMainCriteriaLowerError2Limit"]; }
                set { this["QCMainCriteriaLowerError2Limit"] = value; }
            }

            public void SetQCMainCriteriaLowerError2LimitNull()
            {
                this["QCMainCriteriaLowerError2Limit"] = Convert.DBNull;
            }

            /// <summary>
            /// The five QCFilterCriteria* values follow the same shape with one limit pair. Analyte
            /// names those limits FilterUpperErrorLimit and FilterLowerErrorLimit, while here they
            /// are QCFilterCriteriaUpperLimit and QCFilterCriteriaLowerLimit.
            /// </summary>
            public double QCFilterCriteriaMeasuredValue
            {
                get { return (double)this["QCFilterCriteriaMeasuredValue"]; }
                set { this["QCFilterCriteriaMeasuredValue"] = value; }
            }

            public void SetQCFilterCriteriaMeasuredValueNull()
            {
                this["QCFilterCriteriaMeasuredValue"] = Convert.DBNull;
            }

            public double QCFilterCriteriaUpperExpectedValue
            {
                get { return (double)this["QCFilterCriteriaUpperExpectedValue"]; }
                set { this["QCFilterCriteriaUpperExpectedValue"] = value; }
            }

            public void SetQCFilterCriteriaUpperExpectedValueNull()
            {
                this["QCFilterCriteriaUpperExpectedValue"] = Convert.DBNull;
            }

            public double QCFilterCriteriaLowerExpectedValue
            {
                get { return (double)this["QCFilterCriteriaLowerExpectedValue"]; }
                set { this["QCFilterCriteriaLowerExpectedValue"] = value; }
            }

            public void SetQCFilterCriteriaLowerExpectedValueNull()
            {
                this["QCFilterCriteriaLowerExpectedValue"] = Convert.DBNull;
            }

            public double QCFilterCriteriaUpperLimit
            {
                get { return (double)this["QCFilterCriteriaUpperLimit"]; }
                set { this["QCFilterCriteriaUpperLimit"] = value; }
            }

            public void SetQCFilterCriteriaUpperLimitNull()
            {
                this["QCFilterCriteriaUpperLimit"] = Convert.DBNull;
            }

            public double QCFilterCriteriaLowerLimit
            {
                get { return (double)this["QCFilterCriteriaLowerLimit"]; }
                set { this["QCFilterCriteriaLowerLimit"] = value; }
            }

            public void SetQCFilterCriteriaLowerLimitNull()
            {
                this["QCFilterCriteriaLowerLimit"] = Convert.DBNull;
            }

            public bool QCReportFlag
            {
                get { return (bool)this["QCReportFlag"]; }
                set { this["QCReportFlag"] = value; }
            }

            public void SetQCReportFlagNull()
            {
                this["QCReportFlag"] = Convert.DBNull;
            }

            public bool QCCheckedFlag
            {
                get { return (bool)this["QCCheckedFlag"]; }
                set { this["QCCheckedFlag"] = value; }
            }

            public void SetQCCheckedFlagNull()
            {
                this["QCCheckedFlag"] = Convert.DBNull;
            }

            public bool QCFailedFlag
            {
                get { return (bool)this["QCFailedFlag"]; }
                set { this["QCFailedFlag"] = value; }
            }

            public void SetQCFailedFlagNull()
            {
                this["QCFailedFlag"] = Convert.DBNull;
            }

            /// <summary>
            /// The filter and main error flags are strings and are the only QC result columns of
            /// this row with IsNull checks; QCTotalErrorFlag has none.
            /// </summary>
            public string QCFilterCriteriaErrorFlag
            {
                get { return (string)this["QCFilterCriteriaErrorFlag"]; }
                set { this["QCFilterCriteriaErrorFlag"] = value; }
            }

            public bool IsQCFilterCriteriaErrorFlagNull()
            {
                return IsNull("QCFilterCriteriaErrorFlag");
            }

            public void SetQCFilterCriteriaErrorFlagNull()
            {
                this["QCFilterCriteriaErrorFlag"] = Convert.DBNull;
            }

            public string QCMainCriteriaErrorFlag
            {
                get { return (string)this["QCMainCriteriaErrorFlag"]; }
                set { this["QCMainCriteriaErrorFlag"] = value; }
            }

            public bool IsQCMainCriteriaErrorFlagNull()
            {
                return IsNull("QCMainCriteriaErrorFlag");
            }

            public void SetQCMainCriteriaErrorFlagNull()
            {
                this["QCMainCriteriaErrorFlag"] = Convert.DBNull;
            }

            public string QCTotalErrorFlag
            {
                get { return (string)this["QCTotalErrorFlag"]; }
                set { this["QCTotalErrorFlag"] = value; }
            }

            public void SetQCTotalErrorFlagNull()
            {
                this["QCTotalErrorFlag"] = Convert.DBNull;
            }
        }

        /// <summary>
        /// The Calibration table.
        /// </summary>
        public class CalibrationDataTable : DataTable
        {
            /// <summary>
            /// One row per calibration level of a compound, keyed by BatchID, SampleID and
            /// CompoundID. CalibrationRow exposes only LevelConcentration and LevelEnable, so the
            /// key columns are read through the indexer or used in Select filters.
            /// </summary>
            public CalibrationDataTable() : base("Calibration")
            {
                Columns.Add("BatchID", typeof(short));
                Columns.Add("SampleID", typeof(int));
                Columns.Add("CompoundID", typeof(short));
                Columns.Add("LevelConcentration", typeof(double));
                Columns.Add("LevelEnable", typeof(bool));
            }

            protected override Type GetRowType()
            {
                return typeof(CalibrationRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CalibrationRow(builder);
            }
        }

        /// <summary>
        /// A row of the Calibration table.
        /// </summary>
        public class CalibrationRow : DataRow
        {
            internal CalibrationRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// LevelConcentration has an IsNull check, and reading it without that check throws
            /// when the level has no concentration.
            /// </summary>
            public double LevelConcentration
            {
                get { return (double)this["LevelConcentration"]; }
            }

            public bool IsLevelConcentrationNull()
            {
                return IsNull("LevelConcentration");
            }

            /// <summary>
            /// LevelEnable has no IsNull check, so a level whose enable value is DBNull throws
            /// InvalidCastException when read.
            /// </summary>
            public bool LevelEnable
            {
                get { return (bool)this["LevelEnable"]; }
            }
        }
    }
}
