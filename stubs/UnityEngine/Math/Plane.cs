// Stand-in for UnityEngine.Plane (Unity engine).
namespace UnityEngine
{
}
