// Stand-in for the Firebase SDK's app and dependency check (Firebase), not the real SDK: everything it needs is on this machine.
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

	public static class FirebaseApp
	{
		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

		public static Task FixDependenciesAsync() { return Task.CompletedTask; }
	}
}
