/*
 * Marks a property for JsonSerialization under the JSON key given as Name; only properties can
 * carry it.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class JsonSerializable : Attribute
{
	public string Name { get; private set; }

	public JsonSerializable(string name)
	{
		Name = name;
	}

	public JsonSerializable(string name, JsonOption option, Type elementType)
	{
		Name = name;
	}
}
