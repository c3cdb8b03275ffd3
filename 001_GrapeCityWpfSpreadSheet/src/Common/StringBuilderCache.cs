using System;
using System.Text;

namespace GrapeCity.Wpf.SpreadSheet.Common
{
    /// <summary>
    /// Keeps one small string builder per thread for reuse, so text built while painting makes no
    /// garbage. Builders above MaxCapacity are not kept.
    /// </summary>
    internal static class StringBuilderCache
    {
        internal const int MaxCapacity = 360;

        [ThreadStatic]
        private static StringBuilder _cached;

        internal static StringBuilder Acquire(int capacity)
        {
            if (capacity <= MaxCapacity)
            {
                StringBuilder builder = _cached;
                if (builder != null && capacity <= builder.Capacity)
                {
                    _cached = null;
                    builder.Clear();
                    return builder;
                }
            }
            return new StringBuilder(Math.Max(0, capacity));
        }

        internal static void Release(StringBuilder builder)
        {
            if (builder.Capacity <= MaxCapacity)
            {
                _cached = builder;
            }
        }

        internal static string GetStringAndRelease(StringBuilder builder)
        {
            string text = builder.ToString();
            Release(builder);
            return text;
        }
    }
}
