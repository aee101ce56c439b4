/*
 * Adds to System.Timers.Timer an IsStarted flag kept by its own Start and Stop, which hide the
 * base methods, so calls made through a plain Timer reference leave the flag unchanged.
 */
using UnityEngine;

namespace NordaVel.Extensions
{
    public class TimerEx : System.Timers.Timer
    {
        public bool IsStarted { get; protected set; }

        public TimerEx() : base()
        {
            IsStarted = false;
        }

        public void ReStart()
        {
            if (IsStarted)
            {
                Stop();
            }
            Start();
        }

        public new void Start()
        {
            IsStarted = true;
            base.Start();
        }

        public new void Stop()
        {
            IsStarted = false;
            base.Stop();
        }
    }
}
