using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace UserStateManagement
{
	public class StateHelper
	{
		
		private const string updateMethod = "Update";
		private const string setMethod = "Set";
		
		public StateHelper ()
		{
		}
		
		/// <summary>
		/// Gets the Update method of the state matching its factor state type.
		/// </summary>
		/// <returns>The invoking method.</returns>
		/// <param name="state">State.</param>
		static MethodInfo GetUpdateMethodOfState (State state)
		{
			MethodInfo methodInfo = null;
			if (state.GetType () == typeof(IntFactorState)) 
			{
				methodInfo = typeof(IntFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {}, null);
			} else if (state.GetType () == typeof(BoolFactorState)) 
			{
				methodInfo = typeof(BoolFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(bool)}, null);
			} else if (state.GetType () == typeof(StringFactorState)) 
			{
				methodInfo = typeof(StringFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(string)}, null);
			} else if (state.GetType () == typeof(ListFactorState)) 
			{
				methodInfo = typeof(ListFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(object)}, null);
			} else if (state.GetType () == typeof(DictStringFactorState)) 
			{
				methodInfo = typeof(DictStringFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(string), typeof(object)}, null);
			} else if (state.GetType () == typeof(DictIntFactorState)) 
			{
				methodInfo = typeof(DictIntFactorState).GetMethod (updateMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(int),typeof(object)}, null);
			}
			return methodInfo;
		}
		
		/// <summary>
		/// Invokes the update method of a state. This invokes the correct overridden Update(...) methods of the state.
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="args">Arguments and new value to the state.</param>
		public static void InvokeUpdate (State state, object[] args=null)
		{
			MethodInfo methodInfo = GetUpdateMethodOfState (state);
			if (methodInfo != null) 
			{
				methodInfo.Invoke (state, args);
			} else {
				Debug.LogWarning("Update method not found for "+state.name);
			}
		}
		
		/// <summary>
		/// Gets the Set method of the state matching its factor state type.
		/// </summary>
		/// <returns>The invoking method.</returns>
		/// <param name="state">State.</param>
		static MethodInfo GetSetMethodOfState (State state)
		{
			MethodInfo methodInfo = null;
			if (state.GetType () == typeof(IntFactorState)) 
			{
				methodInfo = typeof(IntFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(int)}, null);
			} else if (state.GetType () == typeof(BoolFactorState)) 
			{
				methodInfo = typeof(BoolFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(bool)}, null);
			} else if (state.GetType () == typeof(StringFactorState)) 
			{
				methodInfo = typeof(StringFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(string)}, null);
			} else if (state.GetType () == typeof(ListFactorState)) 
			{
				methodInfo = typeof(ListFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(List<object>)}, null);
			} else if (state.GetType () == typeof(DictStringFactorState)) 
			{
				methodInfo = typeof(DictStringFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(Dictionary<string,object>)}, null);
			} else if (state.GetType () == typeof(DictIntFactorState)) 
			{
				methodInfo = typeof(DictIntFactorState).GetMethod (setMethod, BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(Dictionary<int,object>)}, null);
			}
			return methodInfo;
		}
		
		/// <summary>
		/// Invokes the set method of the evolutionary state to override the item with provided value type.
		/// </summary>
		/// <param name="state">State.</param>
		/// <param name="value">Value.</param>
		public static void InvokeSet (State state, object[] value=null)
		{
			MethodInfo methodInfo = GetSetMethodOfState (state);
			if (methodInfo != null) {
				methodInfo.Invoke (state, value);
			} else {
				Debug.LogWarning("Update method not found for "+state.name);
			}
		}
		
		/// <summary>
		/// Gets the current value of the item in the state.
		/// </summary>
		/// <returns>The item of state.</returns>
		/// <param name="state">State.</param>
		public static object GetItemOfState (State state)
		{
			object value = null;
			if (state.GetType () == typeof(IntFactorState)) 
			{
				value = (state as IntFactorState).item;
			} else if (state.GetType () == typeof(BoolFactorState)) 
			{
				value = (state as BoolFactorState).item;
			} else if (state.GetType () == typeof(StringFactorState)) 
			{
				value = (state as StringFactorState).item;
			} else if (state.GetType () == typeof(ListFactorState)) 
			{
				value = (state as ListFactorState).item;
			} else if (state.GetType () == typeof(DictStringFactorState)) 
			{
				value = (state as DictStringFactorState).item;
			} else if (state.GetType () == typeof(DictIntFactorState)) 
			{
				value = (state as DictIntFactorState).item;
			}
			return value;
		}
	}
}
