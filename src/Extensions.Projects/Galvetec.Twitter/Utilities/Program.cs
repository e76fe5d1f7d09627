/*
 * A console tool that posts a commit to Twitter. Main reads the arguments and either deletes
 * recent tweets (+remove) or calls RunPostingProcess. That method checks both file paths, loads
 * the credentials and the commit, and registers the credentials with Tweetinvi before calling
 * PostCommits. PostCommits fills the tweet format's bracketed placeholders once for each message
 * line and publishes each result. It can also post one reply, built by ReplyReplacer, under the
 * first tweet.
 */
namespace Galvetec.Twitter
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Galvetec.Extensions;
	using Galvetec.Extensions.OsEx;

	using Newtonsoft.Json;

	using Tweetinvi;
	using Tweetinvi.Models;

	internal class Program
	{
		#region Private Constants

		/// <summary>
		/// Every published text, tweets and reply alike, is truncated to this length with "...".
		/// </summary>
		private const int MaximumTweetLength = 280;

		/// <summary>
		/// Applies to each [message] value, so a single long message line cannot fill the whole
		/// tweet.
		/// </summary>
		private const int MaximumCommitMessageLength = 80;

		private const string credentialsFileArg = "-credentials";
		private const string commitFileArg = "-commit";

		private const string tweetFormatArg = "+tweetFormat";
		private const string replyFormatArg = "+replyFormat";
		private const string replyArg = "+reply";
		private const string hiddenCommitPlaceholderArg = "+hiddenCommitPlaceholder";
		private const string removeArg = "+remove";

		#endregion Private Constants

		#region Private Methods

		private static void Main(string[] args)
		{
			var credentialsFile = CommandLineEx.GetArgumentResult(args, credentialsFileArg);
			var commitFile = CommandLineEx.GetArgumentResult(args, commitFileArg);

			// Remove mode uses only the credentials file; the commit file and all format arguments
			// are ignored.
			if (CommandLineEx.GetArgumentExists(args, removeArg))
			{
				RemoveAllTwitterPosts(credentialsFile);
				return;
			}

			var tweetFormat = CommandLineEx.GetArgumentResult(args, tweetFormatArg, "[message][RETURN][RETURN][author_name] on [repository_name]/[branch]#[changeset]");
			var replyFormat = CommandLineEx.GetArgumentResult(args, replyFormatArg, "[changes_long]");
			var reply = CommandLineEx.GetArgumentExists(args, replyArg);

			var hiddenCommitPlaceholder = CommandLineEx.GetArgumentResult(args, hiddenCommitPlaceholderArg, "This commit has been marked as private, so it is hidden.");

			RunPostingProcess(credentialsFile, commitFile, tweetFormat, replyFormat, reply, hiddenCommitPlaceholder);
		}

		private static void RunPostingProcess(string credentialsFile, string commitFile, string tweetFormat, string replyFormat, bool reply, string hiddenCommitPlaceholder)
		{
			// Verifies if argument values are provided.
			if (string.IsNullOrEmpty(credentialsFile))
			{
				Console.WriteLine();
				Console.WriteLine($@"  Credentials file path is not set. Use ""{credentialsFileArg}"" argument to fulfill.");
				Console.Read();
				return;
			}

			if (string.IsNullOrEmpty(commitFile))
			{
				Console.WriteLine();
				Console.WriteLine($@"  Commit file path is not set. Use ""{commitFileArg}"" argument to fulfill.");
				Console.Read();
				return;
			}

			if (!File.Exists(credentialsFile))
			{
				Console.WriteLine();
				Console.WriteLine("  Credentials file does not exist.");
				Console.Read();
				return;
			}

			if (!File.Exists(commitFile))
			{
				Console.WriteLine();
				Console.WriteLine("  Commit file does not exist.");
				Console.Read();
				return;
			}

			var credentials = ReadCredentials(credentialsFile);

			var commit = Git.Deserialize(commitFile);

			// Must run before PostCommits, because Tweet.PublishTweet uses the credentials
			// registered here.
			credentials.SetTwitter();

			PostCommits(tweetFormat, replyFormat, reply, hiddenCommitPlaceholder, commit);
		}

		private static void RunRemovingProcess(string credentialsFile)
		{
			ReadCredentials(credentialsFile).SetTwitter();

			var tweets = Timeline.GetUserTimeline(User.GetAuthenticatedUser(), 40);

			foreach (var item in tweets)
			{
				item.Destroy();
			}
		}

		#endregion Private Methods

		#region Public Methods

		public static string Message(string text, string hiddenCommitPlaceholder)
		{
			// The text is trimmed first, so surrounding whitespace neither reaches the tweet nor
			// counts toward the 80-character limit.
			text = text.Trim();

			// The check ignores case, so "[H]" anywhere in the text also swaps the whole message
			// for the placeholder.
			if (text.ToLower().Contains("[h]"))
			{
				return hiddenCommitPlaceholder;
			}

			return text.Truncate(MaximumCommitMessageLength, "...");
		}

		public static string ChangesShort(Commit commit)
		{
			// Builds only the parts whose count is above zero, in add, mod, del order. For
			// example, 2 added and 1 deleted give "2 add." and "1 del.". With no changes the list
			// is empty.
			var addCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Added);
			var modCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Modified);
			var delCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Deleted);

			var changeList = new List<string>();

			if (addCount > 0)
			{
				// "n0" formats with the current culture's group separator and no decimals.
				changeList.Add($"{addCount.ToString("n0")} add.");
			}

			if (modCount > 0)
			{
				changeList.Add($"{modCount.ToString("n0")} mod.");
			}

			if (delCount > 0)
			{
				changeList.Add($"{delCount.ToString("n0")} del.");
			}

			return changeList.ToArray().ToString(", ");
		}

		public static string ChangesLong(Commit commit)
		{
			var addCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Added);
			var modCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Modified);
			var delCount = commit.changes.Count(x => x.type == Commit.Change.ChangeType.Deleted);

			var changeList = new List<string>();

			if (addCount > 0)
			{
				// Uses "file" for a count of 1 and "files" otherwise, so 1 added and 3 modified
				// give "1 file added" and "3 files modified".
				changeList.Add($"{addCount.ToString("n0")} {(addCount == 1 ? "file" : "files")} added");
			}

			if (modCount > 0)
			{
				changeList.Add($"{modCount.ToString("n0")} {(modCount == 1 ? "file" : "files")} modified");
			}

			if (delCount > 0)
			{
				changeList.Add($"{delCount.ToString("n0")} {(delCount == 1 ? "file" : "files")} deleted");
			}

			// Unlike ChangesShort, this passes " and " as a second separator to the extension.
			return changeList.ToArray().ToString(", ", " and ");
		}

		public static void PostCommits(string tweetFormat, string replyFormat, bool reply, string hiddenCommitPlaceholder, Commit commit)
		{
			// Verifies if the format is not null or empty.
			if (string.IsNullOrEmpty(tweetFormat))
			{
				Console.WriteLine();
				Console.WriteLine($@"  The tweet format from the command line is empty or not set. Check ""{tweetFormatArg}"" argument to fulfill.");
				Console.Read();
				return;
			}

			var text = "";

			// A hidden message stays one entry, so exactly one placeholder tweet is posted.
			// Otherwise the message is split on '\n'. Trimming removes a trailing '\r', and blank
			// lines are dropped. DefaultIfEmpty keeps one empty entry, so a blank message still
			// yields one tweet.
			var messageSplitted = commit.message.ToLower().Contains("[h]") ? new[] { commit.message } : commit.message.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).DefaultIfEmpty("").ToArray();
			var currentCommitLine = 0;

			// With several lines the counter starts at 1 and suffixes the changeset. For three
			// lines on changeset "abc", the tweets show "abc.1", "abc.2" and "abc.3". A single
			// line keeps the bare "abc".
			if (messageSplitted.Length > 1)
			{
				currentCommitLine = 1;
			}

			// Built before the loop, so the reply always uses the first line's counter, 0 or 1.
			var replyText = ReplyReplacer(replyFormat, commit.repository_name, currentCommitLine, hiddenCommitPlaceholder, commit);

			ITweet tweet = null;

			foreach (var item in messageSplitted)
			{
				// Each line starts again from the raw format, so placeholders from one tweet never
				// carry into the next.
				text = tweetFormat;

				// Replace Specials characters.
				text = text.Replace("[RETURN]", "\n");
				text = text.Replace("[TAB]", "\t");

				// Replace Commit arguments.
				text = text.Replace("[shortSHA]", commit.shortSHA);
				text = text.Replace("[longSHA]", commit.longSHA);
				text = text.Replace("[changeset]", $"{commit.changeset}{(currentCommitLine > 0 ? "." + currentCommitLine.ToString("n0") : "")}");
				text = text.Replace("[author_name]", commit.author_name);
				text = text.Replace("[author_email]", commit.author_email);
				text = text.Replace("[date]", commit.date);
				text = text.Replace("[repository_name]", commit.repository_name);
				text = text.Replace("[branch]", commit.branch);
				// string.Replace with a null value deletes the placeholder, so a commit without a
				// tag simply drops "[tag]".
				text = text.Replace("[tag]", commit.tag);
				text = text.Replace("[message]", Message(item, hiddenCommitPlaceholder));

				text = text.Replace("[changes_count]", $"{commit.changes.Count.ToString("n0")} {(commit.changes.Count == 1 ? "file" : "files")}");
				text = text.Replace("[changes_short]", ChangesShort(commit));
				text = text.Replace("[changes_long]", ChangesLong(commit));

				// The counter is 0 or 1 only on the first pass, so tweet keeps the first published
				// tweet, which the reply answers.
				if (currentCommitLine <= 1)
				{
					tweet = Tweet.PublishTweet(text.Truncate(MaximumTweetLength, "..."));
				}
				else
				{
					Tweet.PublishTweet(text.Truncate(MaximumTweetLength, "..."));
				}

				currentCommitLine++;
			}

			// The reply is skipped when not requested or when the filled reply format is empty.
			if (reply && !string.IsNullOrEmpty(replyText))
			{
				Tweet.PublishTweetInReplyTo(replyText.Truncate(MaximumTweetLength, "..."), tweet);
			}
		}

		private static string ReplyReplacer(string replyFormat, string repositoryName, int currentCommitLine, string hiddenCommitPlaceholder, Commit commit)
		{
			return replyFormat
				// Replace Specials characters.
				.Replace("[RETURN]", "\n")
				.Replace("[TAB]", "\t")
				// Replace Commit arguments.
				.Replace("[shortSHA]", commit.shortSHA)
				.Replace("[longSHA]", commit.longSHA)
				.Replace("[changeset]", $"{commit.changeset}{(currentCommitLine > 0 ? "." + currentCommitLine.ToString("n0") : "")}")
				.Replace("[author_name]", commit.author_name)
				.Replace("[author_email]", commit.author_email)
				.Replace("[date]", commit.date)
				.Replace("[repository_name]", commit.repository_name)
				.Replace("[branch]", string.IsNullOrEmpty(repositoryName) ? commit.branch : $"{repositoryName}/{commit.branch}")
				.Replace("[tag]", commit.tag)
				.Replace("[message]", Message(commit.message, hiddenCommitPlaceholder))
				.Replace("[changes_count]", $"{commit.changes.Count.ToString("n0")} {(commit.changes.Count == 1 ? "file" : "files")}")
				.Replace("[changes_short]", ChangesShort(commit))
				.Replace("[changes_long]", ChangesLong(commit));
		}

		public static void SaveCredentials(Credentials credentials)
		{
			// Writes the same JSON shape that ReadCredentials reads, to "credentials.json" in the
			// working directory.
			var serialized = JsonConvert.SerializeObject(credentials, Formatting.Indented);
			File.Create("credentials.json", serialized);
		}

		public static Credentials ReadCredentials(string filePath)
		{
			return JsonConvert.DeserializeObject<Credentials>(File.ReadText(filePath));
		}

		public static void RemoveAllTwitterPosts(string credentialsFile)
		{
			ReadCredentials(credentialsFile).SetTwitter();

			// Fetches at most 40 of the authenticated user's latest tweets.
			var tweets = Timeline.GetUserTimeline(User.GetAuthenticatedUser(), 40);

			foreach (var item in tweets)
			{
				Console.WriteLine("--------------------------");
				Console.WriteLine(item.Text);
				Console.WriteLine("--------------------------");
				Console.WriteLine();
				// Waits for Enter before each deletion, but the typed line is never checked, so
				// every listed tweet is destroyed.
				Console.ReadLine();

				item.Destroy();
			}
		}

		#endregion Public Methods
	}
}
