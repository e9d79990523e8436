/*
 * Runs delayed callbacks on game time from a fixed pool of 32 reusable timer slots. ScheduleEvent
 * takes a slot from the free queue and stamps it with an absolute due time: the elapsed total plus
 * the delay. Update adds each frame's time to that total and fires every active slot whose due
 * time has passed, in array order. Slots go back to the free queue when they fire or are
 * cancelled, so at most 32 events can be pending at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Solroto.Base
{
    public class EventManager
    {
        class TimerEvent
        {
            public bool active;
            public TimerCallback callback;
            public TimeSpan time;
        }
        
        private Queue<TimerEvent> freeEvents;
        private TimerEvent[] events;
        /// <summary>
        /// Total time fed to Update since construction. It is never reset, so due times stay
        /// comparable across cancels.
        /// </summary>
        private TimeSpan elapsed = TimeSpan.Zero;

        public EventManager()
        {
            events = new TimerEvent[32];
            freeEvents = new Queue<TimerEvent>(events.Length);

            for (int i = 0; i < events.Length; i++)
            {
                events[i] = new TimerEvent();
                freeEvents.Enqueue(events[i]);
            }
        }

        public void CancelAllEvents()
        {
            // The queue is rebuilt from every slot rather than topped up, so slots that were
            // already free are not queued twice.
            freeEvents.Clear();

            for (int i = 0; i < events.Length; i++)
            {
                events[i].active = false;
                events[i].callback = null;
                freeEvents.Enqueue(events[i]);
            }
        }

        public void CancelAllEvents(object owner)
        {
            for (int i = 0; i < events.Length; i++)
            {
                TimerEvent evt = events[i];
                // Matches by the delegate's target object, so only instance-method callbacks bound
                // to owner are cancelled. Inactive slots are skipped because they already sit in
                // the free queue.
                if (evt.active && evt.callback.Target == owner)
                {
                    evt.active = false;
                    evt.callback = null;
                    freeEvents.Enqueue(evt);
                }
            }
        }

        public void ScheduleEvent(TimerCallback callback, float when)
        {
            ScheduleEvent(callback, TimeSpan.FromSeconds(when));
        }

        public void ScheduleEvent(TimerCallback callback, TimeSpan when)
        {
            // Queue.Dequeue throws InvalidOperationException when all 32 slots are pending.
            TimerEvent evt = freeEvents.Dequeue();
            evt.active = true;
            evt.callback = callback;
            // Example: elapsed 3.0 s and when 0.5 s give a due time of 3.5 s. A zero delay fires
            // on the next Update, because elapsed never decreases.
            evt.time = elapsed + when;
        }

        public void Update(TimeSpan dt)
        {
            elapsed += dt;

            for (int i = 0; i < events.Length; i++)
            {
                TimerEvent evt = events[i];
                if (evt.active && evt.time <= elapsed)
                {
                    // The slot is freed first, so a callback that cancels events does not queue
                    // it twice. A callback that schedules a new event may get a later slot and
                    // fire on this same pass.
                    TimerCallback callback = evt.callback;
                    evt.active = false;
                    evt.callback = null;
                    freeEvents.Enqueue(evt);
                    callback.Invoke();
                }
            }
        }
    }
}
