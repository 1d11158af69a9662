/*
 * Holds a value that Run fills by calling the supplied function on a thread-pool task. The result
 * is posted to the synchronization context captured at construction, or assigned on the task
 * thread when there was none. The setter raises "Value" only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Legacy.Request.Domain.Entities
{
    public sealed class NotifyValueTask<T> : NotifyValue
    {
        private readonly SynchronizationContext _context;
        private T _value;
        private readonly Func<T> _func;

        internal NotifyValueTask(T value = default(T), Func<T> func = default(Func<T>))
        {
            _context = SynchronizationContext.Current;
            _value = value;
            _func = func;
        }

        public void Run()
        {
            // Without a function, Run does nothing and the value stays as constructed.
            if (_func == null)
                return;

            Task.Factory.StartNew(() => 
            {
                var res = _func();
                if (_context == null)
                    Value = res;
                else
                    _context.Post(state => Value = (T) state, res);
            }, CancellationToken.None, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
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
            }
        }
    }
}
