// Stand-in for the Facebook.Unity namespace (imported by FBMgr, nothing in it called).
namespace Facebook.Unity
{
    public static class FB
    {
    }
}
