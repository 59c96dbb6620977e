/*
 * Drives IcpQCErrorDetector over a batch built in memory. Each test fills a QuantitationDataSet
 * with samples and compounds and a QCConfigDataSet with QC sample types, analyte limits and
 * actions, creates a folder per sample under a GUID temp folder, then calls Run. Run activates
 * batch 1, builds the detector and calls UpdateAll; the tests then read the pass/fail columns of
 * the batch rows and the INI files written into S3.d, the CCV's folder. The constructor sets up an
 * ICV reference and a CCV checked against it, and tests alter those rows before Run.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.Icpms.DataAnalysis;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.Analysis;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The QC check of a batch, through IcpQCErrorDetector. One class: the detector and the active batch are static.
    /// </summary>
    public class QCErrorDetectorTests : IDisposable
    {
        private QuantitationDataSet m_batch = new QuantitationDataSet();
        private QCConfigDataSet m_config = new QCConfigDataSet();
        /// <summary>
        /// A GUID folder, so each test instance's sample folders and INI files are its own.
        /// </summary>
        private string m_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The CCV's QCSample row, kept so tests can change its measured value, references, signs,
        /// flags and options before Run.
        /// </summary>
        private DataRow m_ccvType;
        /// <summary>
        /// The CCV's limits for Mn (compound 1). MainUpperError1Limit multiplies the reference: 10
        /// × 1.1 = 11 by default, against the CCV's 12.
        /// </summary>
        private DataRow m_mnLimits;
        /// <summary>
        /// The culture at construction, put back in Dispose because one theory runs under de-DE.
        /// </summary>
        private CultureInfo m_culture = CultureInfo.CurrentCulture;

        // a reference sample ICV (Mn 10) and a QC sample CCV (Mn 12), CCV checked against ICV: Mn <= ICV * 1.1
        public QCErrorDetectorTests()
        {
            AddSample(2, "ICV", 5, 10);
            AddSample(3, "CCV", 10, 12);
            Add(m_config.QCSample, "GroupID", 1, "QCSampleID", 2, "ShortName", "ICV", "UseError2", false,
                "FilterCheckOn", false, "MainMeasuredValue", "Off", "Enable2ndAOF", false, "Enable3rdAOF", false);
            // ReferenceSampleID 2 points at the ICV type. Only an upper check is set, since the
            // lower reference is Off; flag C marks an error-1 failure and X an error-2 failure.
            m_ccvType = Add(m_config.QCSample, "GroupID", 1, "QCSampleID", 3, "ShortName", "CCV", "ReferenceSampleID", 2,
                "UseError2", false, "FilterCheckOn", false, "MainMeasuredValue", "AverageSampleConcentration",
                "MainUpperReferenceValue", "AverageConcentration", "MainUpperReferenceSign", "<=",
                "MainLowerReferenceValue", "Off", "MainError1Flag", "C", "MainError2Flag", "X",
                "Enable2ndAOF", false, "Enable3rdAOF", false);
            m_mnLimits = Add(m_config.Analyte, "GroupID", 1, "QCSampleID", 3, "CompoundID", 1, "QCCheck", true,
                "MainUpperError1Limit", 1.1);
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = m_culture;
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void UpdateAllWritesTheQCFilesAndTheBatchResults()
        {
            // Sample 1 is a plain sample, so its row keeps a null QC result, and the CCV moves to
            // rows[2] because rows are ordered by SampleID.
            AddSample(1, "Sample", 0, 3);
            // As (m/z 75) sits in tune step 2, with 5 in the ICV and 6 in the CCV. Its limit of
            // 1.25 gives a bound of 6.25, so it passes and is written to errdt.02, the file of its
            // own step.
            AddCompound(3, 2, "As", 75, 2, false, 6);
            AddCompound(2, 2, "As", 75, 2, false, 5);
            AddIstd(95);
            Add(m_config.Analyte, "GroupID", 1, "QCSampleID", 3, "CompoundID", 2, "QCCheck", true, "MainUpperError1Limit", 1.25);

            QuantitationDataSet.BatchRow[] rows = Run(false);

            Assert.True(rows[0].IsQCCheckPassFailNull());
            Assert.Equal("Fail", rows[2].QCCheckPassFail);
            Assert.Equal("Fc1", rows[2].FailedQCCriteriaName);
            Assert.Equal(1, rows[2].NumQCFailure);
            // Mn fails because 12 > 10 × 1.1, and the Ge internal standard passes because 95 ≤ 100
            // × 1.2. Both are written to errdt.01 for tune step 1 with measured value, reference
            // and limit. The lower check is Off, so LW1 is IGNORE.
            Assert.Contains("HG1=55,FAIL\t1.2000000E+001\t1.0000000E+001\t1.1000000E+000", Ini("errdt.01"));
            Assert.Contains("HG1=72,PASS\t9.5000000E+001\t1.0000000E+002\t1.2000000E+000", Ini("errdt.01"));
            Assert.Contains("LW1=55,IGNORE\t---\t---\t---", Ini("errdt.01"));
            Assert.Contains("HG1=75,PASS\t6.0000000E+000\t5.0000000E+000\t1.2500000E+000", Ini("errdt.02"));
            // errdt.mrg counts one high failure among the two masses of FC1 with flag C, plus a
            // passing ISTD section. massinfo.ini lists each step's masses and names, with only the
            // non-ISTD Mn as analyte, and QCErrFail=1 marks the failed QC.
            Assert.Contains("[FC1]\nFAIL_LW=0\nFAIL_HG=1\nMASS_NUM=2\nFAILURES=1\nFLAG=C\nQCAllowed=0", Ini("errdt.mrg"));
            Assert.Contains("[ISTD]\nFAIL_LW=0\nFAIL_HG=0\nMASS_NUM=1\nFAILURES=0\nFLAG=I\nItem=ISTD\nTypeNo=1", Ini("errdt.mrg"));
            Assert.Contains("[Step1]\nMASS0=55\nMASS1=72\nNAME0=Mn\nNAME1=Ge\nANALYTE0=55\n\n[Step2]\nMASS0=75", Ini("massinfo.ini"));
            Assert.Contains("[Common]\nQCErrFail=1\nQCErrCrt=0\nQCUnchkd=0\nAOF3=1", Ini("massinfo.ini"));
        }

        [Fact]
        public void FailedInternalStandardFailsTheISTDCheckOnly()
        {
            // With the limit raised to 1.5, Mn passes (12 ≤ 15), while a Ge recovery of 130
            // exceeds 100 × 1.2 = 120. So only the ISTD check fails, and it is named Std.
            m_mnLimits["MainUpperError1Limit"] = 1.5;
            AddIstd(130);

            QuantitationDataSet.BatchRow[] rows = Run(false);

            Assert.Equal("Pass", rows[1].QCCheckPassFail);
            Assert.Equal("Fail", rows[1].ISTDCheckPassFail);
            Assert.Equal("Std", rows[1].FailedQCCriteriaName);
            Assert.Equal(1, rows[1].NumISTDFailure);
        }

        [Fact]
        public void CalibrationCurveReferenceIsTheHighestAndLowestEnabledLevel()
        {
            // Both references become the CCV's Mn calibration curve. Levels 2 and 10 are enabled,
            // 20 is disabled, and -1 is enabled but not taken. So the upper reference is 10 (12 >
            // 11 fails) and the lower is 2 (12 ≥ 2 × 1.0 passes).
            m_ccvType["MainUpperReferenceValue"] = "CalibrationCurveConcentration";
            m_ccvType["MainLowerReferenceValue"] = "CalibrationCurveConcentration";
            m_ccvType["MainLowerReferenceSign"] = ">=";
            m_mnLimits["MainLowerError1Limit"] = 1.0;
            foreach (object[] level in new[] { new object[] { 2.0, true }, new object[] { 10.0, true }, new object[] { 20.0, false }, new object[] { -1.0, true } })
            {
                Add(m_batch.Calibration, "BatchID", 1, "SampleID", 3, "CompoundID", 1, "LevelConcentration", level[0], "LevelEnable", level[1]);
            }

            Run(false);

            Assert.Contains("HG1=55,FAIL\t1.2000000E+001\t1.0000000E+001\t1.1000000E+000", Ini("errdt.01"));
            Assert.Contains("LW1=55,PASS\t1.2000000E+001\t2.0000000E+000\t1.0000000E+000", Ini("errdt.01"));
        }

        [Theory]
        [InlineData("<=", 15, "PASS")]
        [InlineData("<", 15, "FAIL")]
        [InlineData(">=", 15, "PASS")]
        [InlineData(">", 15, "FAIL")]
        [InlineData("<=", 15.5, "FAIL")]
        public void EachSignComparesTheMeasuredValueWithReferenceTimesLimit(string sign, double measured, string result)
        {
            // The limit 1.5 makes the bound 10 × 1.5 = 15. A measured 15 passes the inclusive
            // signs and fails the strict ones, and 15.5 fails <=.
            m_ccvType["MainUpperReferenceSign"] = sign;
            m_mnLimits["MainUpperError1Limit"] = 1.5;
            Compound(3, 1)["AverageConcentration"] = measured;

            Run(false);

            Assert.Contains("HG1=55," + result + "\t", Ini("errdt.01"));
        }

        [Theory]
        [InlineData("ConcentrationMultiplier", 24.0)]
        [InlineData("SpikeRecoveryWithMultiplier", 24.0 / (4 + 15) * 100)]
        [InlineData("ConcentrationDifferenceDividedBySpikeAmount", (12.0 - 10) / 4 * 100)]
        [InlineData("RelativePercentDifferenceIncludeDilution", (24.0 - 15) / 19.5 * 100)]
        [InlineData("ConcentrationMultiplierRatio", 15.0)]
        [InlineData("CPSSD", 0.6 / 30 * 100)]
        public void MeasuredValueKindsFollowTheirFormulas(string kind, double expected)
        {
            // The CCV's Mn is 12 with multiplier 2, the ICV's is 10 with multiplier 1.5, and the
            // spike amount is 4. That gives 12 × 2 = 24; 24 over the spike plus 10 × 1.5 = 15 as a
            // percent; (12 − 10) / 4 as a percent; the 9 between 24 and 15 over their mean 19.5 as
            // a percent; and the CPSSD 0.6 as a percent of the response 30.
            m_ccvType["MainMeasuredValue"] = kind;
            m_mnLimits["SpikeAmount"] = 4.0;
            Compound(3, 1)["Multiplier"] = 2.0;
            Compound(3, 1)["CPSSD"] = 0.6;
            Compound(3, 1)["AverageTargetResponse"] = 30.0;
            Compound(2, 1)["Multiplier"] = 1.5;

            Run(false);

            Assert.Equal(expected, Compound(3, 1).QCMainCriteriaMeasuredValue, 9);
        }

        [Theory]
        [InlineData(12, "HG1=55,FAIL", "HG1=55,PASS", "Fc1", "C")]
        [InlineData(14, "HG1=55,FAIL", "HG1=55,FAIL", "Fc2", "X")]
        public void SecondErrorLevelGivesError1AndError2(double measured, string fc1, string fc2, string failed, string flag)
        {
            // MainUpperError2Limit 1.3 gives a second bound of 13 beside 11. A measured 12 fails
            // only error 1, giving Fc1 and flag C, while 14 fails both, giving Fc2 and flag X.
            m_ccvType["UseError2"] = true;
            m_mnLimits["MainUpperError2Limit"] = 1.3;
            Compound(3, 1)["AverageConcentration"] = measured;

            QuantitationDataSet.BatchRow[] rows = Run(false);

            string ini = Ini("errdt.01");
            Assert.Contains(fc1, ini.Substring(ini.IndexOf("[FC1]")));
            Assert.Contains(fc2, ini.Substring(ini.IndexOf("[FC2]")));
            Assert.Equal(failed, rows[1].FailedQCCriteriaName);
            Assert.Equal(flag, Compound(3, 1).QCMainCriteriaErrorFlag);
        }

        [Fact]
        public void FailedFilterCriteriaSkipsTheMainCriteria()
        {
            // The filter check compares the CCV's Mn with 10 × 1.1 and fails on 12. Its result
            // takes the FC1 section, and the main criteria in SC1 are then IGNORE. The total flag
            // is the filter's F, yet the sample still counts as Pass with QCErrFail=0.
            m_ccvType["FilterCheckOn"] = true;
            m_ccvType["FilterMeasuredValue"] = "AverageSampleConcentration";
            m_ccvType["FilterUpperReferenceValue"] = "AverageConcentration";
            m_ccvType["FilterUpperReferenceSign"] = "<=";
            m_ccvType["FilterErrorFlag"] = "F";
            m_mnLimits["FilterUpperErrorLimit"] = 1.1;

            QuantitationDataSet.BatchRow[] rows = Run(false);

            Assert.Contains("[FC1]\nHG1=55,FAIL", Ini("errdt.01"));
            Assert.Contains("[SC1]\nHG1=55,IGNORE\t---\t---\t---", Ini("errdt.01"));
            Assert.Equal("F", Compound(3, 1).QCTotalErrorFlag);
            Assert.Equal("Pass", rows[1].QCCheckPassFail);
            Assert.Contains("QCErrFail=0", Ini("massinfo.ini"));
        }

        [Theory]
        [InlineData(false, 10, "en-US")]
        [InlineData(true, 11, "en-US")]
        [InlineData(false, 10, "de-DE")]
        public void ReferenceIsTheLatestEarlierSampleOrTheAverageOfAll(bool average, double reference, string culture)
        {
            // ICVs run at minutes 5 (Mn 10), 15 (14), 1 (9) and 7 (100, disabled), around the CCV
            // at minute 10. The latest enabled ICV before minute 10 is the one at 5, giving 10.
            // The average takes all three enabled ICVs, including the later one: (10 + 14 + 9) / 3
            // = 11. The de-DE case checks that the result does not depend on culture.
            AddSample(4, "ICV", 15, 14);
            AddSample(5, "ICV", 1, 9);
            AddSample(6, "ICV", 7, 100)["DisabledFlag"] = true;
            CultureInfo.CurrentCulture = new CultureInfo(culture);

            Run(average);

            Assert.Equal(reference, Compound(3, 1).QCMainCriteriaUpperExpectedValue);
        }

        [Fact]
        public void ActionsGiveAllowedFailuresAndTheSecondAndThirdAction()
        {
            m_ccvType["Enable2ndAOF"] = true;
            m_ccvType["Enable3rdAOF"] = true;
            // QC3 allows one failure, so the CCV's single failure is within allowance:
            // QCAllowed=1, the sample passes and QCErrFail=0. With the second and third actions
            // enabled, the mrg and massinfo files also carry the codes written for those actions.
            Add(m_config.Action, "GroupID", 1, "QCSampleID", 3, "Title", "QC3", "SelectedAction", "ReAnalyze", "NumberAllowed", 1);
            Add(m_config.Action, "GroupID", 1, "QCSampleID", 3, "Title", "QC4", "SelectedAction", "Abort", "NumberAllowed", 0);
            Add(m_config.Action, "GroupID", 1, "QCSampleID", 3, "Title", "QCAOF3", "SelectedAction", "SaveMsg", "NumberAllowed", 0);

            QuantitationDataSet.BatchRow[] rows = Run(false);

            Assert.Contains("FAILURES=1\nFLAG=C\nQCAllowed=1\nQCFailAction1=5\nQCFailAction2=7", Ini("errdt.mrg"));
            Assert.Contains("QCErrFail=0", Ini("massinfo.ini"));
            Assert.Contains("AOF3=8", Ini("massinfo.ini"));
            Assert.Equal("Pass", rows[1].QCCheckPassFail);
        }

        [Fact]
        public void MissingValueIsUncheckedAndUncheckedElementIsIgnored()
        {
            // A missing average concentration cannot be compared, so Mn is UNCHECKED with only its
            // reference 10 written, and QCUnchkd counts it. As, in the same tune step but with
            // QCCheck false, is written as IGNORE under HG2.
            Compound(3, 1)["AverageConcentration"] = DBNull.Value;
            AddCompound(3, 2, "As", 75, 1, false, 6);
            Add(m_config.Analyte, "GroupID", 1, "QCSampleID", 3, "CompoundID", 2, "QCCheck", false);

            Run(false);

            Assert.Contains("HG1=55,UNCHECKED\t---\t1.0000000E+001\t---", Ini("errdt.01"));
            Assert.Contains("HG2=75,IGNORE\t---\t---\t---", Ini("errdt.01"));
            Assert.Contains("QCUnchkd=1", Ini("massinfo.ini"));
        }

        [Fact]
        public void DisabledUntypedAndNonQCSamplesAreSkipped()
        {
            // Samples 4 to 6 are a disabled CCV, a CCV with no sample type and a plain sample.
            // None of them gets a QC result or an errdt.mrg in its folder, while the CCV at
            // rows[1] still does.
            AddSample(4, "CCV", 20, 30)["DisabledFlag"] = true;
            AddSample(5, "CCV", 25, 30)["SampleType"] = DBNull.Value;
            AddSample(6, "Sample", 30, 30);

            QuantitationDataSet.BatchRow[] rows = Run(false);

            Assert.False(rows[1].IsQCCheckPassFailNull());
            for (int index = 2; index < rows.Length; index++)
            {
                Assert.True(rows[index].IsQCCheckPassFailNull());
                Assert.False(File.Exists(Path.Combine(m_folder, rows[index].DataFileName, "errdt.mrg")));
            }
        }

        [Fact]
        public void ReferenceSampleTypeMissingFromTheConfigurationThrows()
        {
            // No QCSample row has ID 9, so the CCV's reference type cannot be found and the run
            // throws ApplicationException.
            m_ccvType["ReferenceSampleID"] = 9;

            Assert.Throws<ApplicationException>(() => Run(false));
        }

        #region helpers
        private QuantitationDataSet.BatchRow[] Run(bool average)
        {
            // SetActiveBatch comes before the detector is built, passing the average flag that the
            // reference theory switches. Rows come back ordered by SampleID, which the tests index
            // into.
            BatchAnalysisContext.SetActiveBatch(1, average);
            IcpQCErrorDetector.CreateErrorDetector(m_batch, new QCDataSetWrapper(m_config), m_folder).UpdateAll();
            return (QuantitationDataSet.BatchRow[])m_batch.Batch.Select("", "SampleID");
        }

        private string Ini(string fileName)
        {
            // Every INI assertion reads from S3.d, the CCV's folder. CRLF line ends become LF so
            // the expected text can use \n.
            return File.ReadAllText(Path.Combine(m_folder, "S3.d", fileName)).Replace("\r\n", "\n");
        }

        // a sample acquired at 9:minute with Mn (tune step 1) at the concentration given
        private DataRow AddSample(int sampleID, string sampleType, int minute, double mn)
        {
            // Each sample's folder is created here, since the detector writes that sample's INI
            // files into the folder named by its DataFileName.
            Directory.CreateDirectory(Path.Combine(m_folder, "S" + sampleID + ".d"));
            AddCompound(sampleID, 1, "Mn", 55, 1, false, mn);
            return Add(m_batch.Batch, "BatchID", 1, "SampleID", sampleID, "SampleType", sampleType,
                "AcqDateTime", new DateTime(2026, 12, 1, 9, minute, 0), "DataFileName", "S" + sampleID + ".d");
        }

        private DataRow AddCompound(int sampleID, int compoundID, string name, int mz, int tuneStep, bool istd, double conc)
        {
            // FQUsedFlag is set true for every compound, and AverageConcentration carries the
            // value the main checks measure.
            return Add(m_batch.TargetCompound, "BatchID", 1, "SampleID", sampleID, "CompoundID", compoundID,
                "CompoundName", name, "MZ", mz, "TuneStep", tuneStep, "ISTDFlag", istd, "FQUsedFlag", true, "AverageConcentration", conc);
        }

        // an internal standard Ge (tune step 1) in the CCV at the recovery given, checked against recovery <= 100 * 1.2
        private void AddIstd(double recovery)
        {
            AddCompound(3, 3, "Ge", 72, 1, true, 0)["ISTDRecoveryPercent"] = recovery;
            // ISTDTypeID on the CCV row names the ISTD type with QCSampleID 1. Its reference is
            // the analyte row's MainUpperExpectedValue rather than another sample.
            m_ccvType["ISTDTypeID"] = 1;
            Add(m_config.QCSample, "GroupID", 1, "QCSampleID", 1, "ShortName", "ISTD", "UseError2", false,
                "FilterCheckOn", false, "MainMeasuredValue", "ISRecoveryPercent", "MainUpperReferenceValue", "ExpectedConcentration",
                "MainUpperReferenceSign", "<=", "MainError1Flag", "I", "Enable2ndAOF", false, "Enable3rdAOF", false);
            Add(m_config.Analyte, "GroupID", 1, "QCSampleID", 1, "CompoundID", 3, "QCCheck", true,
                "MainUpperExpectedValue", 100.0, "MainUpperError1Limit", 1.2);
        }

        private QuantitationDataSet.TargetCompoundRow Compound(int sampleID, int compoundID)
        {
            // Selects by SampleID and CompoundID; indexing [0] throws where no such compound was
            // added.
            return (QuantitationDataSet.TargetCompoundRow)m_batch.TargetCompound.Select(
                string.Format("SampleID={0} AND CompoundID={1}", sampleID, compoundID))[0];
        }

        private static DataRow Add(DataTable table, params object[] namesAndValues)
        {
            // Names and values alternate, so the array needs an even length; an odd one makes
            // namesAndValues[index + 1] throw IndexOutOfRangeException. Unnamed columns keep their
            // defaults, and the row joins the table only after all values are set.
            DataRow row = table.NewRow();
            for (int index = 0; index < namesAndValues.Length; index += 2)
            {
                row[(string)namesAndValues[index]] = namesAndValues[index + 1];
            }
            table.Rows.Add(row);
            return row;
        }
        #endregion
    }
}
