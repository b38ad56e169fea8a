namespace GameState.Internal
{
	/// <summary>
	/// Possible Subscription Entitlements.
	/// </summary>
	/// <remarks>
	/// Note that order is important as these values are used with stored rows in the database.
	/// </remarks>
	public enum SubscriptionEntitlement
	{
		/// <summary>How many stories a subscriber can access in total.</summary>
		StoriesAllowedLifetime,
		/// <summary>How many stories a subscriber can access per day.</summary>
		StoriesAllowedPerDay,
		/// <summary>How long the subscription lasts for.</summary>
		/// <remarks>Deprecated.</remarks>
		SubscriptionPeriod,
		/// <summary>What parts of the library the subscription allows access to.</summary>
		/// <remarks>Deprecated.</remarks>
		bookList,
	}
}
