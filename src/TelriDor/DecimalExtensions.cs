namespace TelriDor
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Determines whether the specified value is null or zero.
        /// </summary>
        /// <returns><c>true</c> if the specified value is null or zero; otherwise, <c>false</c>.</returns>
        /// <param name="value">Value.</param>
        public static bool IsNullOrZero(this decimal value)
        {
            // Widens to the nullable overload, so a plain decimal is true only when it equals
            // zero.
            return IsNullOrZero((decimal?)value);
        }

        /// <summary>
        /// Determines whether the specified value is null or zero.
        /// </summary>
        /// <returns><c>true</c> if the specified value is null or zero; otherwise, <c>false</c>.</returns>
        /// <param name="value">Value.</param>
        public static bool IsNullOrZero(this decimal? value)
        {
            if (value == null) return true;
            if (value.Equals(0)) return true;
            // A numeric comparison, so 0.00m counts as zero.
            if (value == 0) return true;
            return false;
        }
    }
}
