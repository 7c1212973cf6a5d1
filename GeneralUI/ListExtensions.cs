using System.Collections.Generic;

namespace GeneralUI
{
    public static class ListExtensions
    {
        /// <summary>
        /// Exchanges the items at the two indexes in place.
        /// </summary>
        public static void Swap<T>(this List<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
        }
    }
}
