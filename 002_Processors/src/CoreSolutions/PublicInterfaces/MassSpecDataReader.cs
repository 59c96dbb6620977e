/*
 * Implements the COM-visible IMsdrDataReader by forwarding file, chromatogram and spectrum
 * requests to one IBDADataAccess created in the constructor. Chromatogram methods build an
 * IBDAChromFilter for total ion, base peak or extracted ion data. GetChromatogramsFromBase then
 * checks the time window and sets the scan, polarity and ionization filters before reading.
 * Spectrum methods build or adjust an IBDASpecFilter and read through GetPeakDetectedSpectrum,
 * which forces raw units and profile-else-peak storage. When a peak filter is given,
 * FindPeaksInSpectrum runs each profile spectrum through one shared PeakFinder, choosing MS or
 * MSMS parameters by the spectrum's own MS level.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.MassSpectrometry.DataAnalysis;
using BD=Agilent.MassSpectrometry.DataAnalysis;

using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// MassSpecDataReader class to talk to MSD Data
    /// </summary>
	[Guid(ClassId), ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class MassSpecDataReader : IMsdrDataReader
	{
        /// <summary>
        /// COM class identifier, used by the Guid attribute above so the class registers under this
        /// fixed id.
        /// </summary>
        internal const string ClassId = "F579DB88-561B-4ced-A61E-10F02C5EAC2F";
		#region private variables
        // member variables that are created at the start
        IBDADataAccess m_BaseDataAccess;
		/// <summary>
		/// Shared by every peak-detecting call on this reader; it holds fixed baseline and locate
		/// settings, and the per-call thresholds are passed to it on each call.
		/// </summary>
		PeakFinder m_PeakFinder;
        #endregion

		#region constructor
        /// <summary>
        /// Constructor that creates an MassSpecDataReader instance. 
        /// </summary>
        public MassSpecDataReader()
		{
            // Both helpers are created once per reader, so every call on one instance goes through
            // the same data access object and the same peak finder.
            m_BaseDataAccess = new BDADataAccess();
			m_PeakFinder = new PeakFinder();
        }
        #endregion

        #region IMsdrDataReader Members

        bool IMsdrDataReader.OpenDataFile(string fileName)
        {
            // The result comes straight from the base data access; this class keeps no file state
            // of its own.
            return (m_BaseDataAccess.OpenDataFile(fileName));
        }

        void IMsdrDataReader.CloseDataFile()
        {
            m_BaseDataAccess.CloseDataFile();
        }

        bool IMsdrDataReader.RefreshDataFile(out bool isNewDataPresent)
        {
            // The base call fills isNewDataPresent, and its return value is passed back unchanged.
            return (m_BaseDataAccess.RefreshDataFile(out isNewDataPresent));
        }

        IBDAFileInformation IMsdrDataReader.FileInformation
        {
            get 
            {
                return (m_BaseDataAccess.FileInformation);
            }
        }
        IBDAMSScanFileInformation IMsdrDataReader.MSScanFileInformation
        {
            get
            {
                // If the base reports no file information, the property returns null instead of
                // throwing.
                IBDAFileInformation fileInformation = m_BaseDataAccess.FileInformation;
                IBDAMSScanFileInformation msInfo = null;

                if ( fileInformation != null )
                {
                    msInfo = fileInformation.MSScanFileInformation;
                }

                return (msInfo);
            }
        }

        IBDAMSScanFileInformation IMsdrDataReader.GetMSScanInformation(double retentionTime)
        {
            return (m_BaseDataAccess.GetMSScanInformation(retentionTime));
        }

        IBDAChromData IMsdrDataReader.GetTIC()
        {
            try
            {
                // This total-ion filter has no time, scan or polarity settings and goes straight
                // to the base, so the range checks in GetChromatogramsFromBase don't apply; only
                // the first chromatogram returned is used.
                IBDAChromFilter extractChrom = new BDAChromFilter();                
                extractChrom.ChromatogramType = ChromType.TotalIon;

                IBDAChromData[] readChromData = m_BaseDataAccess.GetChromatogram(extractChrom);
                return (readChromData[0]);

            }
            catch (Exception e)
            {
                // Traced with its stack only when the trace switch allows errors, then rethrown
                // unchanged so callers still see the original exception.
                MSUF.DumpTraceWithStack(e);
                throw;
            }
        }

        IBDAChromData IMsdrDataReader.GetTIC(double startTime, double endTime, MSScanType scanType,
                                             IonPolarity ionPolarity, IonizationMode ionMode)
        {
            IBDAChromFilter extractChrom = new BDAChromFilter();
            extractChrom.ChromatogramType = ChromType.TotalIon;
            // GetChromatogramsFromBase swaps reversed bounds, so GetTIC(5, 2, ...) reads the 2 to
            // 5 window; only the first chromatogram is returned.
            IBDAChromData[] Data = GetChromatogramsFromBase(extractChrom, startTime, endTime, scanType, ionPolarity, ionMode);
            return (Data[0]);
        }

        IBDAChromData IMsdrDataReader.GetBPC()
        {
            try
            {
                IBDAChromFilter extractChrom = new BDAChromFilter();
                // Same path as the parameterless GetTIC, with the base peak type instead of total
                // ion.
                extractChrom.ChromatogramType = ChromType.BasePeak;

                IBDAChromData[] readChromData = m_BaseDataAccess.GetChromatogram(extractChrom);
                return (readChromData[0]);
            }
            catch (Exception e)
            {
                MSUF.DumpTraceWithStack(e);
                throw;
            }

        }
        IBDAChromData IMsdrDataReader.GetBPC(double startTime, double endTime, MSScanType scanType,
                                                                IonPolarity ionPolarity, IonizationMode ionMode)
        {
            IBDAChromFilter extractChrom = new BDAChromFilter();
            extractChrom.ChromatogramType = ChromType.BasePeak;
            // Reversed times are swapped and negative starts rejected in GetChromatogramsFromBase;
            // only the first result is returned.
            IBDAChromData[] Data = GetChromatogramsFromBase(extractChrom, startTime, endTime, scanType, ionPolarity, ionMode);
            return (Data[0]);
        }

        IBDAChromData IMsdrDataReader.GetEIC(double[] massOfInterest, MSScanType scanType, 
                                             IonPolarity ionPolarity, IonizationMode ionMode)
        {
            IBDAChromFilter extractChrom = new BDAChromFilter();
            extractChrom.ChromatogramType = ChromType.XIC;
            // One chromatogram for all masses together is requested, which is why only Data[0] is
            // returned below.
            extractChrom.SingleChromatogramForAllMasses = true;

            // A null mass list leaves IncludeMassRanges unset on the filter.
            if (massOfInterest != null)
            {
                int massListLength = massOfInterest.Length;
                IRange[] specificMassRange = new IRange[massListLength];
                for (int index = 0; index < massListLength; index++)
                {
                    IRange massRange = new CenterWidthRange(massOfInterest[index], 0);
                    specificMassRange[index] = massRange;
                }
                extractChrom.IncludeMassRanges = specificMassRange;
            }
            // Start and end of 0 pass the checks in GetChromatogramsFromBase and are set on the
            // filter as a 0 to 0 scan range.
            IBDAChromData[] Data = GetChromatogramsFromBase(extractChrom, 0, 0, scanType, ionPolarity, ionMode);
            return (Data[0]);
        }

        IBDAChromData[] IMsdrDataReader.GetEICForEachMass(double[] massOfInterest, MSScanType scanType,
                                                          IonPolarity ionPolarity, IonizationMode ionMode)
        {
            IBDAChromFilter extractChrom = new BDAChromFilter();
            extractChrom.ChromatogramType = ChromType.XIC;
            // Requests a separate chromatogram per mass, so the whole array is returned rather
            // than its first entry.
            extractChrom.SingleChromatogramForAllMasses = false;

            if (massOfInterest != null)
            {
                int massListLength = massOfInterest.Length;
                IRange[] specificMassRange = new IRange[massListLength];
                for (int index = 0; index < massListLength; index++)
                {
                    IRange massRange = new CenterWidthRange(massOfInterest[index], 0);
                    specificMassRange[index] = massRange;
                }
                extractChrom.IncludeMassRanges = specificMassRange;
            }
            
            IBDAChromData[] Data = GetChromatogramsFromBase(extractChrom, 0,0, scanType, ionPolarity, ionMode);
            return (Data);
        }

        IBDAChromData[] IMsdrDataReader.GetChromatogram(IBDAChromFilter chromFilter)
        {
            // The caller's filter goes to the base untouched; none of the checks or defaults used
            // by the other chromatogram methods are applied.
            return (m_BaseDataAccess.GetChromatogram(chromFilter));
        }

        IBDASpecData IMsdrDataReader.GetSpectrum(double retentionTime, MSScanType scanType,
                                                 IonPolarity ionPolarity, IonizationMode ionMode,
                                                 [Optional]IMsdrPeakFilter peakFilter)
        {
            IBDASpecFilter spectrumRequest = new BDASpecFilter();
            // MassUnits and storage type set here are forced to the same values again inside
            // GetPeakDetectedSpectrum.
            spectrumRequest.SpectrumType = SpecType.Cumulative;
            spectrumRequest.DesiredMSStorageType = DesiredMSStorageType.ProfileElsePeak;
            spectrumRequest.MassUnits = false; //We want data in the same units as stored
            // Negative times throw before any read; 0 is accepted. For 1.5 the scan range becomes
            // Min 1.5, Max 1.5, a single point.
            if (retentionTime >= 0)
            {
                MinMaxRange rtRange = new MinMaxRange();
                rtRange.Min = retentionTime;
                rtRange.Max = retentionTime;
                                
                IRange[] rtRanges = new IRange[1] {rtRange};
                spectrumRequest.ScanRange = rtRanges;
            }
            else
            {
                throw new ArgumentOutOfRangeException("Rentention Time cannot be < 0");
            }
            spectrumRequest.MSScanTypeFilter = scanType;
            spectrumRequest.IonizationMode = ionMode;
            spectrumRequest.IonPolarityFilter = ionPolarity;

            // Only the first spectrum in the result is returned.
            IBDASpecData[] requestedSpecData = GetPeakDetectedSpectrum(spectrumRequest, peakFilter);
            return (requestedSpecData[0]);
        }

        IBDASpecData IMsdrDataReader.GetSpectrum(IRange rtRange, [Optional]IMsdrPeakFilter peakFilter)
        {
            // Explicit interface members can't be called on this directly, so the cast reaches the
            // array overload with a one-element array.
            return (((IMsdrDataReader)this).GetSpectrum(new IRange[1] {rtRange}, peakFilter));
        }

        IBDASpecData IMsdrDataReader.GetSpectrum(IRange[] rtRanges, [Optional]IMsdrPeakFilter peakFilter)
        {
            // Only type and ranges are set here; units and storage type are forced inside
            // GetPeakDetectedSpectrum, and the first result is returned.
            IBDASpecFilter spectrumRequest = new BDASpecFilter();
            spectrumRequest.SpectrumType = SpecType.Cumulative;
            spectrumRequest.ScanRange = rtRanges;

            IBDASpecData[] requestedSpecData = GetPeakDetectedSpectrum(spectrumRequest, peakFilter);
            return (requestedSpecData[0]);
        }

        IBDASpecData[] IMsdrDataReader.GetSpectrum(IBDASpecFilter specFilter, [Optional]IMsdrPeakFilter peakFilter)
        {
            if (specFilter == null)
            {
                throw new ArgumentNullException("Spectrum Filter can not be null");
            }
            // The caller's filter object is changed in place. GetPeakDetectedSpectrum forces these
            // same two settings whether or not a peak filter is given.
            if (peakFilter != null)
            {
                specFilter.MassUnits = false;
                specFilter.DesiredMSStorageType = DesiredMSStorageType.ProfileElsePeak;
            }
            IBDASpecData[] specDataArray = GetPeakDetectedSpectrum(specFilter, peakFilter);
            return (specDataArray);
        }

        IBDASpecData[] IMsdrDataReader.GetSpectrum(IBDASpecFilter specFilter)
        {
            if (specFilter == null)
            {
                throw new ArgumentNullException("Spectrum Filter can not be null");
            }            
            // Reads with the caller's filter exactly as given, with no forced settings and no peak
            // detection.
            IBDASpecData[] specDataArray = m_BaseDataAccess.ReadSpectrum(specFilter);            
            return (specDataArray);
        }

        IBDASpecData IMsdrDataReader.GetSpectrum(int rowNumber, [Optional]IMsdrPeakFilter peakMSFilter,
                                                 [Optional]IMsdrPeakFilter peakMSMSFilter)
        {
            bool detectPeak = false;
            bool loadProfile = true;
            // Peak detection runs when either filter is given. For a level whose filter is null,
            // FindPeaksInSpectrum sets only a peak count of 0, meaning unlimited.
            if ((peakMSFilter != null) || (peakMSMSFilter != null))
            {
                detectPeak = true;
                loadProfile = true;
            }

            IBDASpecData requestedSpecData = m_BaseDataAccess.ReadSpectrum(rowNumber, loadProfile);

            if (detectPeak)
            {
                // The single spectrum is wrapped in an array so the array-based peak finding
                // helper can be reused.
                IBDASpecData[] specDataArray = new BDASpecData[1];
                specDataArray[0] = requestedSpecData;
                specDataArray = FindPeaksInSpectrum(specDataArray, peakMSFilter, peakMSMSFilter);
                requestedSpecData = specDataArray[0];
            }

            return (requestedSpecData);
        }

        string IMsdrDataReader.SchemaDefaultDirectory
        {
            get { return (m_BaseDataAccess.SchemaDefaultDirectory); }
            set { m_BaseDataAccess.SchemaDefaultDirectory = value; }
        }

        IBDAActuals IMsdrDataReader.ActualsInformation
        {
            // The base data access object itself is returned as the actuals interface, so no
            // separate object is created.
            get { return (m_BaseDataAccess); }
        }

        #endregion

        #region private helper functions

        /// <summary>
        /// Normalizes and checks the time window, sets it and the scan, polarity and ionization
        /// filters on the given filter, then reads through the base.
        /// </summary>
        private IBDAChromData[] GetChromatogramsFromBase(IBDAChromFilter extractChrom, double startTime, double endTime, 
                                                        MSScanType scanType, IonPolarity ionPolarity, IonizationMode ionMode)
        {
            if (extractChrom == null)
            {
                throw new ArgumentNullException("Extract chromatogram filter");
            }
            try
            {
                // Reversed bounds are swapped, so (5, 2) becomes 2 to 5; after the swap only a
                // negative start can fail the check below.
                if (startTime > endTime)
                {
                    double savedStartTime = startTime;
                    startTime = endTime;
                    endTime = savedStartTime;
                }
                // A negative start such as (-1, 3) throws ArgumentOutOfRangeException; equal times
                // give a single-point range.
                if (startTime >= 0 && endTime >= startTime)
                {
                    MinMaxRange rtRanges = new MinMaxRange();
                    rtRanges.Min = startTime;
                    rtRanges.Max = endTime;
                    extractChrom.ScanRange = rtRanges;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Start time and End Time");
                }
                extractChrom.MSScanTypeFilter = scanType;
                extractChrom.IonPolarityFilter = ionPolarity;
                extractChrom.IonizationMode = ionMode;
                
                // The filter object the caller passed in is the one modified above and handed to
                // the base.
                IBDAChromData[] readChromData = m_BaseDataAccess.GetChromatogram( extractChrom );
               
                return (readChromData);
            }
            catch
            {                
                throw;
            }
        }

        private IBDASpecData[] GetPeakDetectedSpectrum(IBDASpecFilter spectrumRequest, IMsdrPeakFilter peakFilters)
        {
            // Both settings are forced on every request, overriding caller values, so the base
            // returns profile data where it exists and x values are not in mass units. With a peak
            // filter, FindPeaksInSpectrum later converts them to mass.
            if (spectrumRequest.MassUnits == true) //we want the data to come back in the time scale
            {
                spectrumRequest.MassUnits = false;
            }
            if (DesiredMSStorageType.ProfileElsePeak != spectrumRequest.DesiredMSStorageType)
            {
                spectrumRequest.DesiredMSStorageType = DesiredMSStorageType.ProfileElsePeak;
            }
            IBDASpecData[] specDataArray = m_BaseDataAccess.ReadSpectrum(spectrumRequest);
            if (peakFilters != null)
            {
                // The one filter is used for both MS and MSMS spectra.
                specDataArray = FindPeaksInSpectrum(specDataArray, peakFilters, peakFilters);
            }
            return (specDataArray);
        }

        private IBDASpecData[] FindPeaksInSpectrum(IBDASpecData[] specDataArray, IMsdrPeakFilter peakMSFilters,
                                                   IMsdrPeakFilter peakMSMSFilters)
        {
            // With neither filter there is nothing to do, and the array is returned as read, in
            // whatever units the base returned.
            if (peakMSFilters == null && peakMSMSFilters == null)
                return specDataArray;

            Agilent.MassSpectrometry.PeakFilterParamWrapper msFilterParameters = 
                            new Agilent.MassSpectrometry.PeakFilterParamWrapper();
            msFilterParameters.MaxPeakCount = 0; // 0 indicates "not limited to any specific number of peaks"
            // Thresholds copy straight across. A MaxNumPeaks of 0 or below keeps the unlimited
            // count, so -1 gives 0.
            if (peakMSFilters != null)
            {
                msFilterParameters.PkHtThresholdAbs = peakMSFilters.AbsoluteThreshold;
                msFilterParameters.PkHtThresholdPct = peakMSFilters.RelativeThreshold;
                if (peakMSFilters.MaxNumPeaks > 0)
                    msFilterParameters.MaxPeakCount = peakMSFilters.MaxNumPeaks;
            }

            // Built the same way but independently, so a null MSMS filter still yields parameters
            // with an unlimited peak count.
            Agilent.MassSpectrometry.PeakFilterParamWrapper msmsFilterParameters = 
                            new Agilent.MassSpectrometry.PeakFilterParamWrapper();
            msmsFilterParameters.MaxPeakCount = 0;
            if (peakMSMSFilters != null)
            {
                msmsFilterParameters.PkHtThresholdAbs = peakMSMSFilters.AbsoluteThreshold;
                msmsFilterParameters.PkHtThresholdPct = peakMSMSFilters.RelativeThreshold;
                if (peakMSMSFilters.MaxNumPeaks > 0)
                    msmsFilterParameters.MaxPeakCount = peakMSMSFilters.MaxNumPeaks;
            }

            int numSpectra = specDataArray.Length;
            IBDASpecData currentSpecData = null;
            Agilent.MassSpectrometry.PeakFilterParamWrapper peakParams = null;
            for (int i = 0; i < numSpectra; i++)
            {
                currentSpecData = specDataArray[i];
                // Profile spectra become peak lists using the parameter set for their level: MSMS
                // spectra use the MSMS set, any other level the MS set.
                if (currentSpecData.MSStorageMode == MSStorageMode.ProfileSpectrum)
                {
                    if (currentSpecData.MSLevelInfo == MSLevel.MSMS)
                    {
                        peakParams = msmsFilterParameters;
                    }
                    else
                    {
                        peakParams = msFilterParameters;
                    }
                    m_PeakFinder.ConvertProfileSpecToPeak(ref currentSpecData, peakParams);
                    // ConvertProfileSpecToPeak takes the spectrum by ref, so the slot is written
                    // back with whatever reference it holds afterwards.
                    specDataArray[i] = currentSpecData;
                }
                else if (false == currentSpecData.IsDataInMassUnit)
                {
                    // Spectra that are already peak data but not in mass units are converted here,
                    // so they match the mass units of the peak-detected ones.
                    currentSpecData.ConvertDataToMassUnits();
                }
            }

            return (specDataArray);
        }

        #endregion

    }
}
