/*
 * Empty PropertyAttribute that serves as a marker on serialized fields.
 */
using UnityEngine;

public class ReadOnlyInInspector : PropertyAttribute
{
	
}
