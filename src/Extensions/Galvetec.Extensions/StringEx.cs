/*
 * String helpers that shorten text and join lists with a different last separator.
 */
namespace Galvetec.Extensions
{
	public static class StringEx
	{
		#region Public Methods

		public static string Truncate(this string text, int maximumLength, string suffix)
		{
			if (text.Length <= maximumLength)
			{
				return text;
			}

			// The result is exactly maximumLength long, so "abcdefgh" with 5 and "..." gives
			// "ab..."; the suffix must be no longer than maximumLength.
			return text.Substring(0, maximumLength - suffix.Length) + suffix;
		}

		public static string ToString(this string[] items, string separator, string lastSeparator = null)
		{
			if (lastSeparator == null || items.Length < 2)
			{
				return string.Join(separator, items);
			}

			// {"a","b","c"} joined with ", " and " and " gives "a, b and c".
			return string.Join(separator, items, 0, items.Length - 1) + lastSeparator + items[items.Length - 1];
		}

		#endregion Public Methods
	}
}
