/*
 * Returns a copy of a string with one character replaced; for example, ReplaceAt("abc", 1, 'x')
 * gives "axc".
 */
using System;

namespace FenvaRen
{
    public static class StringExtensions
    {
        public static string ReplaceAt(string input, int index, char newChar)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            char[] chars = input.ToCharArray();
            // An index outside 0 to Length-1 throws IndexOutOfRangeException.
            chars[index] = newChar;
            return new string(chars);
        }

   }
}
