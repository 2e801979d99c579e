// Stand-in for the Firebase Unity SDK's core (namespace Firebase): the dependency check reports
// DependencyStatus.Available. FirebaseController continues it with ContinueWithOnMainThread (Extensions.cs),
// so its continuation, which touches Unity objects (Invoke), runs on the engine loop (next frame).
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
