using System;
using System.Collections.Generic;
using Caltania.Bim.Inventory;

namespace Caltania.Bim.Host.Inventory {
    /// <summary>
    /// Rounding for the numbers this product writes.
    /// </summary>
    public static class Numbers {
        /// <summary>
        /// Rounding for the numbers this product writes.
        /// </summary>
        public static double? Rounded(double? value, int decimals) {
            if (!value.HasValue) {
                return default;
            }
            double number = value.GetValueOrDefault();
            // NaN and infinities become null, so they are never written as numbers.
            if (double.IsNaN(number) || double.IsInfinity(number)) {
                return default;
            }
            // Math.Round rounds midpoints to even: Rounded(2.5, 0) gives 2 and Rounded(3.5, 0)
            // gives 4.
            return Math.Round(number, decimals);
        }
    }
}
