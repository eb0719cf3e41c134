using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroTix.Utilities
{
    /// <summary>
    /// Helper methods for calculating hash codes.
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Takes a list of hash codes and aggregates them into 
        /// one hash code.
        /// </summary>
        /// <param name="hashCodes">The hash codes to combine.</param>
        /// <returns>A single hash code based on the specified hash codes.</returns>
        public static int CombineHashCodes(params int[] hashCodes)
        {
            // Codes are paired in queue order and each result is appended to the end. For example,
            // [a, b, c] becomes Combine(a, b) = x, leaving [c, x], which gives Combine(c, x).
            // Order affects the result.
            var codes = new Queue<int>(hashCodes);

            while (codes.Count > 1)
            {
                int n1 = codes.Dequeue();
                int n2 = codes.Dequeue();

                codes.Enqueue(CombineHashCodes(n1, n2));
            }

            if (codes.Count == 1)
            {
                return codes.Dequeue();
            }
            // An empty array yields 0.
            return 0;
        }

        /// <summary>
        /// Combines hash codes from objects.
        /// </summary>
        /// <param name="objects">Objects to combine hashes.</param>
        /// <returns>Returns single hash code.</returns>
        public static int CombineHashCodes(params object[] objects)
        {
            if (objects == null)
            {
                throw new ArgumentNullException("items");
            }

            var objectHashes = new List<int>(objects.Length);
            foreach (var obj in objects)
            {
                // Null objects contribute a hash of 0 instead of throwing.
                if (obj != null)
                {
                    objectHashes.Add(obj.GetHashCode());
                }
                else
                {
                    objectHashes.Add(0);
                }
            }

            return CombineHashCodes(objectHashes.ToArray());
        }

        /// <summary>
        /// Combine two hash codes.
        /// </summary>
        /// <param name="h1">First hash code.</param>
        /// <param name="h2">Second hash code.</param>
        /// <returns>Combined hash code.</returns>
        public static int CombineHashCodes(int h1, int h2)
        {
            // This equals h1 * 33 XOR h2, wrapping on overflow. For example, h1 = 1 and h2 = 2
            // gives 33 ^ 2 = 35. Swapping the arguments changes the result.
            return ((h1 << 5) + h1) ^ h2;
        }
    }
}
