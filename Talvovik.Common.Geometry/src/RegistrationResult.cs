/*
 * Pairs a deviation with an overlap ratio; ToString prints each to at most three decimals.
 */
namespace Talvovik.Common.Geometry
{
    public struct RegistrationResult
    {
        public double Deviation;
        public double OverlapRatio;

        public override string ToString()
        {
            return $"RegistrationResult: Deviation {Deviation:0.###}, OverlapRatio {OverlapRatio:0.###}";
        }
    }
}
