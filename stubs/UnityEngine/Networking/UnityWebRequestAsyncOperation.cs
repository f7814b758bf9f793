// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation (the Unity Editor is not available here).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; internal set; }

        internal override float GetProgress()
        {
            return webRequest == null ? 0f : webRequest.downloadProgress;
        }
    }
}
