/*
 * Looks up a flag in the argument array, reporting either its presence or the token that follows
 * it.
 */
namespace Galvetec.Extensions
{
	using System;

	public static class CommandLineEx
	{
		#region Public Methods

		public static string GetArgumentResult(string[] args, string argument, string defaultValue = null)
		{
			var index = Array.IndexOf(args, argument);

			// A flag that comes last, or is followed by an empty token, gives the default.
			if (index < 0 || index + 1 >= args.Length || string.IsNullOrEmpty(args[index + 1]))
			{
				return defaultValue;
			}

			return args[index + 1];
		}

		public static bool GetArgumentExists(string[] args, string argument)
		{
			return Array.IndexOf(args, argument) >= 0;
		}

		#endregion Public Methods
	}
}
