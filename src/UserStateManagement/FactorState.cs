using System;
using UnityEngine;
using System.Collections.Generic;

namespace UserStateManagement
{
	/// <summary>
	/// An iteratable factor state with customizable state.
	/// </summary>
	public class FactorState<T> : State<T>
	{
		
		public FactorState ()
		{
		}
		
		public FactorState (string _name, T _item)
		{
			name = _name;
			item = _item;
		}
	}
	
	/// <summary>
	/// An integer value iteratable factor state.
	/// </summary>
	public class IntFactorState : FactorState<int>
	{
		
		/// <summary>
		/// The step increment count.
		/// </summary>
		private int step = 1;
		
		public IntFactorState(){ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.IntFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public IntFactorState (string _name, int _item)
		{
			name = _name;
			item = _item;
			step = 1;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.IntFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		/// <param name="_step">_step.</param>
		public IntFactorState (string _name, int _item, int _step)
		{
			name = _name;
			item = _item;
			step = _step;
		}
		
		/// <summary>
		/// Update the evolutionary state factor by its step value.
		/// </summary>
		public void Update ()
		{
			item += step;
		}	
	}
	
	public class BoolFactorState : FactorState<bool>
	{
		
		public BoolFactorState(){ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.BoolFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public BoolFactorState (string _name, bool _item) : base (_name,_item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Update the evolutionary state factor by setting directly to a new value.
		/// </summary>
		/// <param name="_item">_item.</param>
		public void Update (bool _item)
		{
			Set (_item);
		}
	}
	
	/// <summary>
	/// An string value iteratable factor state.
	/// </summary>
	public class StringFactorState : FactorState<string>
	{
		
		public StringFactorState(){ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.StringFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public StringFactorState (string _name, string _item) : base (_name,_item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Update the evolutionary state factor by setting it to a string.
		/// </summary>
		/// <param name="str">String.</param>
		public void Update (string str)
		{
			Set (str);
		}
	}
	
	/// <summary>
	/// A string list value iteratable factor state.
	/// </summary>
	public class ListFactorState : FactorState<List<object>>
	{
		
		public ListFactorState()
		{ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.ListFactorState"/> class.
		/// </summary>
		public ListFactorState (string _name)
		{
			name = _name;
			item = new List<object> ();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.ListFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public ListFactorState (string _name, List<object> _item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Update the evolutionary state factor by appending an element to the list.
		/// </summary>
		/// <param name="elem">Element.</param>
		public void Update (object elem)
		{
			item.Add (elem);
		}
	}	
	
	/// <summary>
	/// A Dictionary value iteratable factor state.
	/// </summary>
	public class DictStringFactorState : FactorState<Dictionary<string,object>>
	{
		
		public DictStringFactorState(){ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.DictStringFactorState"/> class.
		/// This is a defautl constructor which creates the factor state with a new dictionary instance.
		/// </summary>
		public DictStringFactorState (string _name)
		{
			name = _name;
			item = new Dictionary<string,object> ();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.DictStringFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public DictStringFactorState (string _name, Dictionary<string,object> _item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Update the evolutionary with a new dictionary entry.
		/// </summary>
		/// <param name="str">String key.</param>
		/// <param name="obj">Object value.</param>
		public void Update (string str, object obj)
		{
			item[str] = obj;
		}
	}
	
	/// <summary>
	/// A Dictionary value iteratable factor state.
	/// </summary>
	public class DictIntFactorState : FactorState<Dictionary<int,object>>
	{
		
		public DictIntFactorState(){ 
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.DictIntFactorState"/> class.
		/// This is a defautl constructor which creates the factor state with a new dictionary instance.
		/// </summary>
		public DictIntFactorState (string _name)
		{
			name = _name;
			item = new Dictionary<int,object> ();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UserStateManagement.DictIntFactorState"/> class.
		/// </summary>
		/// <param name="_item">_item.</param>
		public DictIntFactorState (string _name, Dictionary<int,object> _item)
		{
			name = _name;
			item = _item;
		}
		
		/// <summary>
		/// Update the evolutionary with a new dictionary entry.
		/// </summary>
		/// <param name="key">Int key.</param>
		/// <param name="obj">Object value.</param>
		public void Update (int key, object obj)
		{
			item[key] = obj;
		}
	}
}
