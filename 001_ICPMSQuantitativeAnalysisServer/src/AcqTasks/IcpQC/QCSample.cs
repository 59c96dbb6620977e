using System;
using System.Collections.Generic;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.QuantUtils;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// QC一取出し毎の判定及び演算結果の格納
    /// </summary>
    class QCSample
    {
        /// <summary>
        /// Calibration levels whose LevelConcentration equals this value are skipped by
        /// GetMaxMinCalibConc, so they never widen the calibration range.
        /// </summary>
        private const double BkgConc = -1;
        private const string signGT = ">";
        private const string signGE = ">=";
        private const string signLT = "<";
        private const string signLE = "<=";
        /// <summary>
        /// Sentinel for "no value could be obtained". Every measured and reference value starts
        /// here, and each check compares with it by equality, which works because positive infinity
        /// equals itself. A computed result that comes out as positive infinity is therefore
        /// handled the same as a missing one.
        /// </summary>
        internal const double InvalidValue = double.PositiveInfinity;
        /// <summary>
        /// Result codes. NotInUse is the starting value of an upper or lower bound that was never
        /// compared. Unchecked means a comparison was attempted but a value or limit was missing.
        /// GetFinalResult ranks Error2 above Error1, and Error1 above NoError.
        /// </summary>
        internal const short Result_NotInUse = -2;
        internal const short  Result_Unchecked = -1;
        internal const short  Result_NoError = 0;
        internal const short  Result_Error1 = 1;
        internal const short  Result_Error2 = 2;
        /// <summary>
        /// Values for the LowHigh tag of QCResult entries. CreateResultArray stamps each entry with
        /// one of them, and SelectResultArray uses them to pick the upper or the lower entries.
        /// </summary>
        internal const short LowHigh_Low = 0;
        internal const short LowHigh_High = 1;
        /// <summary>
        /// Criteria codes given to QCResult entries. CreateResultArray uses FC1 with SC1 and SC2
        /// when the filter check is on, FC1 with FC2 when only the main check runs, and ISTD for
        /// internal-standard elements.
        /// </summary>
        internal const string CriteriaFC1 = "FC1";
        internal const string CriteriaFC2 = "FC2";
        internal const string CriteriaSC1 = "SC1";
        internal const string CriteriaSC2 = "SC2";
        internal const string CriteriaISTD = "ISTD";
		
        /// <summary>
        /// Samples whose TargetCompound values GetReferredSampleDouble averages for non-ISTD
        /// elements. The list is empty until a caller replaces it through ReferringSampleRows;
        /// while it is empty, every referred-sample measure comes out as InvalidValue.
        /// </summary>
        private List<Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow> m_referringSampleRows;
        /// <summary>
        /// Plays the same role as m_referringSampleRows, but is used when the element is an
        /// internal standard.
        /// </summary>
        private List<Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow> m_istdReferringSampleRows;
        /// <summary>
        /// Result entries collected over all elements during evaluation and passed to
        /// QCResultWriter at the end. Entries are only appended here, never removed.
        /// </summary>
        private List<QCResult> m_qcResult;
        private QuantitationDataSet.BatchRow m_sampleRow;
        private QCConfigDataSet.QCSampleRow m_qcSampleRow;
        /// <summary>
        /// QC settings applied to ISTD elements. The field may be null, in which case
        /// EvaluateElement clears each ISTD element's QC columns and then skips it.
        /// </summary>
        private QCConfigDataSet.QCSampleRow m_qcIstdSampleRow;
        private string m_batchPath;

        /// <summary>
        /// Failure counters incremented by CompareValue, split by filter versus main check and by
        /// error level.
        /// </summary>
        private int m_filterFailNum;
        private int m_mainFail1Num, m_mainFail2Num;
        /// <summary>
        /// Set to 1 by SetErrorFlags the first time any check ends unchecked, and exposed through
        /// QCUnchkd. After the constructor, nothing in this class sets it back to 0.
        /// </summary>
        private int m_qcUnchkd;
        /// <summary>
        /// Third action code for the sample. The default of 1 is the code ConvertActionStringToNum
        /// gives to the QCOK action.
        /// </summary>
        private int m_AOF3;
        private int m_istdMainFailNum;

        /// <summary>
        /// Calibration range cache for the current analyte element. It is reset to InvalidValue at
        /// the start of each non-ISTD element and filled on the first reference lookup that needs
        /// it. As a result the calibration table is queried once per element when a usable level
        /// exists.
        /// </summary>
        private double max_Cal = InvalidValue;   // 検量線の最高濃度
        private double min_Cal = InvalidValue;   // 検量線の最低濃度

        /// <summary>
        /// Only stores the rows and the batch folder; nothing is evaluated until Evaluate is
        /// called. batchPath is later combined with the sample's DataFileName to build the path
        /// given to QCResultWriter.
        /// </summary>
        internal QCSample(Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow sampleRow, QCConfigDataSet.QCSampleRow qcSampleRow, QCConfigDataSet.QCSampleRow qcIstdSampleRow, string batchPath)
        {
            m_sampleRow = sampleRow;
            m_qcSampleRow = qcSampleRow;
            m_qcIstdSampleRow = qcIstdSampleRow;
            m_batchPath = batchPath;
            m_referringSampleRows = new List<QuantitationDataSet.BatchRow>();
            m_istdReferringSampleRows = new List<QuantitationDataSet.BatchRow>();
            m_qcResult = new List<QCResult>();
            m_filterFailNum = 0;
            m_mainFail1Num = 0;
            m_mainFail2Num = 0;
            m_istdMainFailNum = 0;
            m_qcUnchkd = 0;
            m_AOF3 = 1;
        }

        /// <summary>
        /// The setter replaces the list reference rather than copying the items, so later changes
        /// the caller makes to that same list are seen by the next evaluation.
        /// </summary>
        internal List<QuantitationDataSet.BatchRow> ReferringSampleRows
        {
            get { return m_referringSampleRows; }
            set { m_referringSampleRows = value; }
        }

        internal List<QuantitationDataSet.BatchRow> IstdReferringSampleRows
        {
            get { return m_istdReferringSampleRows; }
            set { m_istdReferringSampleRows = value; }
        }

        internal QCConfigDataSet.QCSampleRow AnalyteQCType
        {
            get { return m_qcSampleRow; }
        }

        internal QCConfigDataSet.QCSampleRow IstdQCType
        {
            get { return m_qcIstdSampleRow; }
        }

        internal int QCUnchkd
        {
            get { return m_qcUnchkd; }
        }

        internal int AOF3
        {
            get { return m_AOF3; }
        }

        /// <summary>
        /// The order of steps matters. Batch results are cleared, each element is evaluated
        /// (filling m_qcResult and the element-row flags), and the third action code is set. Only
        /// then is the writer built, so it receives the complete entry array and, through this
        /// object, the final AOF3 and QCUnchkd values.
        /// </summary>
        public void Evaluate()
        {
            // Cleared first so the sample row shows no counts or pass/fail from a previous run
            // while its elements are being evaluated.
            ClearBatchQCResult(m_sampleRow);

            string batch_sample = string.Format("BatchID={0} AND SampleID={1}",
                m_sampleRow.BatchID, m_sampleRow.SampleID);

            // Every compound row of this batch and sample is returned, internal standards
            // included. EvaluateElement later routes those to the ISTD QC type.
            QuantitationDataSet.TargetCompoundRow[] rows =
                (QuantitationDataSet.TargetCompoundRow[])IcpQCErrorDetector.GetInstance().DataSet.TargetCompound.Select(batch_sample);

            foreach (QuantitationDataSet.TargetCompoundRow row in rows)
            {
                // A row whose FQUsedFlag is null or false is skipped entirely, so its QC columns
                // keep whatever values they already held.
                if (!row.IsFQUsedFlagNull() && row.FQUsedFlag)   // is Quant?
                {
                    EvaluateElement(row);
                }
            }

            // 3rd AOF
            if (AnalyteQCType.Enable3rdAOF)
            {
                // When the third action is disabled, the code is forced back to 1 rather than kept
                // from an earlier call.
                m_AOF3 = GetAOF3();
            }
            else
            {
                m_AOF3 = 1;
            }

            // QC結果を加味したバッチ単位の成功・失敗情報を作成
            BatchQCResult batchQCResult;
            {
                // The writer receives this object and a snapshot array of the entries. Its
                // BatchQCResultProp is read only after Write has returned.
                QCResultWriter resultWriter = new QCResultWriter(System.IO.Path.Combine(this.m_batchPath, m_sampleRow.DataFileName), this, m_qcResult.ToArray());
                resultWriter.Write();
                batchQCResult = resultWriter.BatchQCResultProp;
                FillBatchQCResult(m_sampleRow, batchQCResult);
            }
        }

        /// <summary>
        /// Returns action codes through the ref parameters, starting from the defaults 1, 1 and 0.
        /// Results that are not main keep those defaults, and so does a result whose action row is
        /// missing. Action rows are always looked up with the analyte QC type's group and QC sample
        /// IDs, even for ISTD results.
        /// </summary>
        internal void GetErrorActionInfo(QCResult result, ref int actionNum1, ref int actionNum2, ref int allowedNum)
        {
            actionNum1 = 1;
            actionNum2 = 1;
            allowedNum = 0;

            QCConfigDataSet.ActionRow qcActionRow1;
            QCConfigDataSet.ActionRow qcActionRow2;
            bool isIstd = false;
            // Only the ISTD criteria code selects the ISTD action titles. For those titles,
            // GetQCActionRow ignores IsSecondError.
            if (result.Criteria == QCSample.CriteriaISTD)
            {
                isIstd = true;
            }

            if (result.Main)
            {
                // QC判定項目
                qcActionRow1 = GetQCActionRow(isIstd, result.IsSecondError, 1);
                if (qcActionRow1 != null)
                {
                    actionNum1 = ConvertActionStringToNum(qcActionRow1.SelectedAction);
                    // The allowed failure count comes only from the first action row; the second
                    // row contributes just its action code.
                    allowedNum = qcActionRow1.NumberAllowed;
                }

                // The second action is read only when the analyte QC type enables it, and this
                // applies even to ISTD results.
                if (m_qcSampleRow.Enable2ndAOF)
                {
                    qcActionRow2 = GetQCActionRow(isIstd, result.IsSecondError, 2);
                    if (qcActionRow2 != null)
                    {
                        actionNum2 = ConvertActionStringToNum(qcActionRow2.SelectedAction);
                    }
                }
            }
        }

        // 判定処理の本体
        private void EvaluateElement(QuantitationDataSet.TargetCompoundRow elemRow)
        {
            // Evaluates one TargetCompound row. It picks the ISTD or analyte QC type, builds the
            // result entries, copies the QC limits onto the row, and runs the optional filter
            // check followed by the main check. It then sets the row's checked, failed and error
            // flags. Each check combines an upper and a lower comparison through GetFinalResult.
            // Entries are appended to m_qcResult unless the ISTD QC type or the analyte's QC
            // settings are missing.
            double upperReferenceValue = InvalidValue;
            double lowerReferenceValue = InvalidValue;
            double rMeasuredValue = InvalidValue;

            double filterUpperReferenceValue = InvalidValue;
            double filterLowerReferenceValue = InvalidValue;
            double filterMeasuredValue = InvalidValue;

            // Both bounds start as NotInUse so that a bound which is Off does not affect
            // GetFinalResult. The same two variables carry over from the filter check into the
            // main check.
            short mainUpperResult = QCSample.Result_NotInUse;
            short mainLowerResult = QCSample.Result_NotInUse;

            short finalResult;
            QCConfigDataSet.QCSampleRow qcSample;
            QCResult[] resultArray, selectedResultArray;
            bool secondErrorOn = true;   // 副判定が使用されているかどうか
            bool isIstd = elemRow.ISTDFlag;


            // Starting at NoError lets the main check run when the filter check is off.
            finalResult = QCSample.Result_NoError;

            // Clearing happens before any early return, so a skipped element never keeps QC values
            // from an earlier evaluation.
            ClearQCSettings(elemRow);

            if (isIstd)
            {
                qcSample = m_qcIstdSampleRow;

                // With no ISTD QC type, the element is left cleared and contributes no result
                // entries.
                if (qcSample == null)
                {
                    return;
                }
            } // ISTD
            else
            {
                // Reset here so the calibration range found for the previous analyte is not
                // reused.
                max_Cal = InvalidValue;  // 検量線の最高濃度
                min_Cal = InvalidValue;  // 検量線の最低濃度

                qcSample = m_qcSampleRow;
            } // analyte

            // A null UseError2 counts as off, which limits every comparison to a single error
            // level.
            if (qcSample.IsUseError2Null())
            {
                secondErrorOn = false;
            }
            else
            {
                secondErrorOn = qcSample.UseError2;
            }

            // Entries are built before the analyte lookup. This lets an element whose QCCheck is
            // off still report its entries, even though no comparison fills them in.
            resultArray = CreateResultArray(elemRow, isIstd, qcSample.FilterCheckOn, secondErrorOn);
            QCConfigDataSet.AnalyteRow qcAnalyteRow = IcpQCErrorDetector.GetInstance().BatchQCDataSet.GetAnalyte(
                                                                                                qcSample.GroupID, 
                                                                                                qcSample.QCSampleID, 
                                                                                                elemRow.CompoundID);

            // Returning here adds no entries for this element and leaves its QC columns cleared.
            if (qcAnalyteRow == null)
            {
                // Residueのせいか対象元素がQCに登録されていない場合がある
                return;
            }

            // QC limits are not copied either, so the row keeps only what ClearQCSettings left.
            if (qcAnalyteRow.QCCheck == false)
            {
                // not checking this element
                m_qcResult.AddRange(resultArray);
                return;
            }

            // 一旦 QC items から TargetCompound へ必要項目を複写
            CopyQCSettings(qcAnalyteRow, elemRow, qcSample);

            // The filter check runs only when it is enabled and its measurement is set and not
            // Off. Each of its bounds is likewise skipped when null or Off.
            if (qcSample.FilterCheckOn && !qcSample.IsFilterMeasuredValueNull() && 
                    qcSample.FilterMeasuredValue != MeasValue.Off.ToString())
            {
                GetMeasuredValue(ref filterMeasuredValue, qcSample.FilterMeasuredValue, elemRow, qcAnalyteRow, isIstd);

                // 上限値
                if (!qcSample.IsFilterUpperReferenceValueNull() &&
                                qcSample.FilterUpperReferenceValue != RefValue.Off.ToString())
                {
                    GetReferenceValue(ref filterUpperReferenceValue, qcSample.FilterUpperReferenceValue, elemRow, qcAnalyteRow, isIstd, true, false);
                    // Picks the upper-bound filter entries. The filter comparison always uses a
                    // single error level, so only the first slot is written.
                    selectedResultArray = SelectResultArray(QCSample.LowHigh_High, false, resultArray);                    
                    mainUpperResult = CompareValue(filterMeasuredValue, filterUpperReferenceValue, elemRow, qcSample, qcAnalyteRow, true, false, false, selectedResultArray);
                    
                }

                // 下限値
                if (!qcSample.IsFilterLowerReferenceValueNull() && 
                                qcSample.FilterLowerReferenceValue != RefValue.Off.ToString())
                {
                    GetReferenceValue(ref filterLowerReferenceValue, qcSample.FilterLowerReferenceValue, elemRow, qcAnalyteRow, isIstd, false, false);
                    selectedResultArray = SelectResultArray(QCSample.LowHigh_Low, false, resultArray);                    
                    mainLowerResult = CompareValue(filterMeasuredValue, filterLowerReferenceValue, elemRow, qcSample, qcAnalyteRow, false, false, false, selectedResultArray);
                }

                // When both filter bounds are Off, the result is Unchecked. That marks the sample
                // as having an unchecked element and also blocks the main check below.
                finalResult = GetFinalResult(mainUpperResult, mainLowerResult);

                // mainCriteria false makes a failure copy the filter error flag rather than a main
                // one.
                SetErrorFlags(finalResult, qcSample, elemRow, false);
            }


            // The main check runs only when the filter passed or was not run. A filter error or an
            // unchecked filter leaves the main criteria columns unset.
            if (finalResult == QCSample.Result_NoError &&
                        !qcSample.IsMainMeasuredValueNull() && 
                            qcSample.MainMeasuredValue != MeasValue.Off.ToString())
            {
                // 判定１
                GetMeasuredValue(ref rMeasuredValue, qcSample.MainMeasuredValue, elemRow, qcAnalyteRow, isIstd);

                if (!qcSample.IsMainUpperReferenceValueNull() && 
                        qcSample.MainUpperReferenceValue != RefValue.Off.ToString())
                {
                    GetReferenceValue(ref upperReferenceValue, qcSample.MainUpperReferenceValue, elemRow, qcAnalyteRow, isIstd, true, true);
                    // The main upper selection holds one entry, or two when second errors are on
                    // (level 1 in slot 0, level 2 in slot 1).
                    selectedResultArray = SelectResultArray(QCSample.LowHigh_High, true, resultArray);
                    mainUpperResult = CompareValue(rMeasuredValue, upperReferenceValue, elemRow, qcSample, qcAnalyteRow, true, true, secondErrorOn, selectedResultArray);
                }

                if (!qcSample.IsMainLowerReferenceValueNull() && 
                        qcSample.MainLowerReferenceValue != RefValue.Off.ToString())
                {
                    GetReferenceValue(ref lowerReferenceValue, qcSample.MainLowerReferenceValue, elemRow, qcAnalyteRow, isIstd, false, true);
                    selectedResultArray = SelectResultArray(QCSample.LowHigh_Low, true, resultArray);
                    mainLowerResult = CompareValue(rMeasuredValue, lowerReferenceValue, elemRow, qcSample, qcAnalyteRow, false, true, secondErrorOn, selectedResultArray);
                }

                finalResult = GetFinalResult(mainUpperResult, mainLowerResult);

                SetErrorFlags(finalResult, qcSample, elemRow, true);
            }

            // The total flag first takes the filter error flag. It is then overwritten by the main
            // error flag when that is present, so the main check's flag wins.
            elemRow.SetQCTotalErrorFlagNull();

            if (!elemRow.IsQCFilterCriteriaErrorFlagNull())
            {
                elemRow.QCTotalErrorFlag = elemRow.QCFilterCriteriaErrorFlag;
            }

            if (!elemRow.IsQCMainCriteriaErrorFlagNull())
            {
                elemRow.QCTotalErrorFlag = elemRow.QCMainCriteriaErrorFlag;
            }

            // Entries are added after all comparisons, so they carry the values and results
            // CompareValue wrote into them.
            m_qcResult.AddRange(resultArray);
        }

        /// <summary>
        /// Turns a combined result into element-row flags. Unchecked clears QCCheckedFlag and marks
        /// the sample as having an unchecked element. Otherwise the row is marked checked, and
        /// QCFailedFlag is set for any error.
        /// </summary>
        private void SetErrorFlags(short error, QCConfigDataSet.QCSampleRow qcRow, QuantitationDataSet.TargetCompoundRow elemRow, bool mainCriteria)
        {
            if (error == QCSample.Result_Unchecked)
            {
                // not checked
                elemRow.QCCheckedFlag = false;
                m_qcUnchkd = 1;
            }
            else
            {
                elemRow.QCCheckedFlag = true;
                if (error == QCSample.Result_NoError)
                {
                    elemRow.QCFailedFlag = false;
                }
                else
                {
                    elemRow.QCFailedFlag = true;
                    // On failure, the matching error flag from the QC type is copied, but only
                    // when that flag is not null; otherwise the row's error flag stays as
                    // ClearQCSettings left it.
                    if (!mainCriteria)
                    {
                        // filter
                        if( !qcRow.IsFilterErrorFlagNull())
                        {
                            elemRow.QCFilterCriteriaErrorFlag = qcRow.FilterErrorFlag;
                        }
                    }
                    else
                    {
                        // Error2 maps to MainError2Flag, and every other failing result maps to
                        // MainError1Flag.
                        if (error == QCSample.Result_Error1)
                        {
                            if( !qcRow.IsMainError1FlagNull())
                            {
                                elemRow.QCMainCriteriaErrorFlag = qcRow.MainError1Flag;
                            }
                        }
                        else
                        {
                            if( !qcRow.IsMainError2FlagNull())
                            {
                                elemRow.QCMainCriteriaErrorFlag = qcRow.MainError2Flag;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the measured value named by valueTypeStr. It leaves InvalidValue whenever an
        /// input column is null or no referring sample supplies a value. Enum.Parse throws
        /// ArgumentException for a string that is not a MeasValue member name. The spike,
        /// difference and RPD measures also store the referred concentration in ROrRPDRefValue.
        /// </summary>
        private void GetMeasuredValue(ref double measuredValue, string valueTypeStr,
                                                            QuantitationDataSet.TargetCompoundRow elemRow,
                                                            QCConfigDataSet.AnalyteRow qcAnalyte,
                                                            bool isIstd)
        {
            measuredValue = InvalidValue;
            MeasValue valueType = (MeasValue)Enum.Parse(typeof(MeasValue), valueTypeStr);

            switch (valueType)
            {
                case MeasValue.AverageSampleConcentration: 
                    if (!elemRow.IsAverageConcentrationNull())
                    {
                        measuredValue = elemRow.AverageConcentration;
                    }
                    break;
                case MeasValue.ConcentrationMultiplier: 
                    if (!elemRow.IsAverageConcentrationNull() && !elemRow.IsMultiplierNull())
                    {
                        // Example: an average concentration of 2.5 with a multiplier of 4 gives
                        // 10.
                        measuredValue = elemRow.AverageConcentration * elemRow.Multiplier;
                    }
                    break;
                case MeasValue.CalibrationCurveR:
                    if (!elemRow.IsCurveFitRNull())
                    {
                        measuredValue = elemRow.CurveFitR;
                    }
                    break;
                case MeasValue.AverageTargetResponse: 
                    if (!elemRow.IsAverageTargetResponseNull())
                    {
                        measuredValue = elemRow.AverageTargetResponse;
                    }
                    break;
                case MeasValue.ISRecoveryPercent: 
                    if (!elemRow.IsISTDRecoveryPercentNull())
                    {
                        measuredValue = elemRow.ISTDRecoveryPercent;
                    }
                    break;
                case MeasValue.SpikeRecovery: 
                {
                    double amount = InvalidValue;
                    double refConc = InvalidValue;
                    // The first ref argument receives this element's own concentration, and the
                    // second receives the referring samples' average.
                    GetSampleAndRefConc(ref refConc, ref amount, elemRow, false, isIstd);

                    if (refConc != InvalidValue && amount != InvalidValue && 
                                !qcAnalyte.IsSpikeAmountNull())
                    {
                        // Example: this sample 15, referred average 5 and spike amount 10 give 15
                        // / (10 + 5) * 100 = 100.
                        measuredValue = refConc / (qcAnalyte.SpikeAmount + amount) * 100;
                        elemRow.ROrRPDRefValue = amount;
                    }
                
                    break;
                }
                case MeasValue.SpikeRecoveryWithMultiplier: 
                {
                    double amount = InvalidValue;
                    double refConc = InvalidValue;
                    // Same formula as SpikeRecovery, except that both concentrations are
                    // multiplied by their multipliers first.
                    GetSampleAndRefConc(ref refConc, ref amount, elemRow, true, isIstd);

                    if (refConc != InvalidValue && amount != InvalidValue &&
                                !qcAnalyte.IsSpikeAmountNull())
                    {
                        measuredValue = refConc / (qcAnalyte.SpikeAmount + amount) * 100;
                        elemRow.ROrRPDRefValue = amount;
                    }
                
                    break;
                }
                case MeasValue.ConcentrationDifferenceDividedBySpikeAmount: 
                {
                    // NOT multiplied by dilution factor
                    double amount = InvalidValue;
                    double sameSample = InvalidValue;
                    GetSampleAndRefConc(ref sameSample, ref amount, elemRow, false, isIstd);

                    if (sameSample != InvalidValue && amount != InvalidValue &&
                                    !qcAnalyte.IsSpikeAmountNull())
                    {
                        // Example: this sample 14, referred average 5 and spike amount 10 give (14
                        // - 5) / 10 * 100 = 90.
                        measuredValue = (sameSample - amount) / qcAnalyte.SpikeAmount * 100;
                        elemRow.ROrRPDRefValue = amount;
                    }
                    break;
                }
                case MeasValue.ConcentrationDifferenceWithMultiplierDividedBySpikeAmount: 
                {
                    // multiplied by dilution factor
                    double amount = InvalidValue;
                    double sameSample = InvalidValue;
                    GetSampleAndRefConc(ref sameSample, ref amount, elemRow, true, isIstd);

                    if (sameSample != InvalidValue && amount != InvalidValue &&
                                !qcAnalyte.IsSpikeAmountNull())
                    {
                        measuredValue = (sameSample - amount) / qcAnalyte.SpikeAmount * 100;
                        elemRow.ROrRPDRefValue = amount;
                    }
                    break;
                }
                case MeasValue.AverageOrExpectedConcentrationRatio: 
                    // The measured value is the plain average of AverageConcentration over the
                    // referring samples.
                    GetReferredSampleDouble(ref measuredValue, "AverageConcentration", elemRow.CompoundID, isIstd);
                    break;
                case MeasValue.ConcentrationMultiplierRatio: 
                {
                    // Each average is taken separately, so the product is the mean concentration
                    // times the mean multiplier. For example, concentrations 4 and 6 with
                    // multipliers 2 and 3 give 5 * 2.5 = 12.5.
                    double referredConc = 0;
                    double referredDilutionFactor = 0;
                    GetReferredSampleDouble(ref referredConc, "AverageConcentration", elemRow.CompoundID, isIstd);
                    GetReferredSampleDouble(ref referredDilutionFactor, "Multiplier", elemRow.CompoundID, isIstd);

                    if (referredConc != InvalidValue && referredDilutionFactor != InvalidValue)
                    {
                        measuredValue = referredConc * referredDilutionFactor;
                    }
                    break;
                }
                case MeasValue.DuplicateResultsDifferenceRate: 
                case MeasValue.RelativePercentDifference: 
                {
                    double amount = InvalidValue;
                    double sameSample = InvalidValue;
                    GetSampleAndRefConc(ref sameSample, ref amount, elemRow, false, isIstd);

                    if (sameSample != InvalidValue && amount != InvalidValue)
                    {
                        // Absolute difference as a percentage of the mean of the two values. For
                        // example, 10 and 12 give 2 / 11 * 100, about 18.18.
                        measuredValue = Math.Abs(sameSample - amount) / ((sameSample + amount) / 2) * 100;
                    
                        elemRow.ROrRPDRefValue = amount;
                    }
                    break;
                }
                case MeasValue.DuplicateResultsDifferenceRateIncludeDilution: 
                case MeasValue.RelativePercentDifferenceIncludeDilution: 
                {
                    double referredConc = InvalidValue;
                    double concInRefSample = InvalidValue;
                    GetSampleAndRefConc(ref concInRefSample, ref referredConc, elemRow, true, isIstd);

                    if (concInRefSample != InvalidValue && referredConc != InvalidValue)
                    {
                        // Same formula as the RPD case above, but both values include their
                        // multipliers.
                        measuredValue = Math.Abs(concInRefSample - referredConc) / ((concInRefSample + referredConc) / 2) * 100;
                    
                        elemRow.ROrRPDRefValue = referredConc;
                    }
                    break;
                }
                case MeasValue.CPSSD: 
                    if (!elemRow.IsCPSSDNull() && !elemRow.IsAverageTargetResponseNull())
                         measuredValue = elemRow.CPSSD / elemRow.AverageTargetResponse * 100;
                    break;
                default:                // Off
                    break;
            }
        }
        // refConcの値を返す（戻り値）
        // Multplier適用するなら戻りはmulti済み
        private void GetSampleAndRefConc(ref double conc, ref double refConc,
                                                    QuantitationDataSet.TargetCompoundRow elemRow,
                                                    bool applyMultiplier,
                                                    bool isIstd)
        {
            // Returns this element's concentration in conc and the referring samples' average in
            // refConc, each multiplied when applyMultiplier is set. conc stays InvalidValue when
            // the element's concentration is null, or when its multiplier is null and
            // multiplication is requested. refConc is InvalidValue when no referring sample has a
            // concentration.
            double referredMultiplier = 0;

            refConc = 0;

            conc = InvalidValue;

            GetReferredSampleDouble(ref refConc, "AverageConcentration", elemRow.CompoundID, isIstd);
            GetReferredSampleDouble(ref referredMultiplier, "Multiplier", elemRow.CompoundID, isIstd);

            // If no referring sample has a Multiplier, refConc stays unmultiplied instead of
            // becoming InvalidValue.
            if (applyMultiplier && refConc != InvalidValue && referredMultiplier != InvalidValue)
            {
                refConc *= referredMultiplier;
            }

            // The element's own side needs both columns when multiplying, so a null multiplier
            // leaves conc at InvalidValue.
            if (applyMultiplier)
            {
                if (!elemRow.IsAverageConcentrationNull() && !elemRow.IsMultiplierNull())
                {
                    conc = elemRow.AverageConcentration * elemRow.Multiplier;
                }
            }
            else
            {
                if( !elemRow.IsAverageConcentrationNull())
                {
                    conc = elemRow.AverageConcentration;
                }
            }
        }

        //referenceValueの値を返す
        private void GetReferenceValue(ref double referenceValue, string valueTypeStr,
                                        QuantitationDataSet.TargetCompoundRow elemRow,
                                        QCConfigDataSet.AnalyteRow qcAnalyteRow,
                                        bool isIstd,
                                        bool upper,
                                        bool mainCriteria)
        {
            // Fills referenceValue according to valueTypeStr and leaves it unchanged when the
            // source is null, so callers pass InvalidValue in. upper and mainCriteria decide which
            // expected-value column of the QC analyte row is read. Enum.Parse throws
            // ArgumentException for a name that is not a RefValue member.
            RefValue valueType = (RefValue)Enum.Parse(typeof(RefValue), valueTypeStr);

            switch (valueType)
            {
                case RefValue.CalibrationCurveConcentration: 
                    // The calibration range is used only for analytes; for an ISTD element the
                    // value stays as passed in.
                    if (!isIstd)
                    {
                        // Both values still being InvalidValue means no usable level has been
                        // found for this element yet. If the calibration table has none, the
                        // lookup repeats on the next call and both values stay InvalidValue.
                        if (max_Cal == InvalidValue && min_Cal == InvalidValue)
                        {
                            GetMaxMinCalibConc(elemRow, ref max_Cal, ref min_Cal);
                        }

                        if (upper)
                        {
                            // Upper bounds use the highest enabled level and lower bounds the
                            // lowest.
                            referenceValue = max_Cal;
                        }
                        else
                        {
                            referenceValue = min_Cal;
                        }
                    }
                    break;
                case RefValue.AverageConcentration: 
                case RefValue.AverageSampleConcentration: 
                    // Averaged over the referring samples; both concentration kinds read the same
                    // column.
                    GetReferredSampleDouble(ref referenceValue, "AverageConcentration", elemRow.CompoundID, isIstd);
                    break;
                case RefValue.Zero: 
                case RefValue.BackgroundConcentration: 
                case RefValue.ConcentrationAccordingCalibrationCurve: 
                case RefValue.ConcentrationAccordingCalibrationCurveMultiplied: 
                case RefValue.ExpectedConcentration: 
                case RefValue.AverageTargetResponse: 
                    // All of these kinds read the same configured expected value. The kind only
                    // decides that this branch is taken, not which number is used, so Zero also
                    // reads the stored value.
                    if (mainCriteria)
                    {
                        if (upper)
                        {
                            if (!qcAnalyteRow.IsMainUpperExpectedValueNull())
                            {
                                referenceValue = qcAnalyteRow.MainUpperExpectedValue;
                            }
                        }
                        else
                        {
                            if (!qcAnalyteRow.IsMainLowerExpectedValueNull())
                            {
                                referenceValue = qcAnalyteRow.MainLowerExpectedValue;
                            }
                        }
                    }
                    else
                    {
                        if (upper)
                        {
                            if (!qcAnalyteRow.IsFilterUpperExpectedValueNull())
                            {
                                referenceValue = qcAnalyteRow.FilterUpperExpectedValue;
                            }
                        }
                        else
                        {
                            if (!qcAnalyteRow.IsFilterLowerExpectedValueNull())
                            {
                                referenceValue = qcAnalyteRow.FilterLowerExpectedValue;
                            }
                        }
                    }
                    break;
                default:  // Off
                    break;
            }
        }

        private void GetReferredSampleDouble(ref double returnValue, 
                                                    string columnName, 
                                                    short compoundId, 
                                                    bool isIstd)
        {
            // Averages one double column of this compound over the referring samples, choosing the
            // ISTD or analyte list. Only the first TargetCompound row found for each sample is
            // used. A sample whose value is absent or null is left out of both the sum and the
            // count, since DBNull is not a double. Example: values 2.0, null and 4.0 give 3.0; no
            // usable values give InvalidValue.
            int sampleNum = 0;
            double sampleValueSum = 0;
            Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow[] rows;
            string where;
            List<Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow> referringSampleRows;

            returnValue = InvalidValue;

            if (isIstd)
            {
                referringSampleRows = m_istdReferringSampleRows;
            }
            else
            {
                referringSampleRows = m_referringSampleRows;
            }

            foreach (Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.BatchRow refSampleRow in referringSampleRows)
            {
                where = string.Format("BatchID={0} AND SampleID={1} AND CompoundID={2}",
                                                 refSampleRow.BatchID,
                                                 refSampleRow.SampleID,
                                                 compoundId);

                rows = (Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow[])
                                                     IcpQCErrorDetector.GetInstance().DataSet.TargetCompound.Select(where);

                if (rows.Length > 0 && rows[0][columnName] != null && rows[0][columnName] is double)
                {
                    sampleValueSum += (double)rows[0][columnName];
                    sampleNum++;
                }
            }

            if (sampleNum > 0)
            {
                returnValue = sampleValueSum / sampleNum;
            }
        }

        private short CompareValue(double measuredValue,
                                            double referenceValue,
                                            Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow elemRow,
                                            QCConfigDataSet.QCSampleRow qcSampleRow,
                                            QCConfigDataSet.AnalyteRow qcAnalyteRow,
                                            bool upper, bool mainCriteria,
                                            bool secondErrorOn,
                                            QCResult[] resultArray)
        {
            // Compares one bound. It writes the measured and reference values onto the element row
            // and into the selected entries, then checks them against one or two multiplier limits
            // from the QC analyte row. It updates the failure counters and returns Error2, Error1,
            // NoError or Unchecked. resultArray is the two-slot array from SelectResultArray, and
            // slot 1 is written only when secondErrorOn is set.
            string errorStr1 = null;
            string errorStr2 = null;
            string signStr = null;
            bool hasError2 = false;   // 副判定エラーが存在するかどうか
            bool hasError1 = false;   // 主判定エラーが存在するかどうか

            if (mainCriteria)
            { // main
                if (measuredValue != InvalidValue)
                {
                    elemRow.QCMainCriteriaMeasuredValue = measuredValue;
                }
                else
                {
                    elemRow.SetQCMainCriteriaMeasuredValueNull();
                }

                if (upper)
                {
                    // With two error levels, errorStr2 names the Error2 limit column and errorStr1
                    // the Error1 limit column. With one level, errorStr2 names the Error1 limit
                    // and errorStr1 stays null, and a failure is then reported as Error1.
                    if (secondErrorOn)
                    {
                        errorStr2 = "MainUpperError2Limit";
                        errorStr1 = "MainUpperError1Limit";
                    }
                    else
                    {
                        errorStr2 = "MainUpperError1Limit";
                    }
                    signStr = qcSampleRow.MainUpperReferenceSign;

                    // The reference is stored on the row here as well, so derived references such
                    // as the calibration range or referred averages also appear there. A missing
                    // reference clears the column.
                    if (referenceValue != InvalidValue)
                    {
                        elemRow.QCMainCriteriaUpperExpectedValue = referenceValue;
                    }
                    else elemRow.SetQCMainCriteriaUpperExpectedValueNull();
                }
                else
                {
                    if (secondErrorOn)
                    {
                        errorStr2 = "MainLowerError2Limit";
                        errorStr1 = "MainLowerError1Limit";
                    }
                    else
                    {
                        errorStr2 = "MainLowerError1Limit";
                    }
                    signStr = qcSampleRow.MainLowerReferenceSign;

                    if (referenceValue != InvalidValue)
                    {
                        elemRow.QCMainCriteriaLowerExpectedValue = referenceValue;
                    }
                    else
                    {
                        elemRow.SetQCMainCriteriaLowerExpectedValueNull();
                    }
                }
            }
            else
            {  // filter
                // The filter check always has a single limit column per bound, named by errorStr2.
                if (measuredValue != InvalidValue)
                {
                    elemRow.QCFilterCriteriaMeasuredValue = measuredValue;
                }
                else
                {
                    elemRow.SetQCFilterCriteriaMeasuredValueNull();
                }

                if (upper)
                {
                    errorStr2 = "FilterUpperErrorLimit";
                    signStr = qcSampleRow.FilterUpperReferenceSign;

                    if (referenceValue != InvalidValue)
                    {
                        elemRow.QCFilterCriteriaUpperExpectedValue = referenceValue;
                    }
                    else
                    {
                        elemRow.SetQCFilterCriteriaUpperExpectedValueNull();
                    }
                }
                else
                {
                    errorStr2 = "FilterLowerErrorLimit";
                    signStr = qcSampleRow.FilterLowerReferenceSign;

                    if (referenceValue != InvalidValue)
                    {
                        elemRow.QCFilterCriteriaLowerExpectedValue = referenceValue;
                    }
                    else
                    {
                        elemRow.SetQCFilterCriteriaLowerExpectedValueNull();
                    }
                }
            }

            // Values are copied into entries only when valid; otherwise the entries keep whatever
            // they held before.
            if (measuredValue != InvalidValue)
            {
                resultArray[0].MeasuredValue = measuredValue;
                if (secondErrorOn)
                {
                    resultArray[1].MeasuredValue = measuredValue;
                }
            }

            if (referenceValue != InvalidValue)
            {
                resultArray[0].RefValue = referenceValue;
                if (secondErrorOn)
                {
                    resultArray[1].RefValue = referenceValue;
                }
            }


            if (secondErrorOn)
            {
                // Any missing value, or a limit that is not a double (DBNull, for example), makes
                // the comparison unchecked. The counters are left untouched in that case.
                if (measuredValue == InvalidValue ||
                    referenceValue == InvalidValue ||
                    (!(qcAnalyteRow[errorStr2] is double) || !(qcAnalyteRow[errorStr1] is double)))
                {
                    resultArray[0].Result = QCSample.Result_Unchecked;
                    resultArray[1].Result = QCSample.Result_Unchecked;
                    return QCSample.Result_Unchecked;
                }
            }
            else
            {
                if (measuredValue == InvalidValue ||
                                referenceValue == InvalidValue ||
                                        (!(qcAnalyteRow[errorStr2] is double)))
                {
                    resultArray[0].Result = QCSample.Result_Unchecked;
                    return QCSample.Result_Unchecked;
                }
            }

            // The limit is a multiplier of the reference, and the sign states the condition a
            // passing value must meet; the error is its negation. Example: reference 100, limit
            // 1.1 and sign '<' make 109 pass and 110 fail. An unrecognised sign leaves the error
            // false.
            if (qcAnalyteRow[errorStr2] is double)
            {
                switch (signStr)
                {
                    case QCSample.signGT:
                        hasError2 = (measuredValue <= referenceValue * (double)qcAnalyteRow[errorStr2]);
                        break;
                    case QCSample.signGE:
                        hasError2 = (measuredValue < referenceValue * (double)qcAnalyteRow[errorStr2]);
                        break;
                    case QCSample.signLT:
                        hasError2 = (measuredValue >= referenceValue * (double)qcAnalyteRow[errorStr2]);
                        break;
                    case QCSample.signLE:
                        hasError2 = (measuredValue > referenceValue * (double)qcAnalyteRow[errorStr2]);
                        break;
                    default:
                        break;
                }

                // When two levels are used, slot 1 holds the Error2-level entry. With one level,
                // the same limit fills slot 0, and its failure is recorded as Error1.
                if (secondErrorOn)
                {
                    resultArray[1].Limit = (double)qcAnalyteRow[errorStr2];
                    resultArray[1].Result = (hasError2 == true) ? QCSample.Result_Error2 : QCSample.Result_NoError;
                }
                else
                {
                    resultArray[0].Limit = (double)qcAnalyteRow[errorStr2];
                    resultArray[0].Result = (hasError2 == true) ? QCSample.Result_Error1 : QCSample.Result_NoError;
                }
            }

            // Second comparison, using the Error1 limit and written to slot 0. Example: reference
            // 100, Error1 limit 1.05, Error2 limit 1.1 and sign '<'. A value of 107 gives Error1
            // only, while 112 exceeds both and the method returns Error2.
            if (secondErrorOn && (qcAnalyteRow[errorStr1] is double))
            {
                switch (signStr)
                {
                    case QCSample.signGT:
                        hasError1 = (measuredValue <= referenceValue * (double)qcAnalyteRow[errorStr1]);
                        break;
                    case QCSample.signGE:
                        hasError1 = (measuredValue < referenceValue * (double)qcAnalyteRow[errorStr1]);
                        break;
                    case QCSample.signLT:
                        hasError1 = (measuredValue >= referenceValue * (double)qcAnalyteRow[errorStr1]);
                        break;
                    case QCSample.signLE:
                        hasError1 = (measuredValue > referenceValue * (double)qcAnalyteRow[errorStr1]);
                        break;
                    default:
                        break;
                }
                resultArray[0].Limit = (double)qcAnalyteRow[errorStr1];
                resultArray[0].Result = (hasError1 == true) ? QCSample.Result_Error1 : QCSample.Result_NoError;
            }
            
            // For analytes, filter failures count in m_filterFailNum and main failures in the
            // counter for their level. With a single level, a main failure counts as level 1.
            if (elemRow.ISTDFlag)
            {
                m_istdMainFailNum++;
            }
            else
            {
                // id not istd
                if (secondErrorOn)
                {
                    if (hasError2)
                    {
                        if (mainCriteria)
                        {
                            m_mainFail2Num++;
                        }
                        else
                        {
                            m_filterFailNum++;
                        }
                    }

                    if (hasError1)
                    {
                        if (mainCriteria)
                        {
                            m_mainFail1Num++;
                        }
                    }
                }
                else
                {
                    if (hasError2)
                    {
                        if (mainCriteria)
                        {
                            m_mainFail1Num++;
                        }
                        else
                        {
                            m_filterFailNum++;
                        }
                    }
                }
            } // not ISTD


            // Error2 outranks Error1 when both limits are exceeded.
            if (secondErrorOn)
            {
                if (hasError2)
                {
                    return QCSample.Result_Error2;
                }
                else if (hasError1)
                {
                    return QCSample.Result_Error1;
                }
                else
                {
                    return QCSample.Result_NoError;
                }
            }
            else
            {
                if (hasError2)
                {
                    return QCSample.Result_Error1;
                }
                else
                {
                    return QCSample.Result_NoError;
                }
            }
        }

        private void CopyQCSettings(QCConfigDataSet.AnalyteRow analyteRow, 
                                                QuantitationDataSet.TargetCompoundRow elemRow,
                                                QCConfigDataSet.QCSampleRow qcSample)
        {
            // Copies the QC analyte's limits, expected values and report flag onto the element
            // row, carrying null through as null, so the row shows the settings used. RAmount is
            // set only when the filter or main measurement is one of the four spike measures and a
            // spike amount is configured.
            bool isSpikeRecovery = false;

            if (analyteRow.IsMainLowerError1LimitNull())
            {
                elemRow.SetQCMainCriteriaLowerError1LimitNull();
            }
            else
            {
                elemRow.QCMainCriteriaLowerError1Limit = analyteRow.MainLowerError1Limit;
            }

            if (analyteRow.IsMainLowerError2LimitNull())
            {
                elemRow.SetQCMainCriteriaLowerError2LimitNull();
            }
            else
            {
                elemRow.QCMainCriteriaLowerError2Limit = analyteRow.MainLowerError2Limit;
            }

            if (analyteRow.IsMainLowerExpectedValueNull())
            {
                elemRow.SetQCMainCriteriaLowerExpectedValueNull();
            }
            else
            {
                elemRow.QCMainCriteriaLowerExpectedValue = analyteRow.MainLowerExpectedValue;
            }

            if (analyteRow.IsMainUpperError1LimitNull())
            {
                elemRow.SetQCMainCriteriaUpperError1LimitNull();
            }
            else
            {
                elemRow.QCMainCriteriaUpperError1Limit = analyteRow.MainUpperError1Limit;
            }

            if (analyteRow.IsMainUpperError2LimitNull())
            {
                elemRow.SetQCMainCriteriaUpperError2LimitNull();
            }
            else
            {
                elemRow.QCMainCriteriaUpperError2Limit = analyteRow.MainUpperError2Limit;
            }

            if (analyteRow.IsMainUpperExpectedValueNull())
            {
                elemRow.SetQCMainCriteriaUpperExpectedValueNull();
            }
            else
            {
                elemRow.QCMainCriteriaUpperExpectedValue = analyteRow.MainUpperExpectedValue;
            }

            if (analyteRow.IsFilterLowerErrorLimitNull())
            {
                elemRow.SetQCFilterCriteriaLowerLimitNull();
            }
            else
            {
                elemRow.QCFilterCriteriaLowerLimit = analyteRow.FilterLowerErrorLimit;
            }

            if (analyteRow.IsFilterLowerExpectedValueNull())
            {
                elemRow.SetQCFilterCriteriaLowerExpectedValueNull();
            }
            else
            {
                elemRow.QCFilterCriteriaLowerExpectedValue = analyteRow.FilterLowerExpectedValue;
            }

            if (analyteRow.IsFilterUpperErrorLimitNull())
            {
                elemRow.SetQCFilterCriteriaUpperLimitNull();
            }
            else
            {
                elemRow.QCFilterCriteriaUpperLimit = analyteRow.FilterUpperErrorLimit;
            }

            if (analyteRow.IsFilterUpperExpectedValueNull())
            {
                elemRow.SetQCFilterCriteriaUpperExpectedValueNull();
            }
            else
            {
                elemRow.QCFilterCriteriaUpperExpectedValue = analyteRow.FilterUpperExpectedValue;
            }

            if (analyteRow.IsReportNull())
            {
                elemRow.SetQCReportFlagNull();
            }
            else
            {
                elemRow.QCReportFlag = analyteRow.Report;
            }

            // The filter and main measurement names are both checked, so a spike measure on either
            // side is enough to fill RAmount.
            if (!qcSample.IsFilterMeasuredValueNull())
            {
                if (qcSample.FilterMeasuredValue == MeasValue.ConcentrationDifferenceDividedBySpikeAmount.ToString() ||
                                  qcSample.FilterMeasuredValue == MeasValue.SpikeRecovery.ToString() ||
                                            qcSample.FilterMeasuredValue == MeasValue.ConcentrationDifferenceWithMultiplierDividedBySpikeAmount.ToString() ||
                                                    qcSample.FilterMeasuredValue == MeasValue.SpikeRecoveryWithMultiplier.ToString())
                {
                    isSpikeRecovery = true;
                }
            }

            if (!qcSample.IsMainMeasuredValueNull())
            {
                if (qcSample.MainMeasuredValue == MeasValue.ConcentrationDifferenceDividedBySpikeAmount.ToString() ||
                                  qcSample.MainMeasuredValue == MeasValue.SpikeRecovery.ToString() ||
                                            qcSample.MainMeasuredValue == MeasValue.ConcentrationDifferenceWithMultiplierDividedBySpikeAmount.ToString() ||
                                                    qcSample.MainMeasuredValue == MeasValue.SpikeRecoveryWithMultiplier.ToString())
                {
                    isSpikeRecovery = true;
                }
            }

            if (isSpikeRecovery && !analyteRow.IsSpikeAmountNull())
            {
                elemRow.RAmount = analyteRow.SpikeAmount;
            }
        }

        private void ClearQCSettings(QuantitationDataSet.TargetCompoundRow elemRow)
        {
            // Nulls every QC column that EvaluateElement may write, including RAmount and
            // ROrRPDRefValue, so values from a previous run never survive.
            elemRow.SetQCMainCriteriaLowerError1LimitNull();
            elemRow.SetQCMainCriteriaLowerError2LimitNull();
            elemRow.SetQCMainCriteriaLowerExpectedValueNull();
            elemRow.SetQCMainCriteriaUpperError1LimitNull();
            elemRow.SetQCMainCriteriaUpperError2LimitNull();
            elemRow.SetQCMainCriteriaUpperExpectedValueNull();
            elemRow.SetQCMainCriteriaMeasuredValueNull();
            elemRow.SetQCFilterCriteriaLowerLimitNull();
            elemRow.SetQCFilterCriteriaLowerExpectedValueNull();
            elemRow.SetQCFilterCriteriaMeasuredValueNull();
            elemRow.SetQCFilterCriteriaUpperLimitNull();
            elemRow.SetQCFilterCriteriaUpperExpectedValueNull();
            elemRow.SetQCReportFlagNull();
            elemRow.SetQCCheckedFlagNull();
            elemRow.SetQCFailedFlagNull();
            elemRow.SetQCFilterCriteriaErrorFlagNull();
            elemRow.SetQCMainCriteriaErrorFlagNull();
            elemRow.SetQCTotalErrorFlagNull();
            elemRow.SetRAmountNull();
            elemRow.SetROrRPDRefValueNull();
        }

        private short GetFinalResult(short upperResult, short lowerResult)
        {
            // Combines the upper and lower outcomes. Any Unchecked wins, and both NotInUse also
            // gives Unchecked; otherwise the worse of the two counts. Example: upper NoError with
            // lower NotInUse gives NoError, while upper Error1 with lower Error2 gives Error2.
            if (upperResult == QCSample.Result_Unchecked || lowerResult == QCSample.Result_Unchecked)
            {
                return QCSample.Result_Unchecked;
            }

            if (upperResult == QCSample.Result_NotInUse && lowerResult == QCSample.Result_NotInUse)
            {
                return QCSample.Result_Unchecked;
            }

            if (upperResult == QCSample.Result_Error2 || lowerResult == QCSample.Result_Error2)
            {
                return QCSample.Result_Error2;
            }

            if (upperResult == QCSample.Result_Error1 || lowerResult == QCSample.Result_Error1)
            {
                return QCSample.Result_Error1;
            }

            return QCSample.Result_NoError;
        }

        private QCResult[] CreateResultArray(QuantitationDataSet.TargetCompoundRow elemRow,
                                        bool isIstd, bool filterCheckOn, bool secondErrorOn)
        {
            // Builds the entries for one element in a fixed shape. An ISTD element gets 2 entries.
            // With the filter check on, it gets FC1 upper and lower plus SC1 pairs, and SC2 pairs
            // when second errors are on (6 or 4 entries). Without the filter check, it gets FC1
            // pairs plus FC2 pairs when second errors are on (4 or 2 entries). Each pair is
            // ordered upper then lower, and the m/z is truncated to an int.
            QCResult[] resultArray = null;
            // A null compound name becomes an empty string.
            string cmpdName = (elemRow.IsCompoundNameNull()) ? "" : elemRow.CompoundName;

            // ISTD elements get the ISTD pair regardless of the filter and second-error settings.
            if (isIstd)
            {
                resultArray = new QCResult[2];
                resultArray[0] = new QCResult(
                        QCSample.CriteriaISTD, QCSample.LowHigh_High, (int)elemRow.MZ,
                                        cmpdName, elemRow.TuneStep,
                                        elemRow.ISTDFlag, true, false);
                resultArray[1] = new QCResult(
                        QCSample.CriteriaISTD, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                        cmpdName, elemRow.TuneStep,
                                        elemRow.ISTDFlag, true, false);
            }
            else if (filterCheckOn)
            {
                // Second-level entries are built only when second errors are on, so CompareValue
                // writes slot 1 only in that case.
                if (secondErrorOn)
                { // 2 error levels
                    resultArray = new QCResult[6];
                    resultArray[0] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, false, false);
                    resultArray[1] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, false, false);
                    resultArray[2] = new QCResult(
                            QCSample.CriteriaSC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[3] = new QCResult(
                            QCSample.CriteriaSC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[4] = new QCResult(
                            QCSample.CriteriaSC2, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, true);
                    resultArray[5] = new QCResult(
                            QCSample.CriteriaSC2, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, true);
                }
                else
                { // not use error 2
                    resultArray = new QCResult[4];
                    resultArray[0] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, false, false);
                    resultArray[1] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, false, false);
                    resultArray[2] = new QCResult(
                            QCSample.CriteriaSC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[3] = new QCResult(
                            QCSample.CriteriaSC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                }
            }
            else
            { // main only
                if (secondErrorOn)
                { // 2 error levels
                    resultArray = new QCResult[4];
                    resultArray[0] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[1] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[2] = new QCResult(
                            QCSample.CriteriaFC2, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, true);
                    resultArray[3] = new QCResult(
                            QCSample.CriteriaFC2, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, true);
                }
                else
                { // not use error 2
                    resultArray = new QCResult[2];
                    resultArray[0] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_High, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                    resultArray[1] = new QCResult(
                            QCSample.CriteriaFC1, QCSample.LowHigh_Low, (int)elemRow.MZ,
                                            cmpdName, elemRow.TuneStep,
                                            elemRow.ISTDFlag, true, false);
                }
            }
            return resultArray;
        }

        private QCResult[] SelectResultArray(short lowHigh, bool isMainCriteria, 
                                                        QCResult[] resultArray)
        {
            // Returns the entries that match the bound and the check kind, in their array order,
            // in a fixed two-slot array. An unused slot stays null.
            int index = 0;
            QCResult[] newArray = new QCResult[2];
            newArray[0] = null;
            newArray[1] = null;

            foreach (QCResult qResult in resultArray)
            {
                if (qResult.LowHigh == lowHigh &&
                            qResult.Main == isMainCriteria)
                {
                    // index counts matches in order, so the first match fills slot 0 and the
                    // second fills slot 1.
                    newArray[index] = qResult;
                    index++;
                }
            }
            return newArray;
        }

        private void GetMaxMinCalibConc(Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.TargetCompoundRow compoundRow,
                                                    ref double calMaxConc, ref double calMinConc)
        {
            // Scans the calibration rows for this element's batch, sample and compound, and widens
            // the range over enabled levels whose concentration is not BkgConc. The ref values
            // must come in as InvalidValue so that the first match seeds both. Example: enabled
            // levels 0.5, 10 and 100 give min 0.5 and max 100. With no usable level, both values
            // stay unchanged.
            Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.CalibrationRow[] calibRows =
                (Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.CalibrationRow[])
                    IcpQCErrorDetector.GetInstance().DataSet.Calibration.Select(
                        string.Format(
                            "BatchID={0} AND SampleID={1} AND CompoundID={2}",
                            compoundRow.BatchID,
                            compoundRow.SampleID,
                            compoundRow.CompoundID));

            if (calibRows.Length > 0)
            {
                foreach (Agilent.MassSpectrometry.DataAnalysis.Quantitative.QuantitationDataSet.CalibrationRow calibRow in calibRows)
                {
                    if (!calibRow.IsLevelConcentrationNull() &&
                            calibRow.LevelConcentration != BkgConc &&
                                calibRow.LevelEnable == true)
                    {
                        // The first usable level sets both ends, and each later one can only push
                        // the range outward.
                        if (calMaxConc == InvalidValue && calMinConc == InvalidValue)
                        {
                            calMaxConc = calibRow.LevelConcentration;
                            calMinConc = calibRow.LevelConcentration;
                        }
                        else
                        {
                            if (calibRow.LevelConcentration > calMaxConc)
                            {
                                calMaxConc = calibRow.LevelConcentration;
                            }

                            if (calibRow.LevelConcentration < calMinConc)
                            {
                                calMinConc = calibRow.LevelConcentration;
                            }
                        }
                    }
                }
            }
        }

        private QCConfigDataSet.ActionRow GetQCActionRow(bool IsIstd, bool IsError2, int Order)
        {
            // Maps the kind of result and Order to an action title. ISTD results use QC0 and QC2,
            // analyte second-level errors use QC5 and QC6, and other analyte errors use QC3 and
            // QC4. Any Order other than 1 or 2 leaves Title null, which string.Format writes as an
            // empty string. Returns the first matching row, or null.
            string strSql;
            string Title = null;
            QCConfigDataSet.ActionRow qcActionRow = null;

            QCConfigDataSet qcDataSet = IcpQCErrorDetector.GetInstance().BatchQCDataSet.QCDataSet;

            if (IsIstd)
            {
                if (Order == 1)
                {
                    Title = QCActionTitle.QC0.ToString();
                }
                else if (Order == 2)
                {
                    Title = QCActionTitle.QC2.ToString();
                }
            }
            else
            {
                if (IsError2)
                {
                    if (Order == 1)
                    {
                        Title = QCActionTitle.QC5.ToString();
                    }
                    else if (Order == 2)
                    {
                        Title = QCActionTitle.QC6.ToString();
                    }
                }
                else
                {
                    if (Order == 1)
                    {
                        Title = QCActionTitle.QC3.ToString();
                    }
                    else if (Order == 2)
                    {
                        Title = QCActionTitle.QC4.ToString();
                    }
                }
            }


            // The filter always uses the analyte QC type's group and QC sample IDs, even when an
            // ISTD title is chosen.
            strSql = string.Format("GroupID={0} AND QCSampleID={1} AND Title='{2}'",
                                                                     m_qcSampleRow.GroupID,
                                                                     m_qcSampleRow.QCSampleID,
                                                                     Title);
            QCConfigDataSet.ActionRow[] rows =
                    (QCConfigDataSet.ActionRow[])qcDataSet.Action.Select(strSql);

            if (rows.Length > 0)
            {
                qcActionRow = rows[0];
            }

            return qcActionRow;
        }

        private int GetAOF3()
        {
            // Same lookup pattern as GetQCActionRow, with the QCAOF3 title. Returns 1 when no row
            // exists, and otherwise the converted action code, which is 0 for an unknown action
            // string.
            string strSql;
            int actionNum = 1;

            QCConfigDataSet qcDataSet = IcpQCErrorDetector.GetInstance().BatchQCDataSet.QCDataSet;

            strSql = string.Format("GroupID={0} AND QCSampleID={1} AND Title='{2}'",
                                                                     m_qcSampleRow.GroupID,
                                                                     m_qcSampleRow.QCSampleID,
                                                                     QCActionTitle.QCAOF3.ToString());
            QCConfigDataSet.ActionRow[] rows =
                    (QCConfigDataSet.ActionRow[])qcDataSet.Action.Select(strSql);

            if (rows.Length > 0)
            {
                actionNum = ConvertActionStringToNum(rows[0].SelectedAction);
            }

            return actionNum;
        }
		

        internal int ConvertActionStringToNum(string errorActionString)
        {
            // Maps an action name to its code, 1 to 13, by comparing it with each QCAction member
            // name. At most one comparison can match because enum member names differ. A null or
            // unknown string gives 0.
            int num = 0;

            if (errorActionString == QCAction.QCOK.ToString())
                num = 1;
            if (errorActionString == QCAction.Disdont.ToString())
                num = 2;
            if (errorActionString == QCAction.DisBlk.ToString())
                num = 3;
            if (errorActionString == QCAction.DisdontRpt.ToString())
                num = 4;
            if (errorActionString == QCAction.ReAnalyze.ToString())
                num = 5;
            if (errorActionString == QCAction.ReAnalyzeRpt.ToString())
                num = 6;
            if (errorActionString == QCAction.Abort.ToString())
                num = 7;
            if (errorActionString == QCAction.SaveMsg.ToString())
                num = 8;
            if (errorActionString == QCAction.SaveMsgA.ToString())
                num = 9;
            if (errorActionString == QCAction.SaveA.ToString())
                num = 10;
            if (errorActionString == QCAction.NoSave.ToString())
                num = 11;
            if (errorActionString == QCAction.BlkReportExclude.ToString())
                num = 12;
            if (errorActionString == QCAction.OneEleFail.ToString())
                num = 13;

            return num;
        }

        internal void FillBatchQCResult(QuantitationDataSet.BatchRow sampleRow, BatchQCResult batchQCResult)
        {
            // Copies the writer's summary onto the sample row. A null failed-criteria name clears
            // the column, and the counts are copied unchanged.
            if (batchQCResult.failedCriteriaName == null)
            {
                sampleRow.SetFailedQCCriteriaNameNull();
            }
            else
            {
                sampleRow.FailedQCCriteriaName = batchQCResult.failedCriteriaName;
            }
            
            sampleRow.NumAllowedQCFailure = batchQCResult.allowedQCFailure;
            sampleRow.NumQCFailure = batchQCResult.numQCFailure;
            sampleRow.NumAllowedISTDFailure = batchQCResult.allowedISTDFailure;
            sampleRow.NumISTDFailure = batchQCResult.numISTDFailure;
            // Each fail flag becomes the Fail or Pass name of QCResultPassFail as a string.
            if (batchQCResult.qcFail)
                sampleRow.QCCheckPassFail = QCResultPassFail.Fail.ToString();
            else
                sampleRow.QCCheckPassFail = QCResultPassFail.Pass.ToString();

            if (batchQCResult.istdFail)
                sampleRow.ISTDCheckPassFail = QCResultPassFail.Fail.ToString();
            else
                sampleRow.ISTDCheckPassFail = QCResultPassFail.Pass.ToString();
        }

        internal void ClearBatchQCResult(QuantitationDataSet.BatchRow sampleRow)
        {
            // Resets the sample's batch-level QC columns: the name and the pass/fail columns
            // become null and the counts become zero.
            sampleRow.SetFailedQCCriteriaNameNull();
            sampleRow.NumAllowedQCFailure = 0;
            sampleRow.NumQCFailure = 0;
            sampleRow.NumAllowedISTDFailure = 0;
            sampleRow.NumISTDFailure = 0;
            sampleRow.SetQCCheckPassFailNull();
            sampleRow.SetISTDCheckPassFailNull();
        }

    }
}
