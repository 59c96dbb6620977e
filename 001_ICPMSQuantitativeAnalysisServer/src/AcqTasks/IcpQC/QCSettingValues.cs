using System;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis.QuantUtils
{
    /// <summary>
    /// Kinds of measured value that a QC criteria checks
    /// </summary>
    public enum MeasValue
    {
        Off,
        AverageSampleConcentration,
        ConcentrationMultiplier,
        CalibrationCurveR,
        AverageTargetResponse,
        ISRecoveryPercent,
        SpikeRecovery,
        SpikeRecoveryWithMultiplier,
        ConcentrationDifferenceDividedBySpikeAmount,
        ConcentrationDifferenceWithMultiplierDividedBySpikeAmount,
        AverageOrExpectedConcentrationRatio,
        ConcentrationMultiplierRatio,
        DuplicateResultsDifferenceRate,
        RelativePercentDifference,
        DuplicateResultsDifferenceRateIncludeDilution,
        RelativePercentDifferenceIncludeDilution,
        CPSSD
    }

    /// <summary>
    /// Kinds of reference value that a measured value is compared with
    /// </summary>
    public enum RefValue
    {
        Off,
        CalibrationCurveConcentration,
        AverageConcentration,
        AverageSampleConcentration,
        Zero,
        BackgroundConcentration,
        ConcentrationAccordingCalibrationCurve,
        ConcentrationAccordingCalibrationCurveMultiplied,
        ExpectedConcentration,
        AverageTargetResponse
    }

    /// <summary>
    /// Titles of the QC action settings
    /// </summary>
    public enum QCActionTitle
    {
        QC0,
        QC2,
        QC3,
        QC4,
        QC5,
        QC6,
        QCAOF3
    }

    /// <summary>
    /// Actions on a QC failure
    /// </summary>
    public enum QCAction
    {
        QCOK,
        Disdont,
        DisBlk,
        DisdontRpt,
        ReAnalyze,
        ReAnalyzeRpt,
        Abort,
        SaveMsg,
        SaveMsgA,
        SaveA,
        NoSave,
        BlkReportExclude,
        OneEleFail
    }

    /// <summary>
    /// QC check result of a sample
    /// </summary>
    public enum QCResultPassFail
    {
        Pass,
        Fail
    }
}
