// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (Unity engine): done when its request is.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            m_DoneCheck = () => request.isDone;
        }
    }
}
