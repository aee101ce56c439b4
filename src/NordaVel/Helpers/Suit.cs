/*
 * Four suits, valued Clubs 0 through Spades 3 in listed order.
 */
namespace NordaVel.Helpers {
    public enum Suit {
        Clubs,
        Diamonds,
        Hearts,
        Spades,
    }
}
