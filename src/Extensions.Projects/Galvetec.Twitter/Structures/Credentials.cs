/*
 * Holds the consumer and user access key pairs; SetTwitter passes all four to Tweetinvi's Auth,
 * which the later static Tweetinvi calls depend on.
 */
namespace Galvetec.Twitter
{
	using Tweetinvi;

	public struct Credentials
	{
		#region Public Fields

		public string consumerKey;
		public string consumerSecret;

		public string userAccessToken;
		public string userAccessSecret;

		#endregion Public Fields

		#region Public Methods

		public void SetTwitter()
		{
			Auth.SetUserCredentials(consumerKey, consumerSecret, userAccessToken, userAccessSecret);
		}

		#endregion Public Methods
	}
}
