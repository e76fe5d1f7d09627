// Stand-in for the Tweetinvi library, which NuGet does not serve here, and for the Twitter service, which can't be reached:
// it keeps the tweets in a local JSON file, named by the TWITTER_TIMELINE environment variable, else twitter-timeline.json.
namespace Tweetinvi.Models
{
	public interface ITweet
	{
		#region Public Properties

		string Text { get; }

		#endregion Public Properties

		#region Public Methods

		void Destroy();

		#endregion Public Methods
	}

	public class AuthenticatedUser
	{
		#region Public Properties

		public string Account { get; set; }

		#endregion Public Properties
	}
}

namespace Tweetinvi
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using Newtonsoft.Json;

	using Tweetinvi.Models;

	public static class Auth
	{
		#region Internal Fields

		internal static string Account;

		#endregion Internal Fields

		#region Public Methods

		public static void SetUserCredentials(string consumerKey, string consumerSecret, string userAccessToken, string userAccessSecret)
		{
			// Only the access token is kept, and it serves as the account name; the other three
			// arguments are ignored and nothing is checked, whereas Tweetinvi keeps all four to
			// sign its requests to Twitter.
			Account = userAccessToken;
		}

		#endregion Public Methods
	}

	public static class User
	{
		#region Public Methods

		public static AuthenticatedUser GetAuthenticatedUser()
		{
			// No request is made, unlike Tweetinvi, which fetches the user from Twitter; without
			// prior credentials the account is null.
			return new AuthenticatedUser { Account = Auth.Account };
		}

		#endregion Public Methods
	}

	public static class Timeline
	{
		#region Public Methods

		public static IEnumerable<ITweet> GetUserTimeline(AuthenticatedUser user, int maximumNumberOfTweets)
		{
			return StoredTweet.Read().Where(x => x.Account == user.Account).OrderByDescending(x => x.Id).Take(maximumNumberOfTweets).ToList();
		}

		#endregion Public Methods
	}

	public static class Tweet
	{
		#region Public Methods

		public static ITweet PublishTweet(string text)
		{
			return StoredTweet.Publish(text, null);
		}

		public static ITweet PublishTweetInReplyTo(string text, ITweet tweet)
		{
			return StoredTweet.Publish(text, ((StoredTweet)tweet).Id);
		}

		#endregion Public Methods
	}

	internal class StoredTweet : ITweet
	{
		#region Public Properties

		public long Id { get; set; }

		public string Text { get; set; }

		public long? InReplyToStatusId { get; set; }

		public string Account { get; set; }

		#endregion Public Properties

		#region Private Properties

		private static string TimelineFile => Environment.GetEnvironmentVariable("TWITTER_TIMELINE") ?? "twitter-timeline.json";

		#endregion Private Properties

		#region Public Methods

		public void Destroy()
		{
			Write(Read().Where(x => x.Id != Id).ToList());
		}

		#endregion Public Methods

		#region Internal Methods

		internal static List<StoredTweet> Read()
		{
			return File.Exists(TimelineFile) ? JsonConvert.DeserializeObject<List<StoredTweet>>(File.ReadAllText(TimelineFile)) : new List<StoredTweet>();
		}

		internal static StoredTweet Publish(string text, long? inReplyToStatusId)
		{
			var tweets = Read();

			// Ids grow with time, as the service's do, so that a removed tweet's id is never given again.
			var tweet = new StoredTweet { Id = Math.Max(DateTime.UtcNow.Ticks, tweets.Select(x => x.Id + 1).DefaultIfEmpty().Max()), Text = text, InReplyToStatusId = inReplyToStatusId, Account = Auth.Account };

			tweets.Add(tweet);
			Write(tweets);
			return tweet;
		}

		#endregion Internal Methods

		#region Private Methods

		private static void Write(List<StoredTweet> tweets)
		{
			File.WriteAllText(TimelineFile, JsonConvert.SerializeObject(tweets, Formatting.Indented));
		}

		#endregion Private Methods
	}
}
