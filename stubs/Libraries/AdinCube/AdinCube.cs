// Stand-in for the AdinCube ads SDK: no rewarded ad is ever displayed, so there is no last network.
namespace AdinCube
{
    public static class Rewarded
    {
        public static string GetLastDisplayedNetwork() => null;
    }
}
