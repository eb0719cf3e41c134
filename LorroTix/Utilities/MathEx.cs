using System;

namespace LorroTix.Utilities
{
    /// <summary>
    /// Static class with utilities valid for Doubles, Integers and Unsigned Integers.
    /// </summary>
    public static class MathEx
    {
        /// <summary>
        /// Returns a factorial for given natural number.
        /// </summary>
        /// <param name="num">Number for which to return factorial.</param>
        /// <returns>Factorial for <paramref name="num"/></returns>
        public static ulong Factorial(int num)
        {
            if (num < 0)
            {
                throw new ArgumentOutOfRangeException("num", "Value cannot be negative.");
            }
            if (num == 0)
            {
                return 1;
            }
            ulong val = 1;
            uint  n   = (uint)num;
            // Factorial(5) multiplies 2*3*4*5 = 120. A num of 0 or 1 skips the loop and returns 1.
            // Above 20 the product no longer fits a ulong and OverflowException is thrown.
            for (ulong i = 2; i <= n; i++)
            {
                val = checked(val * i); // calculate factorial
            }
            return val;
        }

        /// <summary>
        /// Returns binomial coefficient for n and k.
        /// </summary>
        /// <param name="n">Value of n.</param>
        /// <param name="k">Value of k</param>
        /// <returns>Binomial coefficient for <paramref name="n"/> and <paramref name="k"/></returns>
        public static ulong BinomialCoefficient(int n, int k)
        {
            if (n < 0 || k < 0)
            {
                throw new ArgumentOutOfRangeException((n < 0) ? "n" : "k", "Value cannot be negative.");
            }
            // Returning 0 for k > n avoids calling Factorial with a negative n - k.
            if (n < k)
            {
                return 0; // for n < k the coefficient is 0
            }
            if (n == k || k == 0)
            {
                return 1; // according to definition
            }
            // For example, n = 5 and k = 2 gives 4 / 1 = 4, then 4 * 5 / 2 = 10. Each step is the
            // coefficient for n - k + i and i, so the division is exact and no factorial of n is
            // needed.
            ulong coefficient = 1;
            for (int i = 1; i <= k; i++)
            {
                coefficient = checked(coefficient * (ulong)(n - k + i)) / (ulong)i;
            }
            return coefficient;
        }
    }
}
