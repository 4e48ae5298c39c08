/*
 * The subscribers of one frame event. Each handler is called through the SynchronizationContext
 * that was current when it was added (Post: queued to that context's thread, such as a UI or game
 * loop), or directly on the raising thread when there was none. After Dispose no handler is called.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace DalteTor.Net.Patterns
{
    public class ContextEventHandler<T> where T : EventArgs
    {
        public enum ContextSynchronizationMethod
        {
            Post = 1
        }

        private readonly List<KeyValuePair<EventHandler<T>, SynchronizationContext>> _handlers = new List<KeyValuePair<EventHandler<T>, SynchronizationContext>>();
        private bool _isDisposed;

        /// <summary>
        /// Post is the only method.
        /// </summary>
        public ContextEventHandler(ContextSynchronizationMethod method)
        {
        }

        public ContextEventHandler(int method)
            : this((ContextSynchronizationMethod)method)
        {
        }

        public bool HasHandlers
        {
            get { lock (_handlers) { return _handlers.Count > 0; } }
        }

        public void AddHandler(EventHandler<T> handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (_handlers)
            {
                if (!_isDisposed)
                {
                    _handlers.Add(new KeyValuePair<EventHandler<T>, SynchronizationContext>(handler, SynchronizationContext.Current));
                }
            }
        }

        public void RemoveHandler(EventHandler<T> handler)
        {
            lock (_handlers)
            {
                int index = _handlers.FindLastIndex(pair => pair.Key == handler);
                if (index >= 0)
                {
                    _handlers.RemoveAt(index);
                }
            }
        }

        public void Invoke(object sender, T args)
        {
            KeyValuePair<EventHandler<T>, SynchronizationContext>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (var pair in handlers)
            {
                EventHandler<T> handler = pair.Key;
                if (pair.Value != null)
                {
                    pair.Value.Post(state => handler(sender, args), null);
                }
                else
                {
                    handler(sender, args);
                }
            }
        }

        public void Dispose()
        {
            lock (_handlers)
            {
                _handlers.Clear();
                _isDisposed = true;
            }
        }
    }
}
