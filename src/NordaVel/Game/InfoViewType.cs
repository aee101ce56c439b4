/*
 * Names show and side-show info views by stage (request info, request, result); ERequestTypeNone
 * is value 0 and so the default.
 */
namespace NordaVel.Game {
    public enum InfoViewType
    {
        ERequestTypeNone,
        ESideShowRequestInfoType,
        ESideShowRequestType,
        ESideShowResultType,
        EShowRequestInfoType,
        EShowRequestType,
        EShowResultType,
    }
}
