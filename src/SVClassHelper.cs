using System;

/// <summary>
/// Helpers on the classes of objects.
/// </summary>
public static class SVClassHelper
{
	/// <summary>
	/// Whether the object is of the class named typeName or of a class derived from it.
	/// </summary>
	public static bool IsOfTypeRepresentedByString(object obj, string typeName)
	{
		for (Type type = obj == null ? null : obj.GetType(); type != null; type = type.BaseType)
		{
			if (type.Name == typeName)
			{
				return true;
			}
		}
		return false;
	}
}
