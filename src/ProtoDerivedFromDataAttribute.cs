using System;

/// <summary>
/// Registers a record class as a subtype of its base (ProtoData unless named) under a number
/// that identifies it in the data file. The number, once shipped, never changes.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class ProtoDerivedFromDataAttribute : Attribute
{
	public ProtoDerivedFromDataAttribute(int number) : this(number, typeof(ProtoData))
	{
	}

	public ProtoDerivedFromDataAttribute(int number, Type baseType)
	{
		Number = number;
		BaseType = baseType;
	}

	public int Number { get; private set; }

	public Type BaseType { get; private set; }
}
