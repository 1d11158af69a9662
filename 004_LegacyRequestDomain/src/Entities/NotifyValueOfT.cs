/*
 * Two change-notifying value holders built on NotifyValue. NotifyValue<T> raises "Value" and then
 * runs its optional action on each real change. NotifyValueEvents<T> debounces instead: each
 * change restarts a one-shot timer. When the timer fires, the latest value is committed to _before
 * and "Value" is raised, on the context captured at construction if there is one. Then the begin
 * callback runs on the timer thread, and if it returns true, the end callback gets its state.
 * _lock guards _value and _before between the setter and the timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Legacy.Request.Domain.Entities
{
    public sealed class NotifyValue<T> : NotifyValue
    {
        private readonly Action _action;
        private T _value;

        internal NotifyValue(T value = default(T), Action action = null)
        {
            _value = value;
            _action = action;
        }

        public T Value
        {
            get { return _value; }
            set 
            {
                if (EqualityComparer<T>.Default.Equals(value, _value))
                    return;

                _value = value;
                OnPropertyChanged("Value");

                if (_action != null)
                    _action();
            }
        }
    }
	
	public sealed class NotifyValueEvents<T> : NotifyValue
    {
        private readonly object _lock = new object();
        private readonly NotifyValueEventsBeginCallback<T> _beginCallback;
        private readonly NotifyValueEventsEndCallback _endCallback;
        private T _before;
        private T _value;
        private readonly Timer _updateTimer;
        private readonly int _timeout;
        private readonly SynchronizationContext _context;

        internal NotifyValueEvents(T value = default(T), NotifyValueEventsBeginCallback<T> beginCallback = null, NotifyValueEventsEndCallback endCallback = null, int timeout = 200)
        {
            // Captured at construction, so the instance must be created on the thread whose
            // context should receive the notifications.
            _context = SynchronizationContext.Current;
            _timeout = timeout;
            // The timer starts disabled and fires only after OnUpdate arms it.
            _updateTimer = new Timer(UpdateCallBack, null, Timeout.Infinite, Timeout.Infinite);
            _before = _value = value;
            _beginCallback = beginCallback;
            _endCallback = endCallback;
        }

        public T Value
        {
            get { return _value; }
            set 
            {
                if (EqualityComparer<T>.Default.Equals(value, _value))
                    return;

                lock (_lock)
                {
                    _value = value;

                    // The comparison is against the last committed value, so setting the value
                    // back to it does not re-arm the timer, and a pending tick then returns early.
                    if (!EqualityComparer<T>.Default.Equals(_before, _value))
                        OnUpdate();
                }
            }
        }

        public void OnUpdate()
        {
            // Each call restarts the countdown. With a 200 ms timeout, changes at 0 ms and 150 ms
            // produce a single tick at 350 ms.
            _updateTimer.Change(_timeout, Timeout.Infinite);
        }

        private void UpdateCallBack(object obj)
        {
            T val;
            lock (_lock)
            {
                if (EqualityComparer<T>.Default.Equals(_before, _value))
                    return;

                // The value is copied under the lock so that the callbacks, which run outside it,
                // see the committed value.
                val = _before = _value;
            }

            if (_context == null)
                OnPropertyChanged("Value");
            else
                _context.Send(p => OnPropertyChanged("Value"), null);
            
            if (_beginCallback == null)
                return;

            object state;
            if (!_beginCallback(val, out state))
                return;

            if (_endCallback == null)
                return;

            if (_context == null)
                _endCallback(state);
            else
                _context.Send(p => _endCallback(p), state);
        }
    }
}
