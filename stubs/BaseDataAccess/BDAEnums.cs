// Stand-in for Agilent's base data access library (enums), written from this project's callers only.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Kind of chromatogram
    /// </summary>
    public enum ChromType
    {
        TotalIon,
        BasePeak,
        XIC
    }

    /// <summary>
    /// Scan type of a scan; All matches every scan
    /// </summary>
    public enum MSScanType
    {
        All,
        Scan,
        ProductIon
    }

    /// <summary>
    /// Ion polarity of a scan; Mixed matches every scan
    /// </summary>
    public enum IonPolarity
    {
        Mixed,
        Positive,
        Negative
    }

    /// <summary>
    /// Ionization mode of a scan; IonModeMixed matches every scan
    /// </summary>
    public enum IonizationMode
    {
        IonModeMixed,
        Esi
    }

    /// <summary>
    /// Kind of spectrum
    /// </summary>
    public enum SpecType
    {
        Cumulative,
        MassSpectrum
    }

    /// <summary>
    /// Storage wanted for a spectrum
    /// </summary>
    public enum DesiredMSStorageType
    {
        ProfileElsePeak
    }

    /// <summary>
    /// Storage of a spectrum
    /// </summary>
    public enum MSStorageMode
    {
        ProfileSpectrum,
        PeakDetectedSpectrum
    }

    /// <summary>
    /// MS level of a scan
    /// </summary>
    public enum MSLevel
    {
        MS,
        MSMS
    }
}
