/*
 * Exposes a static instance slot, starting as null, for other code to reach this component.
 */
using UnityEngine;

public class MixpanelUtil : MonoBehaviour 
{
	#region Singleton

	public static MixpanelUtil instance = null;

	#endregion	
}
