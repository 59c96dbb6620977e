using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// Interface to filter and find peaks in chromatogram
	/// </summary>
    [Guid("03825EC8-D953-4213-AFE7-DDEB92BC86C6"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
	public interface IMsdrPeakFilter
	{
        /// <summary>
        /// Get and set relative threshold value for peaks
        /// </summary>
        double RelativeThreshold
        { get; set;}

        /// <summary>
        /// Get and set absolute threshold value for peaks
        /// </summary>
        double AbsoluteThreshold
        { get; set;}

        /// <summary>
        /// Get and set max number of peaks
        /// </summary>
        int MaxNumPeaks
        { get; set;}
   	}
}
