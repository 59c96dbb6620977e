/*
 * Command-line entry point. It loads the batch XML (second argument) and the QC configuration XML
 * (third), marks the batch active and runs the QC error detector on the batch folder (first). It
 * then overwrites the batch XML and prints a tab-separated summary for each sample that received a
 * QC pass/fail value. Exit code 2 means too few arguments, 1 means any exception and 0 means
 * success.
 */
using System;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.Icpms.DataAnalysis.Analysis;

namespace Agilent.MassSpectrometry.Icpms.DataAnalysis
{
    /// <summary>
    /// Runs the QC check of a batch: loads the batch and the QC configuration, evaluates every QC sample,
    /// writes the QC failure files into the samples' data folders and saves the batch.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: <batch folder> <batch .xml> <QC config .xml> [average]");
                return 2;
            }
            try
            {
                QuantitationDataSet dataSet = new QuantitationDataSet();
                dataSet.ReadXml(args[1]);
                QCConfigDataSet qcDataSet = new QCConfigDataSet();
                qcDataSet.ReadXml(args[2]);

                // BatchID comes from the first Batch row, so an empty Batch table throws and the
                // program exits with 1. Average mode needs a fourth argument equal to "average",
                // compared case-sensitively.
                BatchAnalysisContext.SetActiveBatch(((QuantitationDataSet.BatchRow)dataSet.Batch.Rows[0]).BatchID, args.Length > 3 && args[3] == "average");
                IcpQCErrorDetector.CreateErrorDetector(dataSet, new QCDataSetWrapper(qcDataSet), args[0]).UpdateAll();
                // The batch file is rewritten before the summary is printed, so an exception while
                // printing still returns 1 with the file already saved.
                dataSet.WriteXml(args[1]);

                foreach (QuantitationDataSet.BatchRow row in dataSet.Batch.Rows)
                {
                    if (!row.IsQCCheckPassFailNull())
                    {
                        Console.WriteLine("{0}\t{1}\t{2}\t{3}/{4}\t{5}/{6}", row.DataFileName, row.QCCheckPassFail,
                            row["FailedQCCriteriaName"], row.NumQCFailure, row.NumAllowedQCFailure,
                            row.NumISTDFailure, row.NumAllowedISTDFailure);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
