using UnityEngine;
using System;
using System.Collections.Generic;

namespace UserStateManagement
{
	/// <summary>
	/// A transition. T and S can be int, string.
	/// </summary>
	public class AppStateTransition<S,T>
	{
		
		public readonly S CurrentState;
		public readonly T Trigger;
		public readonly S NextState;
		
		public AppStateTransition(S currentState, T trigger, S nextState)
		{
			this.CurrentState = currentState;
			this.Trigger = trigger;
			this.NextState = nextState;
		}
		
		public override int GetHashCode()
		{
			return 17 + 31 * CurrentState.GetHashCode() + 31 * Trigger.GetHashCode()+31 * NextState.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			AppStateTransition<S,T> other = obj as AppStateTransition<S,T>;
			return other != null
				&& this.CurrentState.Equals(other.CurrentState)	
					&& this.Trigger.Equals(other.Trigger)
					&& this.NextState.Equals(other.NextState);
		}
	}
	
	/// <summary>
	/// An Evolutionary State Factor.
	/// </summary>
	public class AppStateMachine<S,T> : FactorState<S>
	{
		
		/// <summary>
		/// The state machine.
		/// </summary>
		public List<AppStateTransition<S
			,T>> StateMachine;
		
		public AppStateMachine(string _name, S _item){
			name = _name;
			CurrentState = _item;
			StateMachine = new List<AppStateTransition<S,T>> ();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.AppStateMachine`2"/> class.
		/// </summary>
		/// <param name="_name">_name.</param>
		/// <param name="initState">Initial state.</param>
		/// <param name="transitions">Transitions.</param>
		public AppStateMachine (string _name, S initState, List<AppStateTransition<S,T>> transitions)
		{
			name = _name;
			StateMachine = transitions;
			CurrentState = initState;
		}
		
		public S CurrentState {
			get{ return item;}
			set{ item = value;}
		}
		
		/// <summary>
		/// Gets the next state based on trigger.
		/// </summary>
		/// <returns>The next state.</returns>
		/// <param name="trigger">Trigger.</param>
		S GetNext (T trigger)
		{
			foreach (AppStateTransition<S,T> trans in StateMachine) {
				if(CurrentState.Equals(trans.CurrentState) && trigger.Equals(trans.Trigger))
				{
					return trans.NextState;
				}
			}
			return CurrentState;
		}
		
		/// <summary>
		/// Update the Evolutioanry State Factor based on some trigger.
		/// </summary>
		/// <param name="trigger">Trigger.</param>
		public void Update (T trigger)
		{
			CurrentState = GetNext (trigger);
		}
	}
}
