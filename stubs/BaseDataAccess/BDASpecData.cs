// Stand-in for Agilent's base data access library (spectrum and calibration), written from this project's callers only.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Flight time to m/z calibration: m/z = (a * (t - t0))^2
    /// </summary>
    public class WtcCalibration
    {
        private double m_a;
        private double m_t0;

        public WtcCalibration(double a, double t0)
        {
            m_a = a;
            m_t0 = t0;
        }

        public double TimeToMass(double time)
        {
            double root = m_a * (time - m_t0);
            return root * root;
        }
    }

    /// <summary>
    /// A mass spectrum, in flight time until it is converted to m/z
    /// </summary>
    public class BDASpecData : IBDASpecData
    {
        private double[] m_xArray;
        private float[] m_yArray;
        private WtcCalibration m_calibration;
        private MSLevel m_msLevel;
        private MSStorageMode m_storageMode;
        private bool m_inMassUnit;
        private double m_samplingPeriod;
        private double m_abundanceLimit;

        internal BDASpecData(double[] xArray, float[] yArray, WtcCalibration calibration, MSLevel msLevel, MSStorageMode storageMode)
        {
            m_xArray = xArray;
            m_yArray = yArray;
            m_calibration = calibration;
            m_msLevel = msLevel;
            m_storageMode = storageMode;
            if (xArray.Length > 1)
            {
                m_samplingPeriod = xArray[1] - xArray[0];
            }
            foreach (float abundance in yArray)
            {
                m_abundanceLimit = Math.Max(m_abundanceLimit, abundance);
            }
        }

        public double[] XArray
        {
            get { return m_xArray; }
        }

        public float[] YArray
        {
            get { return m_yArray; }
        }

        public SpecType SpectrumType
        {
            get { return SpecType.MassSpectrum; }
        }

        public MSLevel MSLevelInfo
        {
            get { return m_msLevel; }
        }

        public MSStorageMode MSStorageMode
        {
            get { return m_storageMode; }
        }

        public MSStorageMode StorageMode
        {
            get { return m_storageMode; }
            set { m_storageMode = value; }
        }

        public bool IsDataInMassUnit
        {
            get { return m_inMassUnit; }
        }

        public double SamplingPeriod
        {
            get { return m_samplingPeriod; }
        }

        public double AbundanceLimit
        {
            get { return m_abundanceLimit; }
        }

        public WtcCalibration Calibration
        {
            get { return m_calibration; }
        }

        public void ConvertDataToMassUnits()
        {
            if (!m_inMassUnit)
            {
                for (int index = 0; index < m_xArray.Length; index++)
                {
                    m_xArray[index] = m_calibration.TimeToMass(m_xArray[index]);
                }
                m_inMassUnit = true;
            }
        }

        // sets data that are in m/z
        public void SetData(double[] xArray, float[] yArray)
        {
            m_xArray = xArray;
            m_yArray = yArray;
            m_inMassUnit = true;
        }
    }
}
