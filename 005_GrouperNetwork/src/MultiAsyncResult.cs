/*
 * Keeps one caller state for each inner asynchronous operation, keyed by its IAsyncResult, on a
 * single shared outer result.
 */
using System;

namespace Grouper.Network
{
    public class MultiAsyncResult : OuterAsyncResult
    {
        private System.Collections.Hashtable _mapAsyncStates = new System.Collections.Hashtable();

        public MultiAsyncResult(AsyncCallback callback, object state) : base(callback, state)
        {
        }

        /// <summary>
        /// Registering the same inner result again replaces its state, and the method returns this
        /// outer result rather than ar.
        /// </summary>
        public IAsyncResult Initialize(IAsyncResult ar, object state)
        {
            _mapAsyncStates[ar] = state;
            return this;
        }

        public object GetState(IAsyncResult ar)
        {
            // An inner result that was never registered gives null, because the Hashtable indexer
            // returns null for an absent key.
            return _mapAsyncStates[ar];
        }
    }
}
