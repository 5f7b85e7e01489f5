/*
 * Assign-if-changed helpers: each writes newValue into the referenced variable only when it
 * differs, and returns whether it wrote.
 */
using System;
using UnityEngine;

namespace Brimerel.Utility
{
public static class PropertyUtility
{
	public static bool SetColor(ref Color currentValue, Color newValue)
	{
		// Components are compared exactly, so any float difference counts as a change.
		if(currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
			return false;
		
		currentValue = newValue;
		return true;
	}
	
	public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
	{
		if(currentValue.Equals(newValue))
			return false;
		
		currentValue = newValue;
		return true;
	}
	
	public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
	{
		// Two nulls count as unchanged, and a null current value with a non-null new one always
		// assigns.
		if((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
			return false;
		
		currentValue = newValue;
		return true;
	}
}
}
