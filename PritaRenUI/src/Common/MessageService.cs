/*
 * Delivers published messages to objects that implement IListener<T>, holding them only through
 * weak references so registration does not keep them alive. AddListener files each object under
 * every closed IListener<T> interface it implements. Publish<T> looks up the list for
 * IListener<T>, posts MessageReceived to each live target, and then prunes targets that have been
 * collected. The shared dictionary is only touched under a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;

using PritaRen.Core.Services;

namespace PritaRen.UI.Common
{
    public class MessageService : IMessageService
    {
        /// <summary>
        /// Keyed by the closed interface type, IListener&lt;T&gt; for a given T; one weak reference
        /// can appear in several lists.
        /// </summary>
        private Dictionary<Type, List<WeakReference>> eventListeners;

        public MessageService()
        {
            this.eventListeners = new Dictionary<Type, List<WeakReference>>();
        }

        public void AddListener(object listener)
        {
            lock (this.eventListeners)
            {
                // An object implementing no IListener<T> is stored nowhere. Registering the same
                // object twice stores two references, so it receives each message twice.
                var iListenerTypes = from i in listener.GetType().GetInterfaces()
                                     where i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IListener<>)
                                     select i;

                WeakReference weakListener = new WeakReference(listener);
                foreach (var iListenerType in iListenerTypes)
                {
                    this.GetListeners(iListenerType).Add(weakListener);
                }
            }
        }

        /// <summary>
        /// Creates an empty list on first lookup, even from a Publish that has no listeners;
        /// callers must hold the lock.
        /// </summary>
        private List<WeakReference> GetListeners(Type listenerType)
        {
            if (!this.eventListeners.TryGetValue(listenerType, out List<WeakReference> listeners))
            {
                listeners = new List<WeakReference>();
                this.eventListeners.Add(listenerType, listeners);
            }

            return listeners;
        }

        public void Publish<TListener>(TListener eventToPublish)
        {
            List<WeakReference> listeners = null;
            Type listenerType = typeof(IListener<>).MakeGenericType(typeof(TListener));
            List<WeakReference> deadWeakRefList = new List<WeakReference>();
            List<WeakReference> snapshot;

            lock (this.eventListeners)
            {
                listeners = GetListeners(listenerType);
                snapshot = listeners.ToList();
            }

            // A copy taken under the lock is enumerated, so an AddListener running at the same
            // time cannot modify it during iteration.
            foreach (var weakListener in snapshot)
            {
                if (weakListener.Target is IListener<TListener> listener)
                {
                    // Target is read once; a strong reference is held for the posted callback.

                    var myContext = SynchronizationContext.Current;
                    // Without a current context, a plain SynchronizationContext is used, and its
                    // Post queues the callback to the thread pool.
                    if (myContext == null)
                    {
                        myContext = new SynchronizationContext();
                    }

                    // Delivery is asynchronous: Publish can return before any MessageReceived has
                    // run.
                    myContext.Post(_ =>
                    {
                        listener.MessageReceived(eventToPublish);
                    }, null);


                }
                else
                {
                    // A reference whose target has been collected is gathered here and removed
                    // after the loop.
                    deadWeakRefList.Add(weakListener);
                }
            }

            if (deadWeakRefList.Any())
            {
                // Clean up any garbage collected listeners under the lock, since AddListener may
                // modify the same list. The GC should be clean up every
                // time Publish gets called.
                lock (this.eventListeners)
                {
                    foreach (var weakRef in deadWeakRefList)
                    {
                        listeners.Remove(weakRef);
                    }
                }
            }
        }
    }
}
