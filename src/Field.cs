/*
 * Holds a name string set at construction and returns it from ToString.
 */
using UnityEngine;

public class
	Field
{
	private readonly
	string
	parameter;

	public
	Field( string name )
	{
		parameter = name;
	}
	
	public override
	string
	ToString()
	{
		return
			parameter;
	}
}
