/*
 * Carries an animation event, an untyped item and a flag, and records its creation time from
 * TimeParser.getCurrentTime when constructed.
 */
using NordaVel.Helpers;

namespace NordaVel.Game {
    public class NordaVelAnimations {
        public NordaVelAnimationEvent m_event;
        public System.Object item;
        public bool booleanFlag = false;
        public long createdTime;
        public NordaVelAnimations () {
            booleanFlag = false;
            createdTime = TimeParser.getCurrentTime();
        }
    }
}
