/*
 * Holds one commit as Git.Deserialize reads it from JSON: its identifiers, author, branch and tag,
 * message, and the changed paths, each marked added, modified or deleted.
 */
namespace Galvetec.Twitter
{
	using System.Collections.Generic;

	public struct Commit
	{
		#region Public Fields

		public string shortSHA;

		public string longSHA;

		public string changeset;

		public string author_name;

		public string author_email;

		public string date;

		public string branch;

		public string tag;

		public string[] tags;

		public string message;

		public string repository_name;

		/// <summary>
		/// Must not be null when posting, because every change counter in Program calls Count on
		/// it.
		/// </summary>
		public List<Change> changes;

		#endregion Public Fields

		#region Public Structs

		public struct Change
		{
			#region Public Fields

			public string path;

			public ChangeType type;

			#endregion Public Fields

			#region Public Enums

			public enum ChangeType
			{
				Added,
				Modified,
				Deleted
			}

			#endregion Public Enums
		}

		#endregion Public Structs
	}
}
