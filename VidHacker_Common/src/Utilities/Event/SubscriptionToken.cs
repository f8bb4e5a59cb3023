using System;

namespace VidHacker_Common.Utilities.Event
{
    /// <summary>
    /// Used to identify a given subscription.
    /// </summary>
    /// <seealso cref="PubSubEvent"/>
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        /// <summary>
        /// A fresh GUID per token: two tokens are equal only when they share this value, and the
        /// unsubscribe action plays no part in equality.
        /// </summary>
        private readonly Guid _token;

        private Action<SubscriptionToken> _unsubscribeAction;

        /// <summary>
        /// Constructs a new instance of <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>
        /// </summary>
        /// <param name="unsubscribeAction">An action run for unsubscription.</param>
        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            _unsubscribeAction = unsubscribeAction;
            _token = Guid.NewGuid();
        }

        /// <summary>
        /// Determines whether the specified <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> is equal to the current <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>.
        /// </summary>
        /// <param name="other">The token to compare with the current token.</param>
        /// <returns>
        /// 	<see langword="true" /> if the specified <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/> is equal to the current <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>; otherwise, <see langword="false" />.
        /// </returns>
        public bool Equals(SubscriptionToken other)
        {
            if (other == null)
            {
                return false;
            }

            return object.Equals(this._token, other._token);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>.</param>
        /// <returns>
        /// 	<see langword="true" /> if the specified <see cref="object"/> is equal to the current <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Same reference short-cuts; everything else, including null, goes through the GUID
            // comparison.
            if (this == obj)
            {
                return true;
            }

            return this.Equals(obj as SubscriptionToken);
        }

        /// <summary>
        /// Returns the hash code of this object instance.
        /// </summary>
        /// <returns>Hash code of the token.</returns>
        public override int GetHashCode()
        {
            return this._token.GetHashCode();
        }

        /// <summary>
        /// Unsubscribes the pending delegate that uses this <see cref="VidHacker_Common.Utilities.Event.SubscriptionToken"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // A null action makes Dispose do nothing.
            if (_unsubscribeAction != null)
            {
                _unsubscribeAction.Invoke(this);
                // Cleared only after the invoke returns, so later Dispose calls never unsubscribe
                // twice. If the invoke throws, the action stays set and Dispose can be retried.
                _unsubscribeAction = null;
            }

            GC.SuppressFinalize(this);
        }
    }

}
