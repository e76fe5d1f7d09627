/*
 * Runs the program in process, through its entry point or its static methods, and checks the
 * tweets that the Tweetinvi stub stores as JSON. Each test points TWITTER_TIMELINE at a file in
 * its own temp folder, so each test starts with an empty timeline. Parallel runs are off because
 * the tests change process-wide state: the environment variable, the current directory and the
 * console streams.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Galvetec.Twitter.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using Newtonsoft.Json.Linq;

	using Xunit;

	public class ProgramTests : IDisposable
	{
		#region Private Fields

		/// <summary>
		/// As the first test expects, the second message line is cut to 77 characters plus "...",
		/// and the four changes give the reply's one added, two modified and one deleted.
		/// </summary>
		private const string CommitJson = """
			{ "message": "Fix the login redirect\n\nAdd tests for the session store that cover every expiry branch and the cleanup job too\n",
			  "changeset": "128", "author_name": "Ana Lima", "repository_name": "webshop", "branch": "main",
			  "changes": [ { "path": "a", "type": "Added" }, { "path": "b", "type": "Modified" }, { "path": "c", "type": "Modified" }, { "path": "d", "type": "Deleted" } ] }
			""";

		/// <summary>
		/// xUnit builds one instance per test, so each test gets a new folder, which Dispose
		/// deletes.
		/// </summary>
		private readonly string folder = Directory.CreateTempSubdirectory().FullName;

		#endregion Private Fields

		#region Public Constructors

		public ProgramTests()
		{
			Environment.SetEnvironmentVariable("TWITTER_TIMELINE", Path.Combine(folder, "timeline.json"));
		}

		#endregion Public Constructors

		#region Public Methods

		public void Dispose()
		{
			// Moves out of the folder, which some tests make the current directory, before
			// deleting it.
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void PostsEachLineOfTheCommitThenTheReply()
		{
			// Each message line becomes its own tweet, tagged .1 and .2, and +reply adds the
			// change summary as a third tweet.
			Run("", "-credentials", Write("credentials.json", CredentialsJson("ana")), "-commit", Write("commit.json", CommitJson), "+reply");

			var tweets = Timeline();
			Assert.Equal(new[]
			{
				"Fix the login redirect\n\nAna Lima on webshop/main#128.1",
				"Add tests for the session store that cover every expiry branch and the cleanu...\n\nAna Lima on webshop/main#128.2",
				"1 file added, 2 files modified and 1 file deleted"
			}, tweets.Select(x => (string)x["Text"]));
			// Timeline() keeps the order of publishing, so the reply must point at the first
			// tweet.
			Assert.Equal(tweets[0]["Id"], tweets[2]["InReplyToStatusId"]);
		}

		[Theory]
		[InlineData(new[] { "-commit", "commit.json", "-credentials" }, @"Credentials file path is not set. Use ""-credentials"" argument to fulfill.")]
		[InlineData(new[] { "-credentials", "credentials.json", "-commit", "missing.json" }, "Commit file does not exist.")]
		public void MissingFilesArePrintedAndNothingIsPosted(string[] args, string message)
		{
			Write("credentials.json", CredentialsJson("ana"));
			Write("commit.json", CommitJson);
			// The theory's relative paths resolve against this folder; the first case leaves
			// -credentials without a value.
			Environment.CurrentDirectory = folder;

			Assert.Contains(message, Run("", args));
			Assert.Empty(Timeline());
		}

		[Fact]
		public void RemovesOnlyTheAccountsTweets()
		{
			var commit = Write("commit.json", CommitJson);
			var ana = Write("ana.json", CredentialsJson("ana"));
			Run("", "-credentials", ana, "-commit", commit, "+reply");
			Run("", "-credentials", Write("bea.json", CredentialsJson("bea")), "-commit", Write("one.json", """{ "message": "Bea's tweet", "changes": [] }"""));

			// Three empty input lines, as many as the account has tweets.
			var output = Run("\n\n\n", "-credentials", ana, "+remove");

			// The removal output shows each tweet between dashed lines; carriage returns are
			// dropped so the check holds with Windows line endings.
			Assert.Contains("--------------------------\n1 file added, 2 files modified and 1 file deleted\n--------------------------", output.Replace("\r", ""));
			// The newest tweet comes first, so .2 is listed before .1.
			Assert.True(output.IndexOf("#128.2") < output.IndexOf("#128.1"));
			// Only the other account's tweet is left.
			Assert.StartsWith("Bea's tweet", (string)Assert.Single(Timeline())["Text"]);
		}

		[Fact]
		public void SavedCredentialsAreReadBack()
		{
			Environment.CurrentDirectory = folder;
			var credentials = new Credentials { consumerKey = "ck", consumerSecret = "cs", userAccessToken = "at", userAccessSecret = "as" };

			Program.SaveCredentials(credentials);

			// SaveCredentials writes credentials.json in the current directory, which is why the
			// test moves into the folder first.
			Assert.Equal(credentials, Program.ReadCredentials("credentials.json"));
		}

		[Fact]
		public void ChangesNameOnlyTheKindsPresent()
		{
			var all = new Commit { changes = new[] { Commit.Change.ChangeType.Added, Commit.Change.ChangeType.Modified, Commit.Change.ChangeType.Modified, Commit.Change.ChangeType.Deleted }.Select(x => new Commit.Change { type = x }).ToList() };
			var deleted = new Commit { changes = new List<Commit.Change> { new Commit.Change { type = Commit.Change.ChangeType.Deleted }, new Commit.Change { type = Commit.Change.ChangeType.Deleted } } };

			// Kinds with no changes are left out, and an empty list gives an empty long form.
			Assert.Equal("1 add., 2 mod., 1 del.", Program.ChangesShort(all));
			Assert.Equal("2 del.", Program.ChangesShort(deleted));
			Assert.Equal("2 files deleted", Program.ChangesLong(deleted));
			Assert.Equal("", Program.ChangesLong(new Commit { changes = new List<Commit.Change>() }));
		}

		[Fact]
		public void ASingleLineTweetKeepsItsChangesetAndIsCutAt280()
		{
			var commit = new Commit { changeset = "7", message = new string('x', 100), changes = new List<Commit.Change>() };

			// Traced from the asserts: each [message] becomes 77 x's plus "...", so "7 " with four
			// 80-character messages and three spaces makes 325 characters, which are cut to 277
			// plus "...".
			Program.PostCommits("[changeset] [message] [message] [message] [message]", "[changes_long]", true, "", commit);

			var text = (string)Assert.Single(Timeline())["Text"];
			Assert.Equal(280, text.Length);
			Assert.StartsWith("7 " + new string('x', 77) + "... ", text);
			Assert.EndsWith("...", text);
		}

		[Fact]
		public void ACommitMarkedOnAnyLineIsPostedAsOneHiddenTweet()
		{
			var commit = new Commit { changeset = "7", message = "Fix the login redirect\nKeep the token out of the logs [H]\n", changes = new List<Commit.Change>() };

			Program.PostCommits("[message] #[changeset]", "[changeset] [message]", true, "Hidden.", commit);

			// The [H] on one line hides the whole commit: the single tweet and its reply both
			// carry "Hidden." in place of the message, and both keep the changeset.
			Assert.Equal(new[] { "Hidden. #7", "7 Hidden." }, Timeline().Select(x => (string)x["Text"]));
		}

		#endregion Public Methods

		#region Private Methods

		private static string CredentialsJson(string account)
		{
			// Only the access token varies, and the stub uses it as the account name.
			return $@"{{ ""consumerKey"": ""ck"", ""consumerSecret"": ""cs"", ""userAccessToken"": ""{account}"", ""userAccessSecret"": ""as"" }}";
		}

		private static string Run(string input, params string[] args)
		{
			var output = new StringWriter();
			Console.SetOut(output);
			Console.SetIn(new StringReader(input));
			// args is wrapped so that Invoke passes it as Main's single string[] parameter rather
			// than spreading it into separate arguments.
			typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
			return output.ToString();
		}

		private string Write(string name, string content)
		{
			var path = Path.Combine(folder, name);
			File.WriteAllText(path, content);
			return path;
		}

		private JArray Timeline()
		{
			var path = Environment.GetEnvironmentVariable("TWITTER_TIMELINE");
			// A missing file means nothing was posted, so the result is an empty array.
			return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
		}

		#endregion Private Methods
	}
}
