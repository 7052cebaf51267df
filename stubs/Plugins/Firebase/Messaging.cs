// Stand-in for Firebase Cloud Messaging (Firebase.Messaging), not the real SDK: the host hands out the registration
// token and delivers the notifications it is told to push.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
	public class FirebaseNotification
	{
		public string Title;
		public string Body;
	}

	public class FirebaseMessage
	{
		public IDictionary<string, string> Data = new Dictionary<string, string>();
		public FirebaseNotification Notification;
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; }
		public TokenReceivedEventArgs(string token) { Token = token; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; }
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
	}

	public static class FirebaseMessaging
	{
		// This install's registration token.
		static readonly string token = Guid.NewGuid().ToString("N");
		static List<EventHandler<TokenReceivedEventArgs>> tokenHandlers = new List<EventHandler<TokenReceivedEventArgs>>();
		static int tokenGiven;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { tokenHandlers.Add(value); }
			remove { int i = tokenHandlers.IndexOf(value); if (i < 0) return; tokenHandlers.RemoveAt(i); if (i < tokenGiven) tokenGiven--; }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		// Host hook (each frame): the token reaches the handlers added since the last call.
		public static void DeliverToken()
		{
			while (tokenGiven < tokenHandlers.Count)
			{
				EventHandler<TokenReceivedEventArgs> handler = tokenHandlers[tokenGiven++];
				MainThreadTasks.Run(() => handler(null, new TokenReceivedEventArgs(token)));
			}
		}

		// Host hook for `push TITLE TEXT`: a notification arrives with its title and text, also in its data.
		public static void Deliver(string title, string text)
		{
			FirebaseMessage message = new FirebaseMessage { Notification = new FirebaseNotification { Title = title, Body = text } };
			message.Data["title"] = title;
			message.Data["body"] = text;
			Runtime.Print("Push received: " + title + ": " + text);
			EventHandler<MessageReceivedEventArgs> handlers = MessageReceived;
			if (handlers != null)
				MainThreadTasks.Run(() => handlers(null, new MessageReceivedEventArgs(message)));
		}
	}
}
