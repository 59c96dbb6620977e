/*
 * Holds the three peak filter settings, all starting at 0, which FindPeaksInSpectrum copies into
 * peak finder parameters for MS or MSMS spectra.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// PeakFilter class to Set peak filter values
    /// </summary>
	[Guid(ClassId), ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class MsdrPeakFilter : IMsdrPeakFilter
	{
        /// <summary>
        /// COM class identifier, used by the Guid attribute above.
        /// </summary>
        internal const string ClassId = "F0F5C3F5-33BA-4a38-BADA-C1AD79949268";
		#region private member variables
        /// <summary>
        /// Copied into PkHtThresholdPct by the reader.
        /// </summary>
        private double m_relativeThreshold;
        /// <summary>
        /// Copied into PkHtThresholdAbs by the reader.
        /// </summary>
        private double m_absoluteThreshold;
        /// <summary>
        /// A value of 0 or below means no peak count limit in FindPeaksInSpectrum.
        /// </summary>
        private int    m_maxNumPeaks;
		#endregion

		#region constructor
        /// <summary>
        /// With all values at 0, a new filter sets no peak count limit.
        /// </summary>
        public MsdrPeakFilter()
		{
            m_relativeThreshold = 0;
            m_absoluteThreshold = 0;
            m_maxNumPeaks = 0;
        }
        #endregion

        #region IMsdrPeakFilter Members

        /// <summary>
        /// These properties are explicit interface implementations, reachable only through
        /// IMsdrPeakFilter.
        /// </summary>
        double IMsdrPeakFilter.RelativeThreshold
        {
            get
            {
                return (m_relativeThreshold);
            }
            set
            {
                m_relativeThreshold = value;
            }
        }


        double IMsdrPeakFilter.AbsoluteThreshold
        {
            get
            {
                return (m_absoluteThreshold);
            }
            set
            {
                m_absoluteThreshold = value;
            }
        }


        int IMsdrPeakFilter.MaxNumPeaks
        {
            get
            {
                return (m_maxNumPeaks);
            }
            set
            {
                m_maxNumPeaks = value;
            }
        }

        #endregion
    }
}
