/*
 * Turns a profile spectrum into a peak list in place. ConvertProfileSpecToPeak checks the spectrum
 * type and calls CallTOFPeakFinder with the caller's filter parameters plus the baseline and
 * locate parameters this object holds for all calls. CopyPeakArrayValues then turns each found
 * peak's center into mass through the spectrum's calibration. The spectrum gets the new x/y arrays
 * and the peak-detected storage mode.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry;

namespace Agilent.MassSpectrometry.DataAnalysis
{
	internal class PeakFinder
	{
        #region Member Variables

        //-----
        // WARNING: Must have at least one of the filter ranges set to non-'-1' 
        // when constructing the BaselineParameters and PeakLocateParameters objects.
        // If the filter range is not set, none of the peaks will be found!!!
        //-----
        private Agilent.MassSpectrometry.BaselineParamWrapper    m_BaseParams;
        /// <summary>
        /// Created once in the constructor with default values and reused for every spectrum; only
        /// the filter parameters change per call.
        /// </summary>
        private Agilent.MassSpectrometry.PeakLocateParamWrapper  m_LocateParams;

        #endregion

        #region constructor

        public PeakFinder()
        {
            // base line parameters
            m_BaseParams = new Agilent.MassSpectrometry.BaselineParamWrapper();

            // locate parameters
            m_LocateParams = new Agilent.MassSpectrometry.PeakLocateParamWrapper();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only BDASpecData instances are accepted, because the result is written back through
        /// SetData and StorageMode on that class.
        /// </summary>
        public void ConvertProfileSpecToPeak( ref IBDASpecData specData, Agilent.MassSpectrometry.PeakFilterParamWrapper filterParameters)
        {
            BDASpecData specDataBDA = specData as BDASpecData;
            if (specDataBDA == null)
            {
                throw new ArgumentNullException("specDataClass");
            }

            double samplingPeriod = specData.SamplingPeriod;
            // A sampling period of 0 is replaced with 1, so the finder always gets a nonzero time
            // step.
            if (samplingPeriod == 0) samplingPeriod = 1;

            double[] peakXArray = null;
            float[] peakYArray = null;

            // Only the mass spectrum type is handled; any other type throws NotSupportedException
            // before the spectrum is changed.
            if (SpecType.MassSpectrum == specData.SpectrumType)
            {
                CallTOFPeakFinder(specData, filterParameters, specData.AbundanceLimit, samplingPeriod, out peakXArray, out peakYArray);
            }
            else
            {
                throw new NotSupportedException("Quad peak finding");
            }

            // If the finder returned null, both arrays passed here are null.
            specDataBDA.SetData(peakXArray, peakYArray);
            specDataBDA.StorageMode = MSStorageMode.PeakDetectedSpectrum;
        }
        #endregion

        #region Private methods
        private void CallTOFPeakFinder(IBDASpecData specData, 
            Agilent.MassSpectrometry.PeakFilterParamWrapper filterParameters, 
            double abundancelimit, 
            double deltaT,
            out double[] newXArray,
            out float[] newYArray)
        {
            // initialize...
            newXArray = null;
            newYArray = null;

            BDASpecData specDataBDA = specData as BDASpecData;
            double[] xArray = specData.XArray;
            float[] yArray = specData.YArray;
            WtcCalibration calParams = specDataBDA.Calibration;

            // Calibration is needed to turn peak centers into mass, so a missing calibration
            // throws before any peak search.
            if (calParams == null)
            {
                throw new ArgumentNullException("Calibration Parameters");
            }
            // An empty spectrum gives empty arrays without running the finder, which also keeps
            // xArray[0] below in range.
            if (xArray.Length == 0)
            {
                newXArray = new double[0];
                newYArray = new float[0];
                return;
            }
            // A new finder wrapper is made for each call and set up with the shared baseline and
            // locate parameters plus this call's filter.
            Agilent.MassSpectrometry.TofPfWrap pfw = new Agilent.MassSpectrometry.TofPfWrap();
            pfw.SetParameters( m_BaseParams, m_LocateParams, filterParameters );
            Agilent.MassSpectrometry.PeakInfoWrapper[] peakInfo = null; 
            try
            {
                // find peaks, get a result
                peakInfo = pfw.FindPeaks(xArray, yArray, abundancelimit, deltaT, xArray[0],
                    xArray[xArray.Length - 1], true, true, true);

                // The search covers the spectrum from its first to its last x value; a null result
                // leaves both outputs null.
                if (peakInfo != null)
                {
                    CopyPeakArrayValues(calParams, peakInfo, out newXArray, out newYArray);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Keeps the finder's peak order. Each height becomes a float y value, and each center is
        /// converted to mass with TimeToMass for the x value.
        /// </summary>
        private void CopyPeakArrayValues(WtcCalibration calParams, Agilent.MassSpectrometry.PeakInfoWrapper[] peakArray, out double[] newXArray, out float[] newYArray)
        {
            // initialize
            newXArray = null;
            newYArray = null;

            if (peakArray != null)
            {
                int peakCount = peakArray.Length;

                newXArray = new double[peakCount];
                newYArray = new float[peakCount];

                for (int index = 0; index < peakArray.Length; index++)
                {
                    Agilent.MassSpectrometry.PeakInfoWrapper peakInfo = peakArray[index];
                    newYArray[index] = (float)peakInfo.Height;
                    newXArray[index] = calParams.TimeToMass(peakInfo.Center);
                }
            }

        }

        #endregion
    }
}
