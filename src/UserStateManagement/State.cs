using UnityEngine;

namespace UserStateManagement
{
	public abstract class State
	{
		public string name;
	}
	
	/// <summary>
	/// A non iteratable state with customizable state.
	/// </summary>
	public abstract class State<T> : State
	{
		/// <summary>
		/// The item.
		/// </summary>
		public T item;
		
		/// <summary>
		/// Sets the state to the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void Set (T value)
		{
			item = value;
		}
	}
}
