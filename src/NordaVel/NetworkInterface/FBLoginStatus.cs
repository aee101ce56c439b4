/*
 * Facebook login state: logged in is 0, logged out is 1.
 */
namespace NordaVel.NetworkInterface {
    public enum FBLoginStatus {
        FB_LOGGED_IN,
        FB_LOGGED_OUT,
    }
}
