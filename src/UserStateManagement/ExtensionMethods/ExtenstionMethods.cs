/*
 * Generic extension helpers: one increments a number through int conversion (4 becomes 5), the
 * other replaces a string or adds it to a string list once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UserStateManagement.ExtensionMethods{
	public static class ExtenstionMethods
	{
		public static S Update<S>(this S inst) {
			int val = Convert.ToInt32(inst);
			val++;
			return (S)Convert.ChangeType(val, typeof(S));
		}
		
		public static S Update<S>(this S inst,string str) {
			string strS = inst as string;
			// Reassigning inst changes only the local copy, so callers see the new string only
			// through the return value.
			if (strS != null)
				inst = (S)(object)str;
			List<string> list = inst as List<string>;
			if (list != null && !list.Contains(str))
				list.Add (str);
			return inst;
		}
	}
}
