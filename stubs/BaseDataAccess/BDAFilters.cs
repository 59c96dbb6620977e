// Stand-in for Agilent's base data access library (filters), written from this project's callers only.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Chromatogram filter; a new one takes every scan of the whole run
    /// </summary>
    public class BDAChromFilter : IBDAChromFilter
    {
        private ChromType m_chromatogramType;
        private bool m_singleChromatogramForAllMasses;
        private IRange[] m_includeMassRanges;
        private IRange m_scanRange;
        private MSScanType m_scanType;
        private IonPolarity m_ionPolarity;
        private IonizationMode m_ionMode;

        public ChromType ChromatogramType
        {
            get { return m_chromatogramType; }
            set { m_chromatogramType = value; }
        }

        public bool SingleChromatogramForAllMasses
        {
            get { return m_singleChromatogramForAllMasses; }
            set { m_singleChromatogramForAllMasses = value; }
        }

        public IRange[] IncludeMassRanges
        {
            get { return m_includeMassRanges; }
            set { m_includeMassRanges = value; }
        }

        public IRange ScanRange
        {
            get { return m_scanRange; }
            set { m_scanRange = value; }
        }

        public MSScanType MSScanTypeFilter
        {
            get { return m_scanType; }
            set { m_scanType = value; }
        }

        public IonPolarity IonPolarityFilter
        {
            get { return m_ionPolarity; }
            set { m_ionPolarity = value; }
        }

        public IonizationMode IonizationMode
        {
            get { return m_ionMode; }
            set { m_ionMode = value; }
        }
    }

    /// <summary>
    /// Spectrum filter; a new one takes every scan of the whole run
    /// </summary>
    public class BDASpecFilter : IBDASpecFilter
    {
        private SpecType m_spectrumType;
        private DesiredMSStorageType m_storageType;
        private bool m_massUnits;
        private IRange[] m_scanRange;
        private MSScanType m_scanType;
        private IonPolarity m_ionPolarity;
        private IonizationMode m_ionMode;

        public SpecType SpectrumType
        {
            get { return m_spectrumType; }
            set { m_spectrumType = value; }
        }

        public DesiredMSStorageType DesiredMSStorageType
        {
            get { return m_storageType; }
            set { m_storageType = value; }
        }

        public bool MassUnits
        {
            get { return m_massUnits; }
            set { m_massUnits = value; }
        }

        public IRange[] ScanRange
        {
            get { return m_scanRange; }
            set { m_scanRange = value; }
        }

        public MSScanType MSScanTypeFilter
        {
            get { return m_scanType; }
            set { m_scanType = value; }
        }

        public IonPolarity IonPolarityFilter
        {
            get { return m_ionPolarity; }
            set { m_ionPolarity = value; }
        }

        public IonizationMode IonizationMode
        {
            get { return m_ionMode; }
            set { m_ionMode = value; }
        }
    }
}
