using System;

namespace Caltania.Bim.Tep
{
    /// <summary>How far a computed value may stray from the declared one: shares of the value below
    /// (<c>minus</c>) and above (<c>plus</c>); a value is checked against the wider of the two.</summary>
    public sealed class TepTolerance
    {
        private readonly double minus;
        private readonly double plus;

        public TepTolerance(double minus, double plus)
        {
            this.minus = minus;
            this.plus = plus;
        }

        /// <summary>The deviation allowed for <paramref name="value"/>.</summary>
        public double For(double value)
        {
            return Math.Abs(value) * Math.Max(minus, plus);
        }
    }
}
