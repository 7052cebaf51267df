// Stand-in for Firebase Invites (Firebase.Invites), not the real SDK: sending prints the invitation and answers its id;
// the host opens deep links, and a link that came from a sent invitation carries that invitation's id.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Invites
{
	public class Invite
	{
		public string TitleText;
		public string MessageText;
		public string CallToActionText;
		public Uri DeepLinkUrl;
	}

	public class SendInviteResult
	{
		public IEnumerable<string> InvitationIds;
	}

	public class InviteReceivedEventArgs : EventArgs
	{
		public string InvitationId { get; }
		public Uri DeepLink { get; }
		public InviteReceivedEventArgs(string invitationId, Uri deepLink) { InvitationId = invitationId; DeepLink = deepLink; }
	}

	public class InviteErrorReceivedEventArgs : EventArgs
	{
		public string ErrorMessage { get; }
		public InviteErrorReceivedEventArgs(string message) { ErrorMessage = message; }
	}

	public static class FirebaseInvites
	{
		// Deep link of each sent invitation -> its id.
		static Dictionary<string, string> sent = new Dictionary<string, string>();

		public static event EventHandler<InviteReceivedEventArgs> InviteReceived;
		public static event EventHandler<EventArgs> InviteNotReceived;
		public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived;

		public static Task<SendInviteResult> SendInviteAsync(Invite invite)
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 16);
			string link = invite.DeepLinkUrl == null ? string.Empty : invite.DeepLinkUrl.ToString();
			sent[link] = id;
			Runtime.Print("Invite " + id + ": " + invite.TitleText + " / " + invite.MessageText + " [" + invite.CallToActionText + "] " + link);
			return Task.FromResult(new SendInviteResult { InvitationIds = new[] { id } });
		}

		public static Task ConvertInvitationAsync(string invitationId)
		{
			Runtime.Print("Invite " + invitationId + " converted");
			return Task.CompletedTask;
		}

		// Host hook for `link URL`: the app is opened by that deep link.
		public static void Open(string url)
		{
			Uri link = new Uri(url);
			string id;
			if (!sent.TryGetValue(link.ToString(), out id))
				id = string.Empty;
			EventHandler<InviteReceivedEventArgs> handlers = InviteReceived;
			if (handlers != null)
				MainThreadTasks.Run(() => handlers(null, new InviteReceivedEventArgs(id, link)));
		}
	}
}
