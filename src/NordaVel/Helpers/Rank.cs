/*
 * Card ranks valued Two 0 through Ace 12, so Ace compares highest.
 */
namespace NordaVel.Helpers {
    public enum Rank {
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King,
        Ace,
    }
}
