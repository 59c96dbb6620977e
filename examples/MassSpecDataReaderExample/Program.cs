/*
 * Reads a mass spec data folder named by the first argument through an IMsdrDataReader and prints
 * its scan count and m/z range, its TIC and BPC, extracted ion chromatograms for any m/z values
 * given as further arguments, and the peaks of the spectrum at the TIC's highest point. Main opens
 * the folder first and calls CloseDataFile before each return that follows a successful open.
 * PrintChromatogram writes the points of every chromatogram. Exit code 2 means no arguments, 1 a
 * folder that would not open, and 0 success.
 */
using System;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis;

namespace MassSpecDataReaderExample
{
    /// <summary>
    /// Opens a mass spec data folder and prints its scan information, chromatograms and peaks.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments there is no folder to open, so Main returns 2 before it creates a
            // reader.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: <data folder> [m/z ...]");
                return 2;
            }
            IMsdrDataReader reader = new MassSpecDataReader();
            if (!reader.OpenDataFile(args[0]))
            {
                Console.Error.WriteLine("Cannot open the data folder " + args[0]);
                return 1;
            }

            IBDAMSScanFileInformation scanInformation = reader.MSScanFileInformation;
            Console.WriteLine("Scans: {0}, m/z {1} to {2}", scanInformation.ScanCount, scanInformation.MzRange.Min, scanInformation.MzRange.Max);
            PrintChromatogram("TIC", reader.GetTIC());
            PrintChromatogram("BPC", reader.GetBPC());

            // masses gets one entry per argument after the folder, e.g. "sample.d 100 200.5" gives
            // {100, 200.5}; with only the folder it is empty and the EIC part is skipped.
            double[] masses = new double[args.Length - 1];
            for (int index = 1; index < args.Length; index++)
            {
                // The invariant culture makes "200.5" parse the same under every locale; an
                // argument that is not a number makes double.Parse throw.
                masses[index - 1] = double.Parse(args[index], CultureInfo.InvariantCulture);
            }
            if (masses.Length > 0)
            {
                // The title repeats the mass arguments as typed, e.g. "EIC 100 + 200.5", for the
                // one chromatogram that GetEIC makes from all masses together.
                PrintChromatogram("EIC " + string.Join(" + ", args, 1, masses.Length),
                    reader.GetEIC(masses, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed));
                // The loop takes chromatograms[index] as the chromatogram of args[index + 1], so
                // the returned array is read in the order of masses.
                IBDAChromData[] chromatograms = reader.GetEICForEachMass(masses, MSScanType.All, IonPolarity.Mixed, IonizationMode.IonModeMixed);
                for (int index = 0; index < masses.Length; index++)
                {
                    PrintChromatogram("EIC " + args[index + 1], chromatograms[index]);
                }
            }

            // the peaks of the spectrum at the TIC's highest point
            IBDAChromData tic = reader.GetTIC();
            // An empty TIC has no highest point, so the folder is closed and Main ends with 0
            // without printing a spectrum.
            if (tic.XArray.Length == 0)
            {
                reader.CloseDataFile();
                return 0;
            }
            // Linear search for the largest abundance; the strict > keeps the earliest index on
            // ties, e.g. YArray {1, 5, 5} gives 1.
            int highest = 0;
            for (int index = 1; index < tic.YArray.Length; index++)
            {
                if (tic.YArray[index] > tic.YArray[highest])
                {
                    highest = index;
                }
            }
            // The retention time at the TIC's highest index picks the spectrum, with every scan
            // type, polarity and ionization mode and a peak filter left at its defaults.
            IBDASpecData spectrum = reader.GetSpectrum(tic.XArray[highest], MSScanType.All, IonPolarity.Mixed,
                                                       IonizationMode.IonModeMixed, new MsdrPeakFilter());
            Console.WriteLine("Peaks at rt {0} (m/z, height)", tic.XArray[highest]);
            for (int index = 0; index < spectrum.XArray.Length; index++)
            {
                Console.WriteLine("  {0}\t{1}", spectrum.XArray[index], spectrum.YArray[index]);
            }
            reader.CloseDataFile();
            return 0;
        }

        /// <summary>
        /// Prints the title, then one tab-separated retention time and abundance line per point,
        /// reading YArray at XArray's indices.
        /// </summary>
        private static void PrintChromatogram(string title, IBDAChromData chromatogram)
        {
            Console.WriteLine(title + " (rt, abundance)");
            for (int index = 0; index < chromatogram.XArray.Length; index++)
            {
                Console.WriteLine("  {0}\t{1}", chromatogram.XArray[index], chromatogram.YArray[index]);
            }
        }
    }
}
