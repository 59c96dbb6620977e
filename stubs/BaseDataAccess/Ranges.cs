// Stand-in for Agilent's base data access library (ranges), written from this project's callers only.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// A range of retention times or masses
    /// </summary>
    public interface IRange
    {
        double Min
        { get; }

        double Max
        { get; }

        IRange Clone();
    }

    /// <summary>
    /// A range given by its ends
    /// </summary>
    public class MinMaxRange : IRange
    {
        private double m_min;
        private double m_max;

        public double Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public double Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        public IRange Clone()
        {
            MinMaxRange range = new MinMaxRange();
            range.Min = m_min;
            range.Max = m_max;
            return range;
        }
    }

    /// <summary>
    /// A range given by its centre and width
    /// </summary>
    public class CenterWidthRange : IRange
    {
        private double m_center;
        private double m_width;

        public CenterWidthRange(double center, double width)
        {
            m_center = center;
            m_width = width;
        }

        public double Min
        {
            get { return m_center - m_width / 2; }
        }

        public double Max
        {
            get { return m_center + m_width / 2; }
        }

        public IRange Clone()
        {
            return new CenterWidthRange(m_center, m_width);
        }
    }
}
