/*
 * Defines the QC configuration as a DataSet built in code with three tables, QCSample, Analyte and
 * Action, whose rows are linked by matching GroupID and QCSampleID values, with Analyte rows
 * further keyed by CompoundID. Each table overrides row creation so its rows are the nested typed
 * row classes. Those rows read every column through GetValue, which turns a DBNull into a
 * StrongTypingException. The schema exists before ReadXml fills it, so loaded values go into the
 * declared column types. No keys, constraints or relations are declared, so duplicate or orphan
 * rows load without complaint.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Typed DataSet of the QC configuration: the QC sample types, their analytes and their actions.
    /// </summary>
    public class QCConfigDataSet : DataSet
    {
        /// <summary>
        /// Each table is created once in the constructor and kept here, so the properties below
        /// always return the same table objects that Tables holds.
        /// </summary>
        private QCSampleDataTable m_tableQCSample;
        private AnalyteDataTable m_tableAnalyte;
        private ActionDataTable m_tableAction;

        /// <summary>
        /// Tables are added in the order QCSample, Analyte, Action. The name passed to each table
        /// constructor is what ReadXml matches against element names in the configuration file, so
        /// renaming a table changes the file format it accepts.
        /// </summary>
        public QCConfigDataSet()
        {
            DataSetName = "QCConfigDataSet";
            m_tableQCSample = new QCSampleDataTable();
            Tables.Add(m_tableQCSample);
            m_tableAnalyte = new AnalyteDataTable();
            Tables.Add(m_tableAnalyte);
            m_tableAction = new ActionDataTable();
            Tables.Add(m_tableAction);
        }

        public QCSampleDataTable QCSample
        {
            get { return m_tableQCSample; }
        }

        public AnalyteDataTable Analyte
        {
            get { return m_tableAnalyte; }
        }

        public ActionDataTable Action
        {
            get { return m_tableAction; }
        }

        /// <summary>
        /// The QCSample table.
        /// </summary>
        public class QCSampleDataTable : DataTable
        {
            /// <summary>
            /// Every Filter* and Main* setting column is a string, and this class does no parsing
            /// or validation of its text. Main carries two error flags (Error1, Error2) where
            /// Filter has one, matching the two Main limit pairs and the single Filter limit pair
            /// in the Analyte table.
            /// </summary>
            public QCSampleDataTable() : base("QCSample")
            {
                Columns.Add("GroupID", typeof(int));
                Columns.Add("QCSampleID", typeof(short));
                Columns.Add("ShortName", typeof(string));
                Columns.Add("ISTDTypeID", typeof(short));
                Columns.Add("ReferenceSampleID", typeof(short));
                Columns.Add("UseError2", typeof(bool));
                Columns.Add("FilterCheckOn", typeof(bool));
                Columns.Add("FilterMeasuredValue", typeof(string));
                Columns.Add("FilterUpperReferenceValue", typeof(string));
                Columns.Add("FilterLowerReferenceValue", typeof(string));
                Columns.Add("FilterUpperReferenceSign", typeof(string));
                Columns.Add("FilterLowerReferenceSign", typeof(string));
                Columns.Add("FilterErrorFlag", typeof(string));
                Columns.Add("MainMeasuredValue", typeof(string));
                Columns.Add("MainUpperReferenceValue", typeof(string));
                Columns.Add("MainLowerReferenceValue", typeof(string));
                Columns.Add("MainUpperReferenceSign", typeof(string));
                Columns.Add("MainLowerReferenceSign", typeof(string));
                Columns.Add("MainError1Flag", typeof(string));
                Columns.Add("MainError2Flag", typeof(string));
                Columns.Add("Enable2ndAOF", typeof(bool));
                Columns.Add("Enable3rdAOF", typeof(bool));
            }

            /// <summary>
            /// Together with NewRowFromBuilder, this makes NewRow, ReadXml and Select produce
            /// QCSampleRow instances. That is what lets QCDataSetWrapper cast Select results to
            /// QCSampleRow without an InvalidCastException.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(QCSampleRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new QCSampleRow(builder);
            }
        }

        /// <summary>
        /// A row of the QCSample table.
        /// </summary>
        public class QCSampleRow : DataRow
        {
            /// <summary>
            /// Internal, so rows are built only by the table through NewRowFromBuilder and not
            /// directly by callers outside the assembly.
            /// </summary>
            internal QCSampleRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// GroupID and QCSampleID together identify a sample type. Neither has an IsNull check,
            /// and both throw StrongTypingException if the loaded row left them empty.
            /// </summary>
            public int GroupID
            {
                get { return (int)GetValue(this, "GroupID"); }
            }

            public short QCSampleID
            {
                get { return (short)GetValue(this, "QCSampleID"); }
            }

            public string ShortName
            {
                get { return (string)GetValue(this, "ShortName"); }
            }

            public bool IsShortNameNull()
            {
                return IsNull("ShortName");
            }

            public short ISTDTypeID
            {
                get { return (short)GetValue(this, "ISTDTypeID"); }
            }

            public bool IsISTDTypeIDNull()
            {
                return IsNull("ISTDTypeID");
            }

            public short ReferenceSampleID
            {
                get { return (short)GetValue(this, "ReferenceSampleID"); }
            }

            public bool IsReferenceSampleIDNull()
            {
                return IsNull("ReferenceSampleID");
            }

            /// <summary>
            /// Test IsUseError2Null first, since the getter throws on DBNull rather than returning
            /// false.
            /// </summary>
            public bool UseError2
            {
                get { return (bool)GetValue(this, "UseError2"); }
            }

            public bool IsUseError2Null()
            {
                return IsNull("UseError2");
            }

            /// <summary>
            /// FilterCheckOn has no IsNull companion, so a configuration without it can only be
            /// detected by catching the StrongTypingException this getter throws.
            /// </summary>
            public bool FilterCheckOn
            {
                get { return (bool)GetValue(this, "FilterCheckOn"); }
            }

            public string FilterMeasuredValue
            {
                get { return (string)GetValue(this, "FilterMeasuredValue"); }
            }

            public bool IsFilterMeasuredValueNull()
            {
                return IsNull("FilterMeasuredValue");
            }

            public string FilterUpperReferenceValue
            {
                get { return (string)GetValue(this, "FilterUpperReferenceValue"); }
            }

            public bool IsFilterUpperReferenceValueNull()
            {
                return IsNull("FilterUpperReferenceValue");
            }

            public string FilterLowerReferenceValue
            {
                get { return (string)GetValue(this, "FilterLowerReferenceValue"); }
            }

            public bool IsFilterLowerReferenceValueNull()
            {
                return IsNull("FilterLowerReferenceValue");
            }

            /// <summary>
            /// Like FilterCheckOn, the four sign columns have no IsNull method, and their text is
            /// returned unchanged.
            /// </summary>
            public string FilterUpperReferenceSign
            {
                get { return (string)GetValue(this, "FilterUpperReferenceSign"); }
            }

            public string FilterLowerReferenceSign
            {
                get { return (string)GetValue(this, "FilterLowerReferenceSign"); }
            }

            public string FilterErrorFlag
            {
                get { return (string)GetValue(this, "FilterErrorFlag"); }
            }

            public bool IsFilterErrorFlagNull()
            {
                return IsNull("FilterErrorFlag");
            }

            /// <summary>
            /// String settings return the stored text as is. An empty string and DBNull are
            /// distinct, and only DBNull makes the getter throw.
            /// </summary>
            public string MainMeasuredValue
            {
                get { return (string)GetValue(this, "MainMeasuredValue"); }
            }

            public bool IsMainMeasuredValueNull()
            {
                return IsNull("MainMeasuredValue");
            }

            public string MainUpperReferenceValue
            {
                get { return (string)GetValue(this, "MainUpperReferenceValue"); }
            }

            public bool IsMainUpperReferenceValueNull()
            {
                return IsNull("MainUpperReferenceValue");
            }

            public string MainLowerReferenceValue
            {
                get { return (string)GetValue(this, "MainLowerReferenceValue"); }
            }

            public bool IsMainLowerReferenceValueNull()
            {
                return IsNull("MainLowerReferenceValue");
            }

            public string MainUpperReferenceSign
            {
                get { return (string)GetValue(this, "MainUpperReferenceSign"); }
            }

            public string MainLowerReferenceSign
            {
                get { return (string)GetValue(this, "MainLowerReferenceSign"); }
            }

            public string MainError1Flag
            {
                get { return (string)GetValue(this, "MainError1Flag"); }
            }

            public bool IsMainError1FlagNull()
            {
                return IsNull("MainError1Flag");
            }

            public string MainError2Flag
            {
                get { return (string)GetValue(this, "MainError2Flag"); }
            }

            public bool IsMainError2FlagNull()
            {
                return IsNull("MainError2Flag");
            }

            /// <summary>
            /// Enable2ndAOF and Enable3rdAOF also lack IsNull checks and throw when the column is
            /// DBNull.
            /// </summary>
            public bool Enable2ndAOF
            {
                get { return (bool)GetValue(this, "Enable2ndAOF"); }
            }

            public bool Enable3rdAOF
            {
                get { return (bool)GetValue(this, "Enable3rdAOF"); }
            }
        }

        /// <summary>
        /// The Analyte table.
        /// </summary>
        public class AnalyteDataTable : DataTable
        {
            /// <summary>
            /// Keyed by GroupID, QCSampleID and CompoundID, matching QCDataSetWrapper.GetAnalyte.
            /// AnalyteRow exposes none of these three key columns, so they are read only through
            /// the indexer or a Select filter.
            /// </summary>
            public AnalyteDataTable() : base("Analyte")
            {
                Columns.Add("GroupID", typeof(int));
                Columns.Add("QCSampleID", typeof(short));
                Columns.Add("CompoundID", typeof(short));
                Columns.Add("QCCheck", typeof(bool));
                Columns.Add("SpikeAmount", typeof(double));
                Columns.Add("MainUpperExpectedValue", typeof(double));
                Columns.Add("MainLowerExpectedValue", typeof(double));
                // Error1 and Error2 limits exist only for the Main criteria, while the Filter
                // criteria has a single upper and lower error limit.
                Columns.Add("MainUpperError1Limit", typeof(double));
                Columns.Add("MainUpperError2Limit", typeof(double));
                Columns.Add("MainLowerError1Limit", typeof(double));
                Columns.Add("MainLowerError2Limit", typeof(double));
                Columns.Add("FilterUpperExpectedValue", typeof(double));
                Columns.Add("FilterLowerExpectedValue", typeof(double));
                Columns.Add("FilterUpperErrorLimit", typeof(double));
                Columns.Add("FilterLowerErrorLimit", typeof(double));
                Columns.Add("Report", typeof(bool));
            }

            protected override Type GetRowType()
            {
                return typeof(AnalyteRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AnalyteRow(builder);
            }
        }

        /// <summary>
        /// A row of the Analyte table.
        /// </summary>
        public class AnalyteRow : DataRow
        {
            internal AnalyteRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// QCCheck has no IsNull method and throws StrongTypingException when the column is
            /// DBNull.
            /// </summary>
            public bool QCCheck
            {
                get { return (bool)GetValue(this, "QCCheck"); }
            }

            /// <summary>
            /// SpikeAmount and each expected value or limit below pair a double getter with an
            /// IsNull check. Call the check first, because an absent value throws rather than
            /// reading as 0 or NaN.
            /// </summary>
            public double SpikeAmount
            {
                get { return (double)GetValue(this, "SpikeAmount"); }
            }

            public bool IsSpikeAmountNull()
            {
                return IsNull("SpikeAmount");
            }

            public double MainUpperExpectedValue
            {
                get { return (double)GetValue(this, "MainUpperExpectedValue"); }
            }

            public bool IsMainUpperExpectedValueNull()
            {
                return IsNull("MainUpperExpectedValue");
            }

            public double MainLowerExpectedValue
            {
                get { return (double)GetValue(this, "MainLowerExpectedValue"); }
            }

            public bool IsMainLowerExpectedValueNull()
            {
                return IsNull("MainLowerExpectedValue");
            }

            public double MainUpperError1Limit
            {
                get { return (double)GetValue(this, "MainUpperError1Limit"); }
            }

            public bool IsMainUpperError1LimitNull()
            {
                return IsNull("MainUpperError1Limit");
            }

            public double MainUpperError2Limit
            {
                get { return (double)GetValue(this, "MainUpperError2Limit"); }
            }

            public bool IsMainUpperError2LimitNull()
            {
                return IsNull("MainUpperError2Limit");
            }

            public double MainLowerError1Limit
            {
                get { return (double)GetValue(this, "MainLowerError1Limit"); }
            }

            public bool IsMainLowerError1LimitNull()
            {
                return IsNull("MainLowerError1Limit");
            }

            public double MainLowerError2Limit
            {
                get { return (double)GetValue(this, "MainLowerError2Limit"); }
            }

            public bool IsMainLowerError2LimitNull()
            {
                return IsNull("MainLowerError2Limit");
            }

            public double FilterUpperExpectedValue
            {
                get { return (double)GetValue(this, "FilterUpperExpectedValue"); }
            }

            public bool IsFilterUpperExpectedValueNull()
            {
                return IsNull("FilterUpperExpectedValue");
            }

            public double FilterLowerExpectedValue
            {
                get { return (double)GetValue(this, "FilterLowerExpectedValue"); }
            }

            public bool IsFilterLowerExpectedValueNull()
            {
                return IsNull("FilterLowerExpectedValue");
            }

            public double FilterUpperErrorLimit
            {
                get { return (double)GetValue(this, "FilterUpperErrorLimit"); }
            }

            public bool IsFilterUpperErrorLimitNull()
            {
                return IsNull("FilterUpperErrorLimit");
            }

            public double FilterLowerErrorLimit
            {
                get { return (double)GetValue(this, "FilterLowerErrorLimit"); }
            }

            public bool IsFilterLowerErrorLimitNull()
            {
                return IsNull("FilterLowerErrorLimit");
            }

            /// <summary>
            /// Report throws on DBNull like the others, and IsReportNull lets a caller choose its
            /// own default.
            /// </summary>
            public bool Report
            {
                get { return (bool)GetValue(this, "Report"); }
            }

            public bool IsReportNull()
            {
                return IsNull("Report");
            }
        }

        /// <summary>
        /// The Action table.
        /// </summary>
        public class ActionDataTable : DataTable
        {
            /// <summary>
            /// Rows are tied to a QC sample type by GroupID and QCSampleID, with SelectedAction
            /// held as text and NumberAllowed as an int. ActionRow has no typed getter for Title or
            /// for the two key columns.
            /// </summary>
            public ActionDataTable() : base("Action")
            {
                Columns.Add("GroupID", typeof(int));
                Columns.Add("QCSampleID", typeof(short));
                Columns.Add("Title", typeof(string));
                Columns.Add("SelectedAction", typeof(string));
                Columns.Add("NumberAllowed", typeof(int));
            }

            protected override Type GetRowType()
            {
                return typeof(ActionRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ActionRow(builder);
            }
        }

        /// <summary>
        /// A row of the Action table.
        /// </summary>
        public class ActionRow : DataRow
        {
            internal ActionRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Neither action getter has an IsNull check, so a DBNull in either throws
            /// StrongTypingException.
            /// </summary>
            public string SelectedAction
            {
                get { return (string)GetValue(this, "SelectedAction"); }
            }

            public int NumberAllowed
            {
                get { return (int)GetValue(this, "NumberAllowed"); }
            }
        }

        // a typed row throws StrongTypingException for a DBNull value
        private static object GetValue(DataRow row, string columnName)
        {
            // Checking IsNull before reading gives a message that names the column and table, for
            // example "The value for column 'QCCheck' in table 'Analyte' is DBNull.", instead of
            // the bare InvalidCastException that casting DBNull would give.
            if (row.IsNull(columnName))
            {
                throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", columnName, row.Table.TableName), null);
            }
            // Each getter's cast matches its column's declared type, so changing a column type in
            // a table constructor means changing the matching cast too.
            return row[columnName];
        }
    }
}
