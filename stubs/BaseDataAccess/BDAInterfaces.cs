// Stand-in for Agilent's base data access library (interfaces), written from this project's callers only.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Actuals of a data file
    /// </summary>
    public interface IBDAActuals
    {
    }

    /// <summary>
    /// Access to a mass spec data folder
    /// </summary>
    public interface IBDADataAccess : IBDAActuals
    {
        bool OpenDataFile(string fileName);

        void CloseDataFile();

        bool RefreshDataFile(out bool isNewDataPresent);

        IBDAFileInformation FileInformation
        { get; }

        IBDAMSScanFileInformation GetMSScanInformation(double retentionTime);

        IBDAChromData[] GetChromatogram(IBDAChromFilter chromFilter);

        IBDASpecData[] ReadSpectrum(IBDASpecFilter specFilter);

        IBDASpecData ReadSpectrum(int rowNumber, bool loadProfile);

        string SchemaDefaultDirectory
        { get; set; }
    }

    /// <summary>
    /// Information on an open data file
    /// </summary>
    public interface IBDAFileInformation
    {
        IBDAMSScanFileInformation MSScanFileInformation
        { get; }
    }

    /// <summary>
    /// Information on MS scans: their number and the m/z range that they cover
    /// </summary>
    public interface IBDAMSScanFileInformation
    {
        int ScanCount
        { get; }

        IRange MzRange
        { get; }
    }

    /// <summary>
    /// A chromatogram: retention times and values
    /// </summary>
    public interface IBDAChromData
    {
        double[] XArray
        { get; }

        float[] YArray
        { get; }
    }

    /// <summary>
    /// What a chromatogram is made of
    /// </summary>
    public interface IBDAChromFilter
    {
        ChromType ChromatogramType
        { get; set; }

        bool SingleChromatogramForAllMasses
        { get; set; }

        IRange[] IncludeMassRanges
        { get; set; }

        IRange ScanRange
        { get; set; }

        MSScanType MSScanTypeFilter
        { get; set; }

        IonPolarity IonPolarityFilter
        { get; set; }

        IonizationMode IonizationMode
        { get; set; }
    }

    /// <summary>
    /// A spectrum
    /// </summary>
    public interface IBDASpecData
    {
        double[] XArray
        { get; }

        float[] YArray
        { get; }

        SpecType SpectrumType
        { get; }

        MSLevel MSLevelInfo
        { get; }

        MSStorageMode MSStorageMode
        { get; }

        bool IsDataInMassUnit
        { get; }

        double SamplingPeriod
        { get; }

        double AbundanceLimit
        { get; }

        void ConvertDataToMassUnits();
    }

    /// <summary>
    /// What a spectrum is made of
    /// </summary>
    public interface IBDASpecFilter
    {
        SpecType SpectrumType
        { get; set; }

        DesiredMSStorageType DesiredMSStorageType
        { get; set; }

        bool MassUnits
        { get; set; }

        IRange[] ScanRange
        { get; set; }

        MSScanType MSScanTypeFilter
        { get; set; }

        IonPolarity IonPolarityFilter
        { get; set; }

        IonizationMode IonizationMode
        { get; set; }
    }
}
