// Stand-in for Agilent's TOF peak finder library, written from this project's callers only.
using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry
{
    /// <summary>
    /// Baseline parameters of the peak finder
    /// </summary>
    public class BaselineParamWrapper
    {
    }

    /// <summary>
    /// Peak locate parameters of the peak finder
    /// </summary>
    public class PeakLocateParamWrapper
    {
    }

    /// <summary>
    /// Which of the peaks found are kept
    /// </summary>
    public class PeakFilterParamWrapper
    {
        private int m_maxPeakCount;
        private double m_pkHtThresholdAbs;
        private double m_pkHtThresholdPct;

        // 0: no limit
        public int MaxPeakCount
        {
            get { return m_maxPeakCount; }
            set { m_maxPeakCount = value; }
        }

        public double PkHtThresholdAbs
        {
            get { return m_pkHtThresholdAbs; }
            set { m_pkHtThresholdAbs = value; }
        }

        // percent of the tallest peak
        public double PkHtThresholdPct
        {
            get { return m_pkHtThresholdPct; }
            set { m_pkHtThresholdPct = value; }
        }
    }

    /// <summary>
    /// A peak found: its centre in flight time and its apex height
    /// </summary>
    public class PeakInfoWrapper
    {
        private double m_center;
        private double m_height;

        internal PeakInfoWrapper(double center, double height)
        {
            m_center = center;
            m_height = height;
        }

        public double Center
        {
            get { return m_center; }
        }

        public double Height
        {
            get { return m_height; }
        }
    }

    /// <summary>
    /// Finds the peaks of a TOF profile spectrum
    /// </summary>
    public class TofPfWrap
    {
        private BaselineParamWrapper m_baselineParams;
        private PeakLocateParamWrapper m_locateParams;
        private PeakFilterParamWrapper m_filterParams;

        public void SetParameters(BaselineParamWrapper baselineParams, PeakLocateParamWrapper locateParams, PeakFilterParamWrapper filterParams)
        {
            m_baselineParams = baselineParams;
            m_locateParams = locateParams;
            m_filterParams = filterParams;
        }

        /// <summary>
        /// The local maxima of y between xStart and xEnd, in flight-time order; the centre of a peak is the
        /// abundance-weighted flight time of its apex and its two neighbours. The abundance limit, the sampling
        /// period and the three options are not used by this stand-in.
        /// </summary>
        public PeakInfoWrapper[] FindPeaks(double[] xArray, float[] yArray, double abundanceLimit, double deltaT,
                                           double xStart, double xEnd, bool option1, bool option2, bool option3)
        {
            List<PeakInfoWrapper> peaks = new List<PeakInfoWrapper>();
            double tallest = 0;
            for (int index = 0; index < xArray.Length; index++)
            {
                if (xArray[index] < xStart || xArray[index] > xEnd || yArray[index] <= 0
                    || (index > 0 && yArray[index] <= yArray[index - 1])
                    || (index < xArray.Length - 1 && yArray[index] < yArray[index + 1]))
                {
                    continue;
                }
                double weightedTime = 0;
                double abundance = 0;
                for (int point = Math.Max(0, index - 1); point <= Math.Min(xArray.Length - 1, index + 1); point++)
                {
                    weightedTime += xArray[point] * yArray[point];
                    abundance += yArray[point];
                }
                peaks.Add(new PeakInfoWrapper(weightedTime / abundance, yArray[index]));
                tallest = Math.Max(tallest, yArray[index]);
            }

            List<PeakInfoWrapper> kept = new List<PeakInfoWrapper>();
            foreach (PeakInfoWrapper peak in peaks)
            {
                if (peak.Height >= m_filterParams.PkHtThresholdAbs && peak.Height >= tallest * m_filterParams.PkHtThresholdPct / 100)
                {
                    kept.Add(peak);
                }
            }
            while (m_filterParams.MaxPeakCount > 0 && kept.Count > m_filterParams.MaxPeakCount)
            {
                int lowest = 0;
                for (int index = 1; index < kept.Count; index++)
                {
                    if (kept[index].Height < kept[lowest].Height)
                    {
                        lowest = index;
                    }
                }
                kept.RemoveAt(lowest);
            }
            return kept.ToArray();
        }
    }
}
