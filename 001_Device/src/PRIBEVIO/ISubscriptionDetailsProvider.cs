using System.Collections.Generic;

namespace PRIBEVIO
{
    /// <summary>
    /// As this was previously an internal class, we can't pass in a SubscriptionInfo type to the device (lower rank than this), so instead, we have to just provide basic field access.
    /// </summary>
    public interface ISubscriptionDetailsProvider
    {
        /// <summary>
        /// Exposes the nested SubscriptionDetails type directly, so callers need no
        /// SubscriptionInfo instance.
        /// </summary>
        PRIBEVIO.SubscriptionInfo.SubscriptionDetails Subscription { get; }
        /// <summary>
        /// Trial details are kept apart from the main Subscription, and the list may hold several
        /// entries.
        /// </summary>
        List<PRIBEVIO.SubscriptionInfo.SubscriptionDetails> SubscriptionTrials { get; }
    }
}
