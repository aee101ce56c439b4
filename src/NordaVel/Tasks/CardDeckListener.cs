/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using UnityEngine;

namespace NordaVel.Tasks
{
    public class CardDeckListener
    {
        public CardDeckListener()
        {
        }
    }
}
