// Stand-in for Unity Ads' UnityEngine.Advertisements namespace: the game imports it (Advertisements/AdManager.cs) but
// calls nothing in it, so it holds only the SDK's entry class, empty.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
    }
}
