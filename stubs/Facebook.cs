// Stand-in for the Facebook SDK's sign-in state: signed out unless a caller signs in.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn;
    }
}
