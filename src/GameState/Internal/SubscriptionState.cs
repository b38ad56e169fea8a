namespace GameState.Internal
{
	/// <summary>
	/// Possible subscription states.
	/// </summary>
	/// <remarks>
	/// Values are used as indexes so DB values shouldn't be re-ordered to avoid updates.
	/// </remarks>
	public enum SubscriptionState { Trial, Subscribed, Expired, Preview }
}
