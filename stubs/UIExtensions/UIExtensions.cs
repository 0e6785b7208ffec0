// Stand-in for the Unity UI Extensions package. RankingPanel imports its namespace but calls none of its members;
// a namespace only reaches another assembly through a type in it, hence the one marker type.
namespace UnityEngine.UI.Extensions
{
    internal static class UIExtensionsPackage
    {
    }
}
