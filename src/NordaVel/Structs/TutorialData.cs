/*
 * Pairs a tutorial event with a message string and a button message string.
 */
using UnityEngine;

namespace NordaVel.Structs {
    public struct TutorialData {
        public Tutorial.EventEnum tutorialEvent;
        public string messgage;
        public string btnMsg;
    }
}
