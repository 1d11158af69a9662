using System;
using System.Collections.Generic;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// List related extensions.
    /// </summary>
    public static class ListExtension
    {
        /// <summary>
        /// ToRandom generate a record set with number of records in collection. but it is randomized.
        /// </summary>
        /// <typeparam name="T">Type of elements in the collection.</typeparam>
        /// <param name="collection">List of elements.</param>
        /// <param name="capacity">Max number of result items. Default <see cref="collection.Count"/> .<remarks><paramref name="capacity"/> equals or less then 0 or greater then <paramref name="collection.Count"/> is same as <paramref name="collection.Count"/></remarks></param>
        /// <returns>List of randomized elements.</returns>
        public static List<T> ToRandom<T>(this IList<T> collection, int? capacity = null)
        {
            var n = collection.Count;
            // A null, zero or negative capacity, or one at or above Count, means the whole list.
            if (capacity != null && capacity > 0 && capacity < n)
            {
                n = (int)capacity;
            }

            // The index table covers the whole list even when only n items are taken, so each pick
            // can draw from every remaining index.
            int[] indexes = new int[collection.Count];
            for (int i = 0; i < indexes.Length; ++i)
            {
                indexes[i] = i;
            }
            // The seed is the tick count cast to int, so calls within the same tick produce the
            // same order.
            var random = new Random((int)DateTime.UtcNow.Ticks);
            for (int i = 0; i < n; i++)
            {
                // Picks an index in [i, Count - 1] and swaps it into slot i.
                int pick = i + random.Next(collection.Count - i);
                int temp = indexes[i];
                indexes[i] = indexes[pick];
                indexes[pick] = temp;
            }

            // Holds exactly n items; an empty input gives an empty list.
            var result = new List<T>(n);
            for (int i = 0; i < n; i++)
            {
                T item = collection[indexes[i]];
                result.Add(item);
            }

            return result;
        }
    }
}
