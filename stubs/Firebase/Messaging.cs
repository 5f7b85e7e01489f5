// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): a generated token is handed to each TokenReceived handler as it is added; no messages arrive.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        private static readonly string token = Guid.NewGuid().ToString("N");

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add { value?.Invoke(null, new TokenReceivedEventArgs(token)); }
            remove { }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived { add { } remove { } }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
    }

    public class FirebaseMessage
    {
        public string From { get; }
    }
}
