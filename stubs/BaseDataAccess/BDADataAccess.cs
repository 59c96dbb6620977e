// Stand-in for Agilent's base data access library (BDADataAccess), written from this project's callers only.
// A data folder (sample.d) holds one text file, AcqData/Scans.txt:
//   # a comment
//   CAL <a> <t0>
//   SCAN <rt in minutes> <MSScanType> <IonPolarity> <IonizationMode> <MS|MSMS> <Profile|Peak>
//   <flight time> <abundance>
// Scans are rows 0, 1, ... in file order; m/z = (a * (t - t0))^2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Reads the scans of a mass spec data folder
    /// </summary>
    public class BDADataAccess : IBDADataAccess, IBDAFileInformation
    {
        private string m_path;
        private List<Scan> m_scans;
        private WtcCalibration m_calibration;
        private string m_schemaDefaultDirectory;

        public bool OpenDataFile(string fileName)
        {
            if (!ReadScans(fileName))
            {
                return false;
            }
            m_path = fileName;
            return true;
        }

        public void CloseDataFile()
        {
            m_path = null;
            m_scans = null;
            m_calibration = null;
        }

        public bool RefreshDataFile(out bool isNewDataPresent)
        {
            isNewDataPresent = false;
            if (m_path == null)
            {
                return false;
            }
            int scanCount = m_scans.Count;
            if (!ReadScans(m_path))
            {
                return false;
            }
            isNewDataPresent = m_scans.Count > scanCount;
            return true;
        }

        public IBDAFileInformation FileInformation
        {
            get { return m_path == null ? null : this; }
        }

        public IBDAMSScanFileInformation MSScanFileInformation
        {
            get { return new BDAMSScanFileInformation(m_scans, m_calibration); }
        }

        public IBDAMSScanFileInformation GetMSScanInformation(double retentionTime)
        {
            Scan scan = Nearest(m_scans, retentionTime);
            if (scan == null)
            {
                return null;
            }
            return new BDAMSScanFileInformation(new List<Scan>(new Scan[] { scan }), m_calibration);
        }

        public IBDAChromData[] GetChromatogram(IBDAChromFilter chromFilter)
        {
            IRange rtRange = chromFilter.ScanRange;
            List<Scan> scans = new List<Scan>();
            foreach (Scan scan in Matching(chromFilter.MSScanTypeFilter, chromFilter.IonPolarityFilter, chromFilter.IonizationMode))
            {
                if (rtRange == null || (rtRange.Min == 0 && rtRange.Max == 0)
                    || (scan.RetentionTime >= rtRange.Min && scan.RetentionTime <= rtRange.Max))
                {
                    scans.Add(scan);
                }
            }

            // one chromatogram for all masses, else one per mass range
            IRange[] massRanges = chromFilter.IncludeMassRanges;
            List<IRange[]> massGroups = new List<IRange[]>();
            if (chromFilter.ChromatogramType != ChromType.XIC || massRanges == null || chromFilter.SingleChromatogramForAllMasses)
            {
                massGroups.Add(massRanges);
            }
            else
            {
                foreach (IRange massRange in massRanges)
                {
                    massGroups.Add(new IRange[] { massRange });
                }
            }

            IBDAChromData[] chromatograms = new IBDAChromData[massGroups.Count];
            for (int group = 0; group < massGroups.Count; group++)
            {
                double[] xArray = new double[scans.Count];
                float[] yArray = new float[scans.Count];
                for (int index = 0; index < scans.Count; index++)
                {
                    xArray[index] = scans[index].RetentionTime;
                    yArray[index] = ChromatogramValue(scans[index], chromFilter.ChromatogramType, massGroups[group]);
                }
                chromatograms[group] = new BDAChromData(xArray, yArray);
            }
            return chromatograms;
        }

        public IBDASpecData[] ReadSpectrum(IBDASpecFilter specFilter)
        {
            List<Scan> matching = Matching(specFilter.MSScanTypeFilter, specFilter.IonPolarityFilter, specFilter.IonizationMode);
            List<Scan> scans = new List<Scan>();
            if (specFilter.ScanRange == null)
            {
                scans.AddRange(matching);
            }
            else
            {
                foreach (IRange rtRange in specFilter.ScanRange)
                {
                    if (rtRange.Min == rtRange.Max)
                    {
                        Scan nearest = Nearest(matching, rtRange.Min);
                        if (nearest != null)
                        {
                            scans.Add(nearest);
                        }
                        continue;
                    }
                    foreach (Scan scan in matching)
                    {
                        if (scan.RetentionTime >= rtRange.Min && scan.RetentionTime <= rtRange.Max)
                        {
                            scans.Add(scan);
                        }
                    }
                }
            }
            if (scans.Count == 0)
            {
                return new IBDASpecData[0];
            }

            // sum point by point on equal flight time
            SortedDictionary<double, float> points = new SortedDictionary<double, float>();
            foreach (Scan scan in scans)
            {
                for (int index = 0; index < scan.X.Count; index++)
                {
                    float abundance;
                    points.TryGetValue(scan.X[index], out abundance);
                    points[scan.X[index]] = abundance + scan.Y[index];
                }
            }
            double[] xArray = new double[points.Count];
            float[] yArray = new float[points.Count];
            points.Keys.CopyTo(xArray, 0);
            points.Values.CopyTo(yArray, 0);

            BDASpecData spectrum = new BDASpecData(xArray, yArray, m_calibration, scans[0].Level, scans[0].StorageMode);
            if (specFilter.MassUnits)
            {
                spectrum.ConvertDataToMassUnits();
            }
            return new IBDASpecData[] { spectrum };
        }

        public IBDASpecData ReadSpectrum(int rowNumber, bool loadProfile)
        {
            Scan scan = m_scans[rowNumber];
            return new BDASpecData(scan.X.ToArray(), scan.Y.ToArray(), m_calibration, scan.Level, scan.StorageMode);
        }

        public string SchemaDefaultDirectory
        {
            get { return m_schemaDefaultDirectory; }
            set { m_schemaDefaultDirectory = value; }
        }

        #region private helper functions

        private bool ReadScans(string folder)
        {
            // The stub reads only this text file, whereas the MassHunter data access library reads
            // the acquisition's binary data files in the AcqData folder.
            string fileName = Path.Combine(folder, "AcqData", "Scans.txt");
            if (!File.Exists(fileName))
            {
                return false;
            }
            List<Scan> scans = new List<Scan>();
            WtcCalibration calibration = null;
            Scan scan = null;
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                double a, t0, x;
                float y;
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                if (words.Length == 3 && words[0] == "CAL" && ParseNumber(words[1], out a) && ParseNumber(words[2], out t0))
                {
                    calibration = new WtcCalibration(a, t0);
                }
                else if (words.Length == 7 && words[0] == "SCAN")
                {
                    scan = new Scan();
                    if (!ParseNumber(words[1], out scan.RetentionTime) || !Enum.TryParse(words[2], out scan.ScanType)
                        || !Enum.TryParse(words[3], out scan.Polarity) || !Enum.TryParse(words[4], out scan.IonMode)
                        || !Enum.TryParse(words[5], out scan.Level) || (words[6] != "Profile" && words[6] != "Peak"))
                    {
                        return false;
                    }
                    scan.StorageMode = words[6] == "Profile" ? MSStorageMode.ProfileSpectrum : MSStorageMode.PeakDetectedSpectrum;
                    scans.Add(scan);
                }
                else if (words.Length == 2 && scan != null && ParseNumber(words[0], out x)
                         && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    scan.X.Add(x);
                    scan.Y.Add(y);
                }
                else
                {
                    return false;
                }
            }
            if (calibration == null)
            {
                return false;
            }
            m_scans = scans;
            m_calibration = calibration;
            return true;
        }

        private static bool ParseNumber(string word, out double value)
        {
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        // MSScanType.All, IonPolarity.Mixed and IonizationMode.IonModeMixed match every scan
        private List<Scan> Matching(MSScanType scanType, IonPolarity ionPolarity, IonizationMode ionMode)
        {
            List<Scan> scans = new List<Scan>();
            foreach (Scan scan in m_scans)
            {
                if ((scanType == MSScanType.All || scan.ScanType == scanType)
                    && (ionPolarity == IonPolarity.Mixed || scan.Polarity == ionPolarity)
                    && (ionMode == IonizationMode.IonModeMixed || scan.IonMode == ionMode))
                {
                    scans.Add(scan);
                }
            }
            return scans;
        }

        private static Scan Nearest(List<Scan> scans, double retentionTime)
        {
            Scan nearest = null;
            foreach (Scan scan in scans)
            {
                if (nearest == null || Math.Abs(scan.RetentionTime - retentionTime) < Math.Abs(nearest.RetentionTime - retentionTime))
                {
                    nearest = scan;
                }
            }
            return nearest;
        }

        // no mass ranges take every mass
        private float ChromatogramValue(Scan scan, ChromType chromType, IRange[] massRanges)
        {
            float value = 0;
            for (int index = 0; index < scan.X.Count; index++)
            {
                if (chromType == ChromType.BasePeak)
                {
                    value = Math.Max(value, scan.Y[index]);
                }
                else if (chromType == ChromType.TotalIon || massRanges == null
                         || InMassRanges(m_calibration.TimeToMass(scan.X[index]), massRanges))
                {
                    value += scan.Y[index];
                }
            }
            return value;
        }

        // a mass range of width 0 takes m/z within 0.5 of its centre
        private static bool InMassRanges(double mz, IRange[] massRanges)
        {
            foreach (IRange massRange in massRanges)
            {
                if (massRange.Min == massRange.Max ? Math.Abs(mz - massRange.Min) <= 0.5 : mz >= massRange.Min && mz <= massRange.Max)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        private class Scan
        {
            public double RetentionTime;
            public MSScanType ScanType;
            public IonPolarity Polarity;
            public IonizationMode IonMode;
            public MSLevel Level;
            public MSStorageMode StorageMode;
            public List<double> X = new List<double>();
            public List<float> Y = new List<float>();
        }

        private class BDAMSScanFileInformation : IBDAMSScanFileInformation
        {
            private int m_scanCount;
            private MinMaxRange m_mzRange;

            internal BDAMSScanFileInformation(List<Scan> scans, WtcCalibration calibration)
            {
                m_scanCount = scans.Count;
                foreach (Scan scan in scans)
                {
                    foreach (double time in scan.X)
                    {
                        double mz = calibration.TimeToMass(time);
                        if (m_mzRange == null)
                        {
                            m_mzRange = new MinMaxRange();
                            m_mzRange.Min = mz;
                            m_mzRange.Max = mz;
                        }
                        m_mzRange.Min = Math.Min(m_mzRange.Min, mz);
                        m_mzRange.Max = Math.Max(m_mzRange.Max, mz);
                    }
                }
                if (m_mzRange == null)
                {
                    m_mzRange = new MinMaxRange();
                }
            }

            public int ScanCount
            {
                get { return m_scanCount; }
            }

            public IRange MzRange
            {
                get { return m_mzRange; }
            }
        }

        private class BDAChromData : IBDAChromData
        {
            private double[] m_xArray;
            private float[] m_yArray;

            internal BDAChromData(double[] xArray, float[] yArray)
            {
                m_xArray = xArray;
                m_yArray = yArray;
            }

            public double[] XArray
            {
                get { return m_xArray; }
            }

            public float[] YArray
            {
                get { return m_yArray; }
            }
        }
    }
}
