// Stand-in for Firebase.Messaging (FirebaseMessaging and its event args): there is no push service here, so nothing is ever received.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
	}

	public static class FirebaseMessaging
	{
		// Subscribing only records the handler; no token or message ever arrives.
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}
}
