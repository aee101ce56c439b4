/*
 * Which page to show: NONE 0, login, retry login or main.
 */
namespace NordaVel.NetworkInterface {
    public enum SHOW_PAGE
    {
        NONE,
        LOGIN_PAGE,
        RETRY_LOGIN_PAGE,
        MAIN_PAGE
    }
}
