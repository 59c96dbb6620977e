/*
 * Records the outcome of checking one QC criteria limit for one compound. The identifying values
 * given to the constructor stay fixed for the object's life. Result, MeasuredValue, RefValue and
 * Limit start as QCSample's not-in-use code and invalid-value marker and are assigned later
 * through their setters.
 */
using System;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Result of one QC criteria (low or high limit) of one compound
    /// </summary>
    class QCResult
    {
        private string m_criteria;
        private short m_lowHigh;
        private int m_mass;
        private string m_name;
        private int m_tuneStep;
        private bool m_isIstd;
        private bool m_main;
        private bool m_isSecondError;
        private short m_result;
        private double m_measuredValue;
        private double m_refValue;
        private double m_limit;

        /// <summary>
        /// All eight arguments are stored as given with no validation, so a null criteria or name
        /// is kept as null.
        /// </summary>
        internal QCResult(string criteria, short lowHigh, int mass, string name, int tuneStep,
                                        bool isIstd, bool main, bool isSecondError)
        {
            m_criteria = criteria;
            m_lowHigh = lowHigh;
            m_mass = mass;
            m_name = name;
            m_tuneStep = tuneStep;
            m_isIstd = isIstd;
            m_main = main;
            m_isSecondError = isSecondError;
            // Starting from these markers rather than 0 stops a criteria that is never evaluated
            // from reading as a real zero measurement, reference or limit.
            m_result = QCSample.Result_NotInUse;
            m_measuredValue = QCSample.InvalidValue;
            m_refValue = QCSample.InvalidValue;
            m_limit = QCSample.InvalidValue;
        }

        internal string Criteria
        {
            get { return m_criteria; }
        }

        internal short LowHigh
        {
            get { return m_lowHigh; }
        }

        internal int Mass
        {
            get { return m_mass; }
        }

        internal string Name
        {
            get { return m_name; }
        }

        internal int TuneStep
        {
            get { return m_tuneStep; }
        }

        internal bool IsIstd
        {
            get { return m_isIstd; }
        }

        internal bool Main
        {
            get { return m_main; }
        }

        internal bool IsSecondError
        {
            get { return m_isSecondError; }
        }

        /// <summary>
        /// Holds a QCSample result code and reads as QCSample.Result_NotInUse until something
        /// assigns it.
        /// </summary>
        internal short Result
        {
            get { return m_result; }
            set { m_result = value; }
        }

        internal double MeasuredValue
        {
            get { return m_measuredValue; }
            set { m_measuredValue = value; }
        }

        internal double RefValue
        {
            get { return m_refValue; }
            set { m_refValue = value; }
        }

        internal double Limit
        {
            get { return m_limit; }
            set { m_limit = value; }
        }
    }
}
