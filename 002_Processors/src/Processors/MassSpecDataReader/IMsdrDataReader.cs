using System;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to talk to mass spec data
    /// </summary>
    [Guid("DA2B5D36-F15C-4484-9496-B0415CFE0C59"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IMsdrDataReader
    {
        //Note: Following methods are core msdr methods; All else can be constructed from these
        #region Open and Close file
        /// <summary>
        /// Routine to load the D folder
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool OpenDataFile(string fileName);

        /// <summary>
        /// Close the loaded D folder
        /// </summary>
        void CloseDataFile();


        /// <summary>
        /// Check for new data added in the loaded D folder
        /// </summary>
        /// <param name="isNewDataPresent"></param>
        /// <returns></returns>
        bool RefreshDataFile(out bool isNewDataPresent);


        /// <summary>
        /// IBDAFileInformation Interface to get mass spec file information
        /// </summary>
        IBDAFileInformation FileInformation
        { get; }
        #endregion

        #region File Information

        /// <summary>
        /// IBDAMSScanFileInformation Interface to get mass spec ms scan related file information
        /// </summary>
        IBDAMSScanFileInformation MSScanFileInformation
        { get; }

        /// <summary>
        /// Passing retentiontime gets the scan information from C&amp;T for the given retention time
        /// </summary>
        /// <param name="retentionTime">Rentetion time in minutes for which ms scan log is retrived</param>
        /// <returns>IBDAMSScanFileInformation</returns>
        IBDAMSScanFileInformation GetMSScanInformation(double retentionTime);
        #endregion


        #region Get chromatogram
        
        /// <summary>
        /// GetTIC returns IBDAChromData for total ion chromatogram
        /// </summary>
        /// <returns>IBDAChromData</returns>
        IBDAChromData GetTIC();
        
        /// <summary>
        /// GetTIC generates total ion chromatogram from BDA by setting respective chromatogram filter.
        /// </summary>
        /// <param name="startTime">Retention time at which chromatogram extraction should start</param>
        /// <param name="endTime">Retention time at which chromatogram extraction should end</param>
        /// <param name="scanType">Scan type to be included in chromatogram, set value to MSScanType.All to include All the scans</param>
        /// <param name="ionPloarity">Ion polarity to be included in chromatogram, set value to IonPolarity.Mixed to include all values</param>
        /// <param name="ionMode">Ionization mode to be included in chromatogram, set value to IonizationMode.IonModeMixed to include all values</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDAChromData</returns>
        IBDAChromData GetTIC(double startTime, double endTime, MSScanType scanType,
                            IonPolarity ionPloarity, IonizationMode ionMode);
        
        /// <summary>
        /// GetBPC returns IBDAChromData for base peak chromatogram
        /// </summary>
        /// <returns>IBDAChromData</returns>
        IBDAChromData GetBPC();

        /// <summary>
        /// GetBPC generates base peak chromatogram from BDA by setting respective chromatogram filter.
        /// </summary>
        /// <param name="startTime">Retention time at which chromatogram extraction should start</param>
        /// <param name="endTime">Retention time at which chromatogram extraction should end</param>
        /// <param name="scanType">Scan type to be included in chromatogram, set value to MSScanType.All to include All the scans</param>
        /// <param name="ionPolarity">Ion polarity to be included in chromatogram, set value to IonPolarity.Mixed to include all values</param>
        /// <param name="ionMode">Ionization mode to be included in chromatogram, set value to IonizationMode.IonModeMixed to include all values</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDAChromData</returns>
        IBDAChromData GetBPC(double startTime, double endTime, MSScanType scanType,
                             IonPolarity ionPolarity, IonizationMode ionMode);

        /// <summary>
        /// GetEIC generates total extracted ion chromatogram along with ions of respective specMasses as selected in
        /// massOfInterest parameter
        /// </summary>
        /// <param name="massOfInterest">Array of ions for which chromatogram is required. Pass null to retrive total extracted ion chromatogram only.</param>
        /// <param name="scanType">Scan type to be included in chromatogram, set value to MSScanType.All to include All the scans</param>
        /// <param name="ionPolarity">Ion polarity to be included in chromatogram, set value to IonPolarity.Mixed to include all values</param>
        /// <param name="ionMode">Ionization mode to be included in chromatogram, set value to IonizationMode.IonModeMixed to include all values</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDAChromData containing total ion chromatogram</returns>
        IBDAChromData GetEIC(double[] massOfInterest, MSScanType scanType,
                             IonPolarity ionPolarity, IonizationMode ionMode);

        /// <summary>
        /// GetEICForEachMass retrieves the ion chromatogram for each ion seperately. 
        /// </summary>
        /// <param name="massOfInterest">Array of ions for which chromatogram is required. Pass null to retrive total extracted ion chromatogram only.</param>
        /// <param name="scanType">Scan type to be included in chromatograms, set value to MSScanType.All to include all scans</param>
        /// <param name="ionPolarity">Ion polarity to be included in chromatogram, set value to IonPolarity.Mixed to include all values</param>
        /// <param name="ionMode">Ionization mode to be included in chromatogram, set value to IonizationMode.IonModeMixed to include all values</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDAChromData containing total ion chromatogram</returns>
        IBDAChromData[] GetEICForEachMass(double[] massOfInterest, MSScanType scanType,
                             IonPolarity ionPolarity, IonizationMode ionMode);

        /// <summary>
        /// All the above routines for chromatogram are derived from routines below
        /// Following method helps in generating custom chromatogram extracted from BDA by setting 
        /// required properties of IBDAChromFilter object.
        /// </summary>
        /// <param name="chromFilter">chromFilter for setting type of chromatogram required.</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDAChromData as per the chromatogram requested</returns>
        IBDAChromData[] GetChromatogram(IBDAChromFilter chromFilter);
        #endregion

        #region Get Spectrum

        /// <summary>
        /// GetSpectrum for given retention time returning IBDASpecData.
        /// </summary>
        /// <param name="retentionTime">Retention time in minutes for which spectrum is extracted</param>
        /// <param name="scanType">Scan type to be included in spectrum, set value to MSScanType.All to include All the scans</param>
        /// <param name="ionPloarity">Ion polarity to be included in spectrum, set value to IonPolarity.Mixed to include all values</param>
        /// <param name="ionMode">Ionization mode to be included in spectrum, set value to IonizationMode.IonModeMixed to include all values</param>
        /// <param name="peakFilter">Peak filter to be applied for retieved spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <returns>An array of IBDASpecData for MS or MSMS, Peak or Profile as per request</returns>
        IBDASpecData GetSpectrum(double retentionTime, MSScanType scanType,
                                IonPolarity ionPloarity, IonizationMode ionMode,
                                [Optional]IMsdrPeakFilter peakFilter);

        /// <summary>
        /// GetSpectrum generates spectrum from BDA by setting respective spectrum filter.
        /// </summary>
        /// <param name="rtRange">Retention time from which the spectrum has to be added</param>
        /// <param name="peakFilter">Peak filter to be applied for retieved spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <returns>An array of IBDASpecData for MS or MSMS, Peak or Profile as per request</returns>
        IBDASpecData GetSpectrum(IRange rtRange, [Optional]IMsdrPeakFilter peakFilter);

        /// <summary>
        /// GetSpectrum generates spectrum from BDA by setting respective spectrum filter.
        /// </summary>
        /// <param name="rtRanges">Array of retention times from which the spectrum has to be added</param>
        /// <param name="peakFilter">Peak filter to be applied for retieved spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <returns>An array of IBDASpecData with addition of multiple retention times ranges</returns>
        IBDASpecData GetSpectrum(IRange[] rtRanges, [Optional]IMsdrPeakFilter peakFilter);

        /// <summary>
        /// GetSpectrum generates spectrum from BDA by setting respective spectrum filter.
        /// </summary>
        /// <param name="specFilter">spectrum filter for setting type of spectrum required.</param>
        /// <param name="peakFilter">Peak filter to be applied for retieved spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDASpecData as per the spectrum requested</returns>
        IBDASpecData[] GetSpectrum(IBDASpecFilter specFilter, [Optional]IMsdrPeakFilter peakFilter);

        /// <summary>
        /// GetSpectrum generates spectrum from BDA by setting respective spectrum filter.
        /// </summary>
        /// <param name="specFilter">spectrum filter for setting type of spectrum required.</param>
        /// <returns>An array of MassSpectrometry.DataAnalysis.IBDASpecData as per the spectrum requested</returns>
        IBDASpecData[] GetSpectrum(IBDASpecFilter specFilter);
        
        /// <summary>
        /// GetSpectrum for particular row number in D folder.
        /// </summary>
        /// <param name="rowNumber">Row number of scan for which extracted spectrum required</param>
        /// <param name="peakMSFilter">Peak filter to be applied for retieved ms spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <param name="peakMSMSFilter">Peak filter to be applied for retieved msms spectrum. The profile spectrum will
        /// be converted to peak extracted spectrum by applying mass filters</param>
        /// <returns>An array of IBDASpecData containing specified row specData</returns>
        IBDASpecData GetSpectrum(int rowNumber, [Optional]IMsdrPeakFilter peakMSFilter,
                                    [Optional]IMsdrPeakFilter peakMSMSFilter);
        #endregion

        /// <summary>
        /// This is a dual COM interface, so new members must be added after existing ones;
        /// reordering changes the dispatch layout early-bound clients were built against.
        /// MassSpecDataReader forwards this property unchanged to the base data access.
        /// </summary>
        string SchemaDefaultDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// MassSpecDataReader returns its base data access object itself, so these values follow
        /// the file the reader currently has open.
        /// </summary>
        IBDAActuals ActualsInformation
        {
            get;
        }

    }
}
