// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), not the real engine:
// this device has no sign-in service, so the local user never authenticates.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public string id { get { return string.Empty; } }
			public string userName { get { return string.Empty; } }

			public void Authenticate(Action<bool> callback)
			{
				Runtime.Print("Sign-in: no service on this device");
				callback(false);
			}
		}

		public static ILocalUser localUser { get; } = new LocalUser();
	}
}
