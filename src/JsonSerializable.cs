using System;

[AttributeUsage(AttributeTargets.Property)]
public class JsonSerializable : Attribute
{
	public string Name { get; private set; }
	public JsonOption Option { get; private set; }
	public Type ElementType { get; private set; }

	public JsonSerializable(string name)
	{
		Name = name;
	}

	public JsonSerializable(string name, JsonOption option, Type elementType)
	{
		Name = name;
		Option = option;
		ElementType = elementType;
	}
}
