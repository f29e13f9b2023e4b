using System;

namespace Talvovik.Common.Geometry
{
    /// <summary>
    /// Class for represent Gaussian 
    /// </summary>
    public class Gaussian
    {
        private double m_mu;
        private double m_tetha;
        private double m_tethaSQ;
        private double m_norm;
        private double m_factor;
        static readonly double SQ_2PI;

        static Gaussian()
        {
            SQ_2PI = Math.Sqrt(2 * Math.PI);
        }
        /// <summary>
        /// Constructor for Normal distribution
        /// </summary>
        public Gaussian(double tetha, double mu)
        {
            m_tetha = tetha;
            m_mu = mu;
            m_tethaSQ = tetha * tetha;
            // The normal density's coefficient 1/(theta*sqrt(2*pi)), where theta is the standard
            // deviation.
            m_factor = 1.0 / (m_tetha * SQ_2PI);
            // The density at the mean, so the normalised result equals 1 there.
            m_norm = CalcGaussian(m_mu);
        }

        public double CalcGaussian(double x)
        {
            double val = (x - m_mu) / m_tetha;
            return m_factor * Math.Exp(-(val * val) / 2.0);
        }

        /// <summary>
        /// calcs Gaussian and normalizes result to 1. 
        /// Max result is 1.0 and for normal distribution result[mu] = 1.0
        /// </summary>
        public double CalcGaussianNormalized(double x)
        {
            return CalcGaussian(x) / m_norm;
        }
    }
}
