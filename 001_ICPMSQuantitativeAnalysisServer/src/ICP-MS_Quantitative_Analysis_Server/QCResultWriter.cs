/*
 * Writes the QC check results of one QCSample into INI files in a data folder and works out
 * pass/fail summaries. Write runs four steps in a fixed order. It first deletes the old files,
 * then writes one entry per QCResult into a per-tune-step file errdt.0N. It then writes
 * per-criterion counts to each step file and to errdt.mrg, which sums all steps. Last, it writes
 * massinfo.ini with the masses and names per step plus overall flags. The per-step dictionaries
 * and mass lists filled by WriteResults are read by the later steps, and WriteCriteriaInfo also
 * sets the failure fields that WriteMassInfo and BatchQCResultProp report.
 */
using IcpIni;
using System;
using System.Collections.Generic;
using System.Data;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.NonPublic;
using System.IO;
using System.Globalization;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Each instance serves one Write for one sample. The per-step collections are filled once and
    /// are never cleared, so calling Write a second time would count the results twice.
    /// </summary>
    internal class QCResultWriter
    {// Save QC failure information to ini file
        /// <summary>
        /// Tune steps run from 1 to 6 and map to array index step - 1. A TuneStep outside 1..6
        /// throws IndexOutOfRangeException in WriteResults.
        /// </summary>
        private const int maxTuneStep = 6;

        private string m_dataFullPath;
        private QCSample m_qcSample;
        private QCResult[] m_qcResult;


        // by tune step
        private Dictionary<string, CriteriaInfo>[] tuneStepCriteriaInfo;

        /// <summary>
        /// For each step, masses and names are added together on a first-seen mass, so index j in
        /// m_ElemName matches index j in m_ElemMass.
        /// </summary>
        private List<string>[] m_ElemName;
        private List<int>[] m_ElemMass;
        /// <summary>
        /// Same as m_ElemMass, but ISTD results are left out.
        /// </summary>
        private List<int>[] m_AnalyteMass;

        // to determine whether QC passed or not
        private int m_qcErrCrt;
        /// <summary>
        /// Set to 1 when any counted criterion in the merged totals has more errors than allowed.
        /// m_qcErrCrt keeps the highest CtrNameToNum rank among those failing criteria.
        /// </summary>
        private int m_qcErrFail;

        /// <summary>
        /// The fields of this object are overwritten by UpdateBatchQCResult during Write, so read
        /// it only after Write has returned.
        /// </summary>
        private BatchQCResult m_batchQCResult;

        internal QCResultWriter(string dataFullPath, QCSample qcSample, QCResult[] qcResult)
        {
            m_dataFullPath = dataFullPath;
            m_qcSample = qcSample;
            m_qcResult = qcResult;

            tuneStepCriteriaInfo = new Dictionary<string, CriteriaInfo>[maxTuneStep];
            m_ElemName = new List<string>[maxTuneStep];
            m_ElemMass = new List<int>[maxTuneStep];
            m_AnalyteMass = new List<int>[maxTuneStep];
            for (int i = 0; i < maxTuneStep; i++)
            {
                tuneStepCriteriaInfo[i] = new Dictionary<string, CriteriaInfo>();
                m_ElemName[i] = new List<string>();
                m_ElemMass[i] = new List<int>();
                m_AnalyteMass[i] = new List<int>();
            }
            m_qcErrCrt = 0;
            m_qcErrFail = 0;
            m_batchQCResult = new BatchQCResult();

        }

        /// <summary>
        /// The order matters. WriteMassInfo needs the failure flags set in WriteCriteriaInfo, and
        /// both need the collections filled by WriteResults.
        /// </summary>
        internal void Write()
        {
            ClearIniFiles();
            WriteResults();
            WriteCriteriaInfo();
            WriteMassInfo();
        }
        internal BatchQCResult BatchQCResultProp
        {
            get { return m_batchQCResult;}
        }

        /// <summary>
        /// Removing errdt.01 to errdt.06, errdt.mrg and massinfo.ini first means each Write starts
        /// from empty files, instead of adding its keys to files from an earlier run.
        /// </summary>
        private void ClearIniFiles()
        {
            // Delete errdt.0{n}, errdt.mrg and massinfo.ini files
            int i;
            string iniFileName;
            for (i = 1; i <= maxTuneStep; i++)
            {
                iniFileName = Path.Combine(m_dataFullPath, string.Format("errdt.0{0}", i));
                if (File.Exists(iniFileName))
                {
                    File.Delete(iniFileName);
                }
            }
            iniFileName = Path.Combine(m_dataFullPath, "errdt.mrg");
            if (File.Exists(iniFileName))
            {
                File.Delete(iniFileName);
            }

            iniFileName = Path.Combine(m_dataFullPath, "massinfo.ini");
            if (File.Exists(iniFileName))
            {
                File.Delete(iniFileName);
            }

        }

        /// <summary>
        /// Each result is written under its criterion section with a key such as HG3 or LW1. The
        /// number is the running count of high or low results for that criterion in that tune step.
        /// The same pass updates the per-step mass lists and the CriteriaInfo counters.
        /// </summary>
        private void WriteResults()
        {
            int ts;
            int numMass;
            string keyString;
            string valueString;
            string iniFileName;
            CriteriaInfo cInfo;
            foreach (QCResult qcResult in m_qcResult)
            {
                ts = qcResult.TuneStep;
                // Each mass appears only once per step even when several criteria check it.
                if (!m_ElemMass[ts - 1].Contains(qcResult.Mass))
                {
                    m_ElemMass[ts - 1].Add(qcResult.Mass);
                    m_ElemName[ts - 1].Add(qcResult.Name);

                }
                if (!qcResult.IsIstd && !m_AnalyteMass[ts - 1].Contains(qcResult.Mass))
                {
                    m_AnalyteMass[ts - 1].Add(qcResult.Mass);
                }

                // The first result for a criterion in a step creates its CriteriaInfo. Flag,
                // sample type and action numbers come only from that first result, and later
                // results in the step only add to its counters.
                if (tuneStepCriteriaInfo[ts - 1].ContainsKey(qcResult.Criteria))
                {
                    cInfo = tuneStepCriteriaInfo[ts - 1][qcResult.Criteria];
                }
                else
                {
                    cInfo = new CriteriaInfo();
                    // ISTD results take their flag from the ISTD QC type. Other results use the
                    // analyte type's main error 2 flag, main error 1 flag, or filter error flag,
                    // depending on Main and IsSecondError.
                    if (qcResult.Criteria == "ISTD")
                    {
                        cInfo.SampleType = m_qcSample.IstdQCType.QCSampleID;
                        cInfo.SampleTypeString = m_qcSample.IstdQCType.ShortName;
                        // The typed row throws StrongTypingException when the flag column is
                        // DBNull; the flag is then written as an empty string.
                        try
                        {
                            cInfo.Flag = m_qcSample.IstdQCType.MainError1Flag;
                        }
                        catch (StrongTypingException sTypeEx)
                        {
                            cInfo.Flag = "";
                            System.Diagnostics.Trace.WriteLine(sTypeEx.Message);
                        }
                    }
                    else
                    {
                        cInfo.SampleType = m_qcSample.AnalyteQCType.QCSampleID;
                        cInfo.SampleTypeString = m_qcSample.AnalyteQCType.ShortName;
                        try
                        {
                            if (qcResult.Main)
                            {
                                if (qcResult.IsSecondError)
                                {
                                    cInfo.Flag = m_qcSample.AnalyteQCType.MainError2Flag;
                                }
                                else
                                {
                                    cInfo.Flag = m_qcSample.AnalyteQCType.MainError1Flag;
                                }
                            }
                            else
                            {
                                cInfo.Flag = m_qcSample.AnalyteQCType.FilterErrorFlag;
                            }
                        }
                        catch (StrongTypingException sTypeEx)
                        {
                            cInfo.Flag = "";
                            System.Diagnostics.Trace.WriteLine(sTypeEx.Message);
                        }
                    }
                    // Fills the two action numbers and the allowed failure count for this
                    // criterion, passing the fields by reference.
                    m_qcSample.GetErrorActionInfo(qcResult, ref cInfo.actionNum1, ref cInfo.actionNum2, ref cInfo.allowdNum);
                }

                if (qcResult.LowHigh == QCSample.LowHigh_High)
                {
                    numMass = cInfo.num_High;
                }
                else
                {
                    numMass = cInfo.num_Low;
                }
                // Keys count from 1: the third high result for FC1 in step 2 becomes key HG3 in
                // section FC1 of errdt.02.
                numMass++;

                keyString = GetKeyString(qcResult, numMass);
                valueString = GetValueString(qcResult);
                iniFileName = GetIniFileName(qcResult.TuneStep);

                IcpIniFile.WritePrivateProfileString(qcResult.Criteria, keyString, valueString, iniFileName);

                if (qcResult.LowHigh == QCSample.LowHigh_High)
                {
                    cInfo.num_High++;
                }
                else
                {
                    cInfo.num_Low++;
                }

                // Both Fail and Critical count as errors, the same grouping GetValueString uses
                // for writing "FAIL".
                if (qcResult.Result == (short)QCCheckResultCode.Fail 
                    || qcResult.Result == (short)QCCheckResultCode.Critical)
                {
                    if (qcResult.LowHigh == QCSample.LowHigh_High)
                    {
                        cInfo.num_HighError++;
                    }
                    else
                    {
                        cInfo.num_LowError++;
                    }
                }

                // CriteriaInfo is a class, so removing and re-adding stores the same object again.
                // The step matters only when cInfo was newly created.
                if (tuneStepCriteriaInfo[ts - 1].ContainsKey(qcResult.Criteria))
                {
                    tuneStepCriteriaInfo[ts - 1].Remove(qcResult.Criteria);
                }
                tuneStepCriteriaInfo[ts - 1].Add(qcResult.Criteria, cInfo);
            }

        }

        private string GetKeyString(QCResult result, int numMass)
        {
            if (result.LowHigh == QCSample.LowHigh_High)
            {
                return string.Format("HG{0}", numMass);
            }
            else
            {
                return string.Format("LW{0}", numMass);
            }
        }

        /// <summary>
        /// Builds "mass,status" followed by tab-separated measured value, reference value and
        /// limit. Each number is in E7 format under en-US, and positive infinity is written as
        /// "---". For example, mass 75 failing with measured value 1.5 gives
        /// "75,FAIL\t1.5000000E+000\t…". A result code outside the five handled cases leaves the
        /// status text empty.
        /// </summary>
        private string GetValueString(QCResult result)
        {
            string resStr = null;
            // The fixed culture keeps the decimal separator a period on any machine, so the
            // written numbers keep one layout.
            CultureInfo ci = new CultureInfo("en-US");


            short res = result.Result;
            switch (res)
            {
                case (short)QCCheckResultCode.Fail:
                case (short)QCCheckResultCode.Critical:
                    resStr = "FAIL";
                    break;
                case (short)QCCheckResultCode.Pass:
                    resStr = "PASS";
                    break;
                case (short)QCCheckResultCode.IgnoreResult:
                    resStr = "IGNORE";
                    break;
                case (short)QCCheckResultCode.NoResult:
                    resStr = "UNCHECKED";
                    break;

            }
            string valueString = string.Format("{0},{1}\t{2}\t{3}\t{4}", result.Mass, resStr,
                result.MeasuredValue == Double.PositiveInfinity ? "---" : result.MeasuredValue.ToString("E7",ci),
                result.RefValue == Double.PositiveInfinity ? "---" : result.RefValue.ToString("E7",ci),
                result.Limit == Double.PositiveInfinity ? "---" : result.Limit.ToString("E7",ci));
            return valueString;
        }

        /// <summary>
        /// Step numbers above zero map to errdt.0N. Zero or a negative value maps to the merged
        /// file errdt.mrg, which WriteCriteriaInfo requests with GetIniFileName(0).
        /// </summary>
        private string GetIniFileName(int tuneStep)
        {
            if (tuneStep > 0)
            {
                return Path.Combine(m_dataFullPath, String.Format("errdt.0{0}", tuneStep));
            }
            else
            {
                return Path.Combine(m_dataFullPath, "errdt.mrg");
            }
        }

        /// <summary>
        /// Adds one step's counters into the running total for the same criterion. The non-count
        /// fields such as Flag, allowdNum and the action numbers are replaced, so the last step
        /// processed sets them. For example, FC1 with 2 low errors in step 1 and 1 in step 3 gives
        /// num_LowError = 3 in errdt.mrg.
        /// </summary>
        private void MergeCriteriaInfo(KeyValuePair<string, CriteriaInfo> kv, Dictionary<string, CriteriaInfo> mergedCriteriaInfo)
        {
            CriteriaInfo temp = null;
            if (!mergedCriteriaInfo.ContainsKey(kv.Key))
            {
                temp = new CriteriaInfo();
            }
            else
            {
                temp = mergedCriteriaInfo[kv.Key];
                mergedCriteriaInfo.Remove(kv.Key);
            }
            temp.actionNum1 = kv.Value.actionNum1;
            temp.actionNum2 = kv.Value.actionNum2;
            temp.allowdNum = kv.Value.allowdNum;
            temp.Flag = kv.Value.Flag;
            temp.num_High += kv.Value.num_High;
            temp.num_HighError += kv.Value.num_HighError;
            temp.num_Low += kv.Value.num_Low;
            temp.num_LowError += kv.Value.num_LowError;
            temp.SampleType = kv.Value.SampleType;
            temp.SampleTypeString = kv.Value.SampleTypeString;
            mergedCriteriaInfo.Add(kv.Key, temp);
        }

        /// <summary>
        /// For each step that has results, sets the five Checked keys to "0" and then marks each
        /// present criterion as "1". The same pass adds that step's counts into the merged totals.
        /// The merged totals are then written to errdt.mrg and checked against their allowed counts
        /// to set m_qcErrFail and m_qcErrCrt.
        /// </summary>
        private void WriteCriteriaInfo()
        {
            Dictionary<string, CriteriaInfo> mergedCriteriaInfo = new Dictionary<string, CriteriaInfo>();

            string iniFileName;
            int ctrNum;
            for (int i = 0; i < maxTuneStep; i++)
            {
                iniFileName = GetIniFileName(i + 1);

                // Steps with no criteria get no Checked section, but errdt.mrg below always gets
                // one.
                if (tuneStepCriteriaInfo[i].Count > 0)
                {
                    // initialize all criteria 'checked field' to '0' 
                    IcpIniFile.WritePrivateProfileString("Checked", "FC1", "0", iniFileName);
                    IcpIniFile.WritePrivateProfileString("Checked", "FC2", "0", iniFileName);
                    IcpIniFile.WritePrivateProfileString("Checked", "SC1", "0", iniFileName);
                    IcpIniFile.WritePrivateProfileString("Checked", "SC2", "0", iniFileName);
                    IcpIniFile.WritePrivateProfileString("Checked", "ISTD", "0", iniFileName);
                }
                // iterate over criteria 
                foreach (KeyValuePair<string, CriteriaInfo> kv in tuneStepCriteriaInfo[i])
                {
                    MergeCriteriaInfo(kv, mergedCriteriaInfo);
                    WriteACriteriaInfo(kv, iniFileName);
                }

            }

            // write out the merged criteria info
            iniFileName = GetIniFileName(0);
            IcpIniFile.WritePrivateProfileString("Checked", "FC1", "0", iniFileName);
            IcpIniFile.WritePrivateProfileString("Checked", "FC2", "0", iniFileName);
            IcpIniFile.WritePrivateProfileString("Checked", "SC1", "0", iniFileName);
            IcpIniFile.WritePrivateProfileString("Checked", "SC2", "0", iniFileName);
            IcpIniFile.WritePrivateProfileString("Checked", "ISTD", "0", iniFileName);
            foreach (KeyValuePair<string, CriteriaInfo> kv in mergedCriteriaInfo)
            {
                WriteACriteriaInfo(kv, iniFileName);
                // A criterion fails when its errors exceed its allowance. For example, allowdNum 1
                // with 1 low and 1 high error gives 2 > 1, which is a failure.
                if (kv.Value.allowdNum < (kv.Value.num_LowError + kv.Value.num_HighError))
                {
                    // When the filter check is on, FC1 and FC2 totals are still written but do not
                    // set the failure flags.
                    if ( !(m_qcSample.AnalyteQCType.FilterCheckOn && (kv.Key == "FC1" || kv.Key == "FC2")))
                    {
                        m_qcErrFail = 1;
                        ctrNum = CtrNameToNum(kv.Key);
                        // Keeps the highest rank seen, so ISTD (rank 4) wins over any QC
                        // criterion.
                        if (ctrNum > m_qcErrCrt)
                        {
                            m_qcErrCrt = ctrNum;
                        }
                    }
                }
            }

            // The batch summary comes from the same merged totals and is always judged against the
            // analyte QC configuration.
            UpdateBatchQCResult(mergedCriteriaInfo, m_qcSample.AnalyteQCType);


        }

        /// <summary>
        /// First resets the summary, then checks one QC criterion family. With the filter check on
        /// it checks SC2 (when UseError2 is set) and then SC1; otherwise it checks FC2 and then
        /// FC1. The second key is checked only when the first did not fail. ISTD is checked last,
        /// so an ISTD failure replaces failedCriteriaName set by a QC failure.
        /// </summary>
        private void UpdateBatchQCResult(Dictionary<string, CriteriaInfo> mergedCriteriaInfo, QCConfigDataSet.QCSampleRow qcSampleRow)
        {
            string criteriaKey = null;
            m_batchQCResult.allowedISTDFailure = 0;
            m_batchQCResult.allowedQCFailure = 0;
            m_batchQCResult.failedCriteriaName = null;
            m_batchQCResult.istdFail = false;
            m_batchQCResult.numISTDFailure = 0;
            m_batchQCResult.numQCFailure = 0;
            m_batchQCResult.qcFail = false;
            if (qcSampleRow.FilterCheckOn)
            {
                if (qcSampleRow.UseError2)
                {
                    criteriaKey = "SC2";
                    if (mergedCriteriaInfo.ContainsKey(criteriaKey) && 
                        ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                    {
                        m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                        m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                        m_batchQCResult.qcFail = true;
                        // The filter-check branch evaluates the SC keys but records the name as
                        // Fc2 or Fc1.
                        m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc2.ToString();
                    }
                    else
                    {
                        criteriaKey = "SC1";
                        if (mergedCriteriaInfo.ContainsKey(criteriaKey) && 
                            ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                        {
                            m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                            m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                            m_batchQCResult.qcFail = true;
                            m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc1.ToString();
                        }
                    }
                }
                else
                {
                    criteriaKey = "SC1";
                    if (mergedCriteriaInfo.ContainsKey(criteriaKey) && 
                        ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                    {
                        m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                        m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                        m_batchQCResult.qcFail = true;
                        m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc1.ToString();
                    }
                }
            }
            else
            {
                if (qcSampleRow.UseError2)
                {
                    criteriaKey = "FC2";
                    if (mergedCriteriaInfo.ContainsKey(criteriaKey) && 
                        ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                    {
                        m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                        m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                        m_batchQCResult.qcFail = true;
                        m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc2.ToString();
                    }
                    else
                    {
                        criteriaKey = "FC1";
                        if (mergedCriteriaInfo.ContainsKey(criteriaKey) && ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                        {
                            m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                            m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                            m_batchQCResult.qcFail = true;
                            m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc1.ToString();
                        }
                    }
                }
                else
                {
                    criteriaKey = "FC1";
                    if (mergedCriteriaInfo.ContainsKey(criteriaKey) && ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
                    {
                        m_batchQCResult.allowedQCFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                        m_batchQCResult.numQCFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                        m_batchQCResult.qcFail = true;
                        m_batchQCResult.failedCriteriaName = QCCriteriaName.Fc1.ToString();
                    }
                }
            }


            criteriaKey = "ISTD";
            if (mergedCriteriaInfo.ContainsKey(criteriaKey)
                && ((mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError) > mergedCriteriaInfo[criteriaKey].allowdNum))
            {
                m_batchQCResult.allowedISTDFailure = mergedCriteriaInfo[criteriaKey].allowdNum;
                m_batchQCResult.numISTDFailure = mergedCriteriaInfo[criteriaKey].num_HighError + mergedCriteriaInfo[criteriaKey].num_LowError;
                m_batchQCResult.istdFail = true;
                m_batchQCResult.failedCriteriaName = QCCriteriaName.Std.ToString();
            }
        }

        /// <summary>
        /// Writes one criterion's counts and flag into its own section and sets Checked[key] to 1.
        /// ISTD stores its sample type, allowance and actions under ISTD-prefixed keys in its own
        /// section. Other criteria put Item and TypeNo in the Checked section, where the last
        /// criterion written sets them.
        /// </summary>
        private void WriteACriteriaInfo(KeyValuePair<string, CriteriaInfo> kv, string iniFileName)
        {
            bool writeKeyVal = false;
            IcpIniFile.WritePrivateProfileString("Checked", kv.Key, "1", iniFileName);
            if (kv.Key == "ISTD")
            {
                writeKeyVal = true;
            }

            IcpIniFile.WritePrivateProfileString(kv.Key, "FAIL_LW", kv.Value.num_LowError.ToString(), iniFileName);
            IcpIniFile.WritePrivateProfileString(kv.Key, "FAIL_HG", kv.Value.num_HighError.ToString(), iniFileName);
            // MASS_NUM takes num_High, the count of results written with the high marker.
            IcpIniFile.WritePrivateProfileString(kv.Key, "MASS_NUM", kv.Value.num_High.ToString(), iniFileName);
            IcpIniFile.WritePrivateProfileString(kv.Key, "FAILURES", Convert.ToString(kv.Value.num_LowError + kv.Value.num_HighError), iniFileName);

            IcpIniFile.WritePrivateProfileString(kv.Key, "FLAG", kv.Value.Flag, iniFileName);

            if (writeKeyVal)
            {
                IcpIniFile.WritePrivateProfileString(kv.Key, "Item", kv.Value.SampleTypeString, iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "TypeNo", kv.Value.SampleType.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "ISTDAllowed", kv.Value.allowdNum.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "ISTDFailAction1", kv.Value.actionNum1.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "ISTDFailAction2", kv.Value.actionNum2.ToString(), iniFileName);
            }
            else
            {
                IcpIniFile.WritePrivateProfileString("Checked", "Item", kv.Value.SampleTypeString, iniFileName);
                IcpIniFile.WritePrivateProfileString("Checked", "TypeNo", kv.Value.SampleType.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "QCAllowed", kv.Value.allowdNum.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "QCFailAction1", kv.Value.actionNum1.ToString(), iniFileName);
                IcpIniFile.WritePrivateProfileString(kv.Key, "QCFailAction2", kv.Value.actionNum2.ToString(), iniFileName);
            }
        }

        /// <summary>
        /// Writes massinfo.ini with a section Step1 to Step6 for each step. The keys MASSj, NAMEj
        /// and ANALYTEj use zero-based indexes in the order each mass was first seen. The Common
        /// section then holds the failure flag and highest failing rank computed by
        /// WriteCriteriaInfo, plus two values read from the sample.
        /// </summary>
        private void WriteMassInfo()
        {
            int i;
            int j;
            string iniFileName = Path.Combine(m_dataFullPath, "massinfo.ini");
            for (i = 1; i <= maxTuneStep; i++)
            {
                for (j = 0; j < m_ElemMass[i - 1].Count; j++)
                {
                    IcpIniFile.WritePrivateProfileString("Step" + i.ToString(), "MASS" + j.ToString(), m_ElemMass[i - 1][j].ToString(), iniFileName);
                }
                for (j = 0; j < m_ElemName[i - 1].Count; j++)
                {
                    IcpIniFile.WritePrivateProfileString("Step" + i.ToString(), "NAME" + j.ToString(), m_ElemName[i - 1][j], iniFileName);
                }
                // ANALYTE indexes count only non-ISTD masses, so ANALYTE0 need not be the same
                // mass as MASS0.
                for (j = 0; j < m_AnalyteMass[i - 1].Count; j++)
                {
                    IcpIniFile.WritePrivateProfileString("Step" + i.ToString(), "ANALYTE" + j.ToString(), m_AnalyteMass[i - 1][j].ToString(), iniFileName);
                }
            }

            IcpIniFile.WritePrivateProfileString("Common", "QCErrFail", m_qcErrFail.ToString(), iniFileName);
            IcpIniFile.WritePrivateProfileString("Common", "QCErrCrt", m_qcErrCrt.ToString(), iniFileName);
            IcpIniFile.WritePrivateProfileString("Common", "QCUnchkd", m_qcSample.QCUnchkd.ToString(), iniFileName);
            IcpIniFile.WritePrivateProfileString("Common", "AOF3", m_qcSample.AOF3.ToString(), iniFileName);
        }

        /// <summary>
        /// Ranks FC1 &lt; FC2 &lt; SC1 &lt; SC2 &lt; ISTD as 0 to 4 so WriteCriteriaInfo can keep
        /// the most severe failing criterion. Any other key throws, and the exception propagates
        /// out of Write.
        /// </summary>
        private int CtrNameToNum(string criteriaName)
        {
            int ctrNum = 0;

            switch (criteriaName)
            {
                case "FC1":
                    ctrNum = 0;
                    break;
                case "FC2":
                    ctrNum = 1;
                    break;
                case "SC1":
                    ctrNum = 2;
                    break;
                case "SC2":
                    ctrNum = 3;
                    break;
                case "ISTD":
                    ctrNum = 4;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("criteriaName");
            }
            return ctrNum;
        }
    }

    /// <summary>
    /// Holds the running totals for one criterion, either within one tune step or merged across
    /// steps. The low and high result counts and their error counts are kept separately.
    /// </summary>
    internal class CriteriaInfo
    {
        /// <summary>
        /// Stays -1 when no sample type has been assigned.
        /// </summary>
        public short SampleType = -1;
        public string SampleTypeString = null;
        public string Flag = null;
        /// <summary>
        /// The number of errors tolerated before the criterion counts as failed; errors must exceed
        /// it to fail.
        /// </summary>
        public int allowdNum;
        public int actionNum1;
        public int actionNum2;
        public int num_Low;
        public int num_High;
        public int num_LowError;
        public int num_HighError;
    }



    /// <summary>
    /// The summary of one Write. QC and ISTD failures are tracked separately, and
    /// failedCriteriaName names the last failure recorded, with ISTD taking precedence.
    /// </summary>
    internal class BatchQCResult
    {
        public string failedCriteriaName;

        public int numQCFailure;
        public int allowedQCFailure;
        public bool qcFail;

        public int numISTDFailure;
        public int allowedISTDFailure;
        public bool istdFail;
    }
}
