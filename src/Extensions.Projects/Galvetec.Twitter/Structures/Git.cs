/*
 * Reads a file's text and deserializes that JSON into a Commit.
 */
namespace Galvetec.Twitter
{
	using Galvetec.Extensions.OsEx;

	using Newtonsoft.Json;

	public class Git
	{
		#region Public Methods

		public static Commit Deserialize(string path)
		{
			return JsonConvert.DeserializeObject<Commit>(File.ReadText(path));
		}

		#endregion Public Methods
	}
}
