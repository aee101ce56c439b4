/*
 * Wraps System.Timers.Timer so that each Elapsed event raises TimerElapsed carrying the slot id
 * set with SetSlotID, and tracks whether it is running. Start and Stop hide the base methods
 * rather than override them, so m_bIsStarted only follows calls made through a ChestTimerEx
 * reference.
 */
using System;
using System.Timers;

namespace NordaVel.Extensions
{
    public class ChestTimerEx : Timer
    {
        /// <summary>
        /// An event that clients can use to be notified whenever the
        /// timer elapses.
        /// </summary>
        public event EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int>> TimerElapsed;

        /// <summary>
        /// Indicates if timer is started already.
        /// </summary>
        public bool m_bIsStarted { get; protected set; }

        public int m_slotID;

        public ChestTimerEx()
            : base()
        {
            m_bIsStarted = false;
            this.Elapsed += new ElapsedEventHandler(TimerUp);
        }

        /// <summary>
        /// Runs on the timer's own thread unless a SynchronizingObject is set; it passes the
        /// original sender and reads m_slotID at the moment of elapse.
        /// </summary>
        private void TimerUp(object sender, ElapsedEventArgs e)
        {
            if (this.TimerElapsed != null)
                TimerElapsed(sender, new libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int>(m_slotID));
        }

        public void Start()
        {
            m_bIsStarted = true;
            base.Start();
        }

        public void Stop()
        {
            m_bIsStarted = false;
            base.Stop();
        }

        /// <summary>
        /// Stopping a running timer first makes the interval count again from the start.
        /// </summary>
        public void ReStart()
        {
            if (m_bIsStarted)
                this.Stop();
            this.Start();
        }

        public void SetSlotID(int slotID)
        {
            m_slotID = slotID;
        }
    }
}
