using UnityEngine;
using UnityEngine.UI;
using Firebase;

public class FirebaseBehaviour : MonoBehaviour
{
// Use this for initialization
void Start()
{
// The continuation can run off the main thread; only logging happens here, and nothing is done
// when dependencies are available.
FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
{
DependencyStatus dependencyStatus = task.Result;
if (dependencyStatus == DependencyStatus.Available)
{
}
else
{
Debug.LogError(string.Format(
"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
print("ERROR FIREBASE");
}
});
}

// Update is called once per frame
void Update()
{

}
}
