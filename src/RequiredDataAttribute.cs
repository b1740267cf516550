using System;

/// <summary>
/// Marks a field of a script that its prefab must set.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class RequiredDataAttribute : Attribute
{
}
