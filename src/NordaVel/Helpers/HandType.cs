/*
 * Hand categories, valued Nothing 0 through Trail 6 in listed order.
 */
namespace NordaVel.Helpers {
    public enum HandType {
        Nothing,
        HighCard,
        Pair,
        Color,
        Sequence,
        PureSequence,
        Trail,
    }
}
