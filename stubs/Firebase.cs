// Stand-in for the Firebase SDK (not the SDK itself): its dependency check answers that all is available.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            Console.WriteLine("Firebase: dependencies checked");
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
