using System;
using System.Collections.Generic;

namespace UserStateManagement
{
	/// <summary>
	/// A non iteratable state holding a default value and formula parts.
	/// </summary>
	public class ResultState<T> : State<T>
	{
		/// <summary>
		/// The default value.
		/// </summary>
		public T defaultValue;
		/// <summary>
		/// The constraint.
		/// </summary>
		public string constraint;
		/// <summary>
		/// The comparator.
		/// </summary>
		public string comparator;
		/// <summary>
		/// The trigger.
		/// </summary>
		public string trigger;
		/// <summary>
		/// The action.
		/// </summary>
		public string action;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.ResultState`1"/> class.
		/// </summary>
		/// <param name="_name">Name.</param>
		/// <param name="_item">Item.</param>
		public ResultState (string _name, T _item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.ResultState`1"/> class.
		/// </summary>
		/// <param name="_name">Name.</param>
		/// <param name="_item">Item.</param>
		/// <param name="_def">Def.</param>
		/// <param name="_constraint">Constraint.</param>
		/// <param name="_trigger">Trigger.</param>
		/// <param name="_action">Action.</param>
		/// <param name="_comparator">Comparator.</param>
		public ResultState (string _name, T _item,T _def, string _constraint, string _trigger, string _action, string _comparator)
		{
			name = _name;
			item = _item;
			constraint = _constraint;
			comparator = _comparator;
			trigger = _trigger;
			action = _action;
			defaultValue = _def;
		}
		
		string ReplaceVarsInFormula (string f, List<State> stateVars)
		{
			string eval = String.Empty;
			return eval; 
		}
		
		void EvalFormula ()
		{
		}
		
		public void Update (Dictionary<string, State> stateVars)
		{
		}
		
		public void SetDefaultValue (T value)
		{
			defaultValue = value;
		}
		
		public void SetFormula(string _constraint,string _trigger,string _action, string _comparator)
		{
			constraint = _constraint;
			comparator = _comparator;
			trigger = _trigger;
			action = _action;
		}
	}
}
