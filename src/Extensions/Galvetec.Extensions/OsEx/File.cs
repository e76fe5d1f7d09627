/*
 * Thin wrappers that pass straight to System.IO.File: ReadText reads the whole file, and Create
 * overwrites any file already at the path.
 */
namespace Galvetec.Extensions.OsEx
{
	public static class File
	{
		#region Public Methods

		public static bool Exists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public static string ReadText(string path)
		{
			return System.IO.File.ReadAllText(path);
		}

		public static void Create(string path, string content)
		{
			System.IO.File.WriteAllText(path, content);
		}

		#endregion Public Methods
	}
}
