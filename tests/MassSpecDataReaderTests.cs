/*
 * Exercises MassSpecDataReader through IMsdrDataReader against a small text run that is written
 * fresh for every test. The run has four scans whose flight times map to m/z through the
 * calibration in Scans: two positive MS profile scans, one positive MS/MS profile scan and one
 * negative MS peak scan. The constructor writes AcqData/Scans.txt under a run.d folder inside a
 * new GUID folder and opens it, so each test starts with an open reader. Dispose removes the GUID
 * folder. Expected numbers are sums, maxima or peak centres of those points, traced beside each
 * test.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MassSpecDataReader on data folders written under a temporary folder.
    /// </summary>
    public class MassSpecDataReaderTests : IDisposable
    {
        // m/z = (0.1 * t)^2: profile peaks at t 100 (m/z 100), 110 (121), 120 (144); peak data at 130 (169) and 140 (196)
        private const string Scans =
            "# test run\nCAL 0.1 0\n" +
            "SCAN 0.5 Scan Positive Esi MS Profile\n99 50\n100 200\n101 50\n119 20\n120 80\n121 20\n" +
            "SCAN 1.0 Scan Positive Esi MS Profile\n99 100\n100 400\n101 100\n119 40\n120 160\n121 40\n" +
            "SCAN 1.5 ProductIon Positive Esi MSMS Profile\n109 15\n110 60\n111 15\n" +
            "SCAN 2.0 Scan Negative Esi MS Peak\n130 300\n140 100\n";

        /// <summary>
        /// The run.d folder sits inside a GUID-named parent, so separate test instances do not
        /// share data and Dispose can delete the parent whole.
        /// </summary>
        private string m_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "run.d");
        private IMsdrDataReader m_reader = new MassSpecDataReader();

        public MassSpecDataReaderTests()
        {
            // AcqData must exist before Scans.txt is written into it, and OpenDataFile is called
            // here so every test gets a reader that already holds the four scans.
            Directory.CreateDirectory(Path.Combine(m_folder, "AcqData"));
            File.WriteAllText(Path.Combine(m_folder, "AcqData", "Scans.txt"), Scans);
            Assert.True(m_reader.OpenDataFile(m_folder));
        }

        public void Dispose()
        {
            // Deletes the GUID parent rather than run.d alone, so no empty folder is left in the
            // temp path.
            Directory.Delete(Path.GetDirectoryName(m_folder), true);
        }

        [Fact]
        public void OpenDataFileFailsOnAMissingFolderOrAFileThatDoesNotParse()
        {
            // A path with an x appended names a folder that was never created.
            Assert.False(m_reader.OpenDataFile(m_folder + "x"));
            File.AppendAllText(Path.Combine(m_folder, "AcqData", "Scans.txt"), "SCAN 3.0 Scan Sideways Esi MS Peak\n");
            // A fresh reader is used because m_reader already holds the run; the appended scan's
            // polarity word Sideways makes the file fail to parse.
            Assert.False(((IMsdrDataReader)new MassSpecDataReader()).OpenDataFile(m_folder));
        }

        [Fact]
        public void ScanInformationGivesTheScanCountAndMzRange()
        {
            IBDAMSScanFileInformation all = m_reader.MSScanFileInformation;
            IBDAMSScanFileInformation nearest = m_reader.GetMSScanInformation(1.6);

            // Over all scans, m/z runs from (0.1 × 99)^2 = 98.01 to (0.1 × 140)^2 = 196. At 1.6
            // min the nearest scan is the one at 1.5, whose points 109 to 111 give 118.81 to
            // 123.21.
            Assert.Equal(4, all.ScanCount);
            Assert.Equal(98.01, all.MzRange.Min, 9);
            Assert.Equal(196, all.MzRange.Max, 9);
            Assert.Equal(1, nearest.ScanCount);
            Assert.Equal(118.81, nearest.MzRange.Min, 9);
            Assert.Equal(123.21, nearest.MzRange.Max, 9);
        }

        [Fact]
        public void TicAndBpcSumAndMaximiseEachScan()
        {
            IBDAChromData tic = m_reader.GetTIC();

            // The TIC sums each scan: 50+200+50+20+80+20 = 420 at 0.5, twice that (840) at 1.0,
            // 15+60+15 = 90, and 300+100 = 400. The BPC takes the largest point of each scan: 200,
            // 400, 60 and 300.
            Assert.Equal(new double[] { 0.5, 1.0, 1.5, 2.0 }, tic.XArray);
            Assert.Equal(new float[] { 420, 840, 90, 400 }, tic.YArray);
            Assert.Equal(new float[] { 200, 400, 60, 300 }, m_reader.GetBPC().YArray);
        }

        [Fact]
        public void EicSumsTheMassesOrGivesOneChromatogramPerMass()
        {
            double[] masses = new double[] { 100, 144 };

            IBDAChromData summed = m_reader.GetEIC(masses, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed);
            IBDAChromData[] each = m_reader.GetEICForEachMass(masses, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed);

            // Mass 100 is the point at t 100 and mass 144 the point at t 120, so scan 0.5 gives
            // 200 + 80 = 280. The MS/MS scan (m/z near 121) and the negative scan (169, 196) hold
            // neither mass and give 0.
            Assert.Equal(new float[] { 280, 560, 0, 0 }, summed.YArray);
            Assert.Equal(2, each.Length);
            Assert.Equal(new float[] { 200, 400, 0, 0 }, each[0].YArray);
            Assert.Equal(new float[] { 80, 160, 0, 0 }, each[1].YArray);
        }

        [Fact]
        public void GetChromatogramTakesAFilterOfOnesOwn()
        {
            MinMaxRange massRange = new MinMaxRange();
            massRange.Min = 95;
            massRange.Max = 105;
            IBDAChromFilter filter = new BDAChromFilter();
            filter.ChromatogramType = ChromType.XIC;
            filter.IncludeMassRanges = new IRange[] { massRange };
            filter.MSScanTypeFilter = MSScanType.Scan;
            filter.IonPolarityFilter = IonPolarity.Positive;

            // The m/z window 95–105 holds t 99, 100 and 101 (98.01, 100, 102.01), giving 50+200+50
            // = 300 at 0.5 and 600 at 1.0. The MS/MS scan fails the Scan type and the 2.0 scan
            // fails Positive, so only two points remain.
            IBDAChromData[] chromatograms = m_reader.GetChromatogram(filter);

            Assert.Equal(new double[] { 0.5, 1.0 }, chromatograms[0].XArray);
            Assert.Equal(new float[] { 300, 600 }, chromatograms[0].YArray);
        }

        [Fact]
        public void RefreshDataFileSaysWhetherScansWereAdded()
        {
            bool isNewDataPresent;
            // Nothing has been appended yet, so the refresh succeeds but reports no new data.
            Assert.True(m_reader.RefreshDataFile(out isNewDataPresent));
            Assert.False(isNewDataPresent);

            // Appends a fifth scan, which the refresh must pick up without reopening; the TIC
            // length of 5 confirms it.
            File.AppendAllText(Path.Combine(m_folder, "AcqData", "Scans.txt"), "SCAN 2.5 Scan Positive Esi MS Peak\n130 10\n");

            Assert.True(m_reader.RefreshDataFile(out isNewDataPresent));
            Assert.True(isNewDataPresent);
            Assert.Equal(5, m_reader.GetTIC().YArray.Length);
        }

        /// <summary>
        /// Start and end of 0 take the whole run. The window 0.8 to 1.6 keeps the scans at 1.0 and
        /// 1.5 (840 and 90), and the same window given end first gives the same result. ProductIon
        /// keeps only the 1.5 scan and Negative only the 2.0 scan.
        /// </summary>
        [Theory]
        [InlineData(0, 0, MSScanType.All, IonPolarity.Mixed, new float[] { 420, 840, 90, 400 })]
        [InlineData(0.8, 1.6, MSScanType.All, IonPolarity.Mixed, new float[] { 840, 90 })]
        [InlineData(1.6, 0.8, MSScanType.All, IonPolarity.Mixed, new float[] { 840, 90 })]
        [InlineData(0, 0, MSScanType.ProductIon, IonPolarity.Mixed, new float[] { 90 })]
        [InlineData(0, 0, MSScanType.All, IonPolarity.Negative, new float[] { 400 })]
        public void ChromatogramKeepsTheScansOfTheTimeWindowScanTypeAndPolarity(double start, double end, MSScanType scanType,
                                                                               IonPolarity polarity, float[] expected)
        {
            IBDAChromData tic = m_reader.GetTIC(start, end, scanType, polarity, IonizationMode.IonModeMixed);

            Assert.Equal(expected, tic.YArray);
        }

        [Fact]
        public void NegativeStartTimeIsRejected()
        {
            // The negative value comes second here, so the lower end of the window is checked even
            // when it is passed as the end.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                m_reader.GetBPC(1.0, -0.5, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed));
        }

        [Fact]
        public void SpectrumAtARetentionTimeIsTheNearestScanAsStoredOrAsPeaks()
        {
            // At 0.9 min the nearest scan is at 1.0 (0.1 away, against 0.4 for 0.5). With no peak
            // filter, its stored profile comes back in flight time, 99 to 121. With a default
            // MsdrPeakFilter, the symmetric neighbours put its two peak centres at t 100 and t
            // 120, giving m/z 100 and 144 at apex heights 400 and 160.
            IBDASpecData stored = m_reader.GetSpectrum(0.9, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed, null);
            IBDASpecData peaks = m_reader.GetSpectrum(0.9, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed, new MsdrPeakFilter());

            Assert.Equal(new double[] { 99, 100, 101, 119, 120, 121 }, stored.XArray);
            Assert.False(stored.IsDataInMassUnit);
            Assert.Equal(new double[] { 100, 144 }, peaks.XArray);
            Assert.Equal(new float[] { 400, 160 }, peaks.YArray);
        }

        [Fact]
        public void SpectrumOfOneRangeOrSeveralRangesSumsTheirScans()
        {
            // The range 0.4 to 1.1 covers the scans at 0.5 and 1.0, whose peaks add to 200+400 =
            // 600 at m/z 100 and 80+160 = 240 at m/z 144.
            MinMaxRange firstTwo = new MinMaxRange();
            firstTwo.Min = 0.4;
            firstTwo.Max = 1.1;
            MinMaxRange msms = new MinMaxRange();
            msms.Min = 1.4;
            msms.Max = 1.6;

            IBDASpecData one = m_reader.GetSpectrum(firstTwo, new MsdrPeakFilter());
            // A CenterWidthRange of width 0 has Min = Max = 0.5 and so picks the 0.5 scan alone.
            // The 1.4–1.6 range adds the MS/MS peak at t 110, which is m/z 121 with height 60.
            IBDASpecData two = m_reader.GetSpectrum(new IRange[] { new CenterWidthRange(0.5, 0), msms }, new MsdrPeakFilter());

            Assert.Equal(new double[] { 100, 144 }, one.XArray);
            Assert.Equal(new float[] { 600, 240 }, one.YArray);
            Assert.Equal(new double[] { 100, 121, 144 }, two.XArray);
            Assert.Equal(new float[] { 200, 60, 80 }, two.YArray);
        }

        [Fact]
        public void SpectrumOfAFilterOfOnesOwnWithOrWithoutPeakFilter()
        {
            IBDASpecFilter msmsFilter = new BDASpecFilter();
            msmsFilter.MSScanTypeFilter = MSScanType.ProductIon;
            IBDASpecFilter negativeInMass = new BDASpecFilter();
            negativeInMass.IonPolarityFilter = IonPolarity.Negative;
            negativeInMass.MassUnits = true;

            // The ProductIon filter picks the 1.5 scan, whose peak at m/z 121 is reported as MSMS.
            // The Negative filter with MassUnits picks the 2.0 peak scan and returns its stored
            // points converted to m/z 169 and 196, with their heights unchanged.
            IBDASpecData[] peaks = m_reader.GetSpectrum(msmsFilter, new MsdrPeakFilter());
            IBDASpecData[] stored = m_reader.GetSpectrum(negativeInMass);

            Assert.Equal(new double[] { 121 }, peaks[0].XArray);
            Assert.Equal(MSLevel.MSMS, peaks[0].MSLevelInfo);
            Assert.Equal(new double[] { 169, 196 }, stored[0].XArray);
            Assert.Equal(new float[] { 300, 100 }, stored[0].YArray);
        }

        /// <summary>
        /// Row 0 is the scan at 0.5, with peaks of height 200 at m/z 100 and 80 at m/z 144. An
        /// absolute threshold of 80 keeps both and 81 drops the smaller. The relative threshold is
        /// a percent of the tallest peak, so 40 gives 80 and keeps both while 41 gives 82.
        /// MaxNumPeaks 1 keeps only the tallest.
        /// </summary>
        [Theory]
        [InlineData(80, 0, 0, new double[] { 100, 144 })]
        [InlineData(81, 0, 0, new double[] { 100 })]
        [InlineData(0, 40, 0, new double[] { 100, 144 })]
        [InlineData(0, 41, 0, new double[] { 100 })]
        [InlineData(0, 0, 1, new double[] { 100 })]
        public void PeakFilterDropsPeaksBelowTheAbsoluteOrRelativeThresholdAndBeyondTheMaximumCount(double absolute, double relative,
                                                                                              int maxNumPeaks, double[] masses)
        {
            IMsdrPeakFilter peakFilter = new MsdrPeakFilter();
            peakFilter.AbsoluteThreshold = absolute;
            peakFilter.RelativeThreshold = relative;
            peakFilter.MaxNumPeaks = maxNumPeaks;

            Assert.Equal(masses, m_reader.GetSpectrum(0, peakFilter, null).XArray);
        }

        [Theory]
        [InlineData(0, new double[0])]
        [InlineData(2, new double[] { 121 })]
        public void RowSpectrumOfAnMSMSScanUsesTheMSMSPeakFilter(int rowNumber, double[] masses)
        {
            // A threshold of 1000 removes every peak of the MS scan at row 0, giving an empty
            // array. Row 2 is the MS/MS scan, so the second, default filter applies and its peak
            // at m/z 121 survives.
            IMsdrPeakFilter msFilter = new MsdrPeakFilter();
            msFilter.AbsoluteThreshold = 1000;

            Assert.Equal(masses, m_reader.GetSpectrum(rowNumber, msFilter, new MsdrPeakFilter()).XArray);
        }

        [Fact]
        public void ProfileScanWithNoPointsGivesNoPeaks()
        {
            // The appended profile scan has a header and no points. A new reader opens the file
            // with it as row 4, and peak finding on it yields an empty array rather than failing.
            File.AppendAllText(Path.Combine(m_folder, "AcqData", "Scans.txt"), "SCAN 3.0 Scan Positive Esi MS Profile\n");
            IMsdrDataReader reader = new MassSpecDataReader();
            Assert.True(reader.OpenDataFile(m_folder));

            Assert.Empty(reader.GetSpectrum(4, new MsdrPeakFilter(), null).XArray);
        }

        [Fact]
        public void PeakStoredSpectrumComesBackInMassUnits()
        {
            IMsdrPeakFilter msFilter = new MsdrPeakFilter();
            msFilter.AbsoluteThreshold = 1000;

            // Row 3 is the scan stored as peaks. Although a threshold of 1000 would drop both
            // points, they come back unfiltered, already in mass units (169 and 196), with heights
            // 300 and 100.
            IBDASpecData spectrum = m_reader.GetSpectrum(3, msFilter, null);

            Assert.True(spectrum.IsDataInMassUnit);
            Assert.Equal(new double[] { 169, 196 }, spectrum.XArray);
            Assert.Equal(new float[] { 300, 100 }, spectrum.YArray);
        }

        [Fact]
        public void NegativeRetentionTimeAndNullSpectrumFilterThrow()
        {
            // A negative retention time throws ArgumentOutOfRangeException; the cast on the null
            // picks the IBDASpecFilter overload of GetSpectrum, which throws
            // ArgumentNullException.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                m_reader.GetSpectrum(-0.1, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed, null));
            Assert.Throws<ArgumentNullException>(() => m_reader.GetSpectrum((IBDASpecFilter)null));
        }

        [Fact]
        public void MessagesAreFormattedAndRangesCloned()
        {
            MinMaxRange range = new MinMaxRange();
            range.Min = 1;
            range.Max = 2;

            // The clone is a distinct object with the same ends, and a null array clones to null.
            // FormatMessageString fills {0} and {1} from its arguments but returns a template with
            // an unfillable placeholder such as {x} unchanged. ThrowUserMessageError raises
            // MSDAApplicationException with the template formatted with 3 and run.d.
            IRange[] clone = MSUF.RangeArrayClone(new IRange[] { range });
            MSDAApplicationException exception = Assert.Throws<MSDAApplicationException>(() =>
                MSUF.ThrowUserMessageError(UserMessageType.Error, "Scan {0} of {1} is missing", 3, "run.d"));

            Assert.NotSame(range, clone[0]);
            Assert.Equal(2, clone[0].Max);
            Assert.Null(MSUF.RangeArrayClone(null));
            Assert.Equal("Peak 2 of 5", MSUF.FormatMessageString("Peak {0} of {1}", 2, 5));
            Assert.Equal("Peak {x}", MSUF.FormatMessageString("Peak {x}", 2));
            Assert.Equal("Scan 3 of run.d is missing", exception.Message);
        }
    }
}
