/*
 * IsDefault tells whether a struct equals its type's default, such as 0 or false.
 */
using System;

namespace AlvaRen.Utils
{
    public static class Extensions
    {
        #region Reuired for generic types comparison

        public static bool IsDefault<T>(this T value) where T : struct
            => value.Equals(default(T));

        #endregion
    }
}
