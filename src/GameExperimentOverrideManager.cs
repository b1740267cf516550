using System;
using System.Globalization;
using System.Reflection;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Applies the data's ProtoDataOverride records: for a player at variant v (1 or more) of the
/// override's experiment, the field numbered overrideFieldIndex ([ProtoMember] number) of the
/// record protoObjectId takes the v-th of the comma-separated overrideValues. Variant 0, or a
/// variant past the values, leaves the record as it is. Overrides are applied when the data is
/// loaded and again once the experiments' variants are known.
/// </summary>
public static class GameExperimentOverrideManager
{
	public static void Initialize()
	{
		ApplyOverrides();
		ExperimentManager.ExperimentsInitialized -= ApplyOverrides;
		ExperimentManager.ExperimentsInitialized += ApplyOverrides;
	}

	private static void ApplyOverrides()
	{
		foreach (ProtoDataOverride dataOverride in SVProtoDatabase.GetSODictionaryByType<ProtoDataOverride>().Values)
		{
			int variant = ExperimentManager.GetExperimentVariant(dataOverride.experimentName);
			string[] values = (dataOverride.overrideValues ?? string.Empty).Split(',');
			if (variant <= 0 || variant > values.Length)
			{
				continue;
			}
			ProtoData target = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(dataOverride.protoObjectId);
			if (target == null)
			{
				Debug.LogWarning("Data override " + dataOverride.id + ": no record " + dataOverride.protoObjectId);
				continue;
			}
			try
			{
				SetField(target, int.Parse(dataOverride.overrideFieldIndex, CultureInfo.InvariantCulture), values[variant - 1].Trim());
			}
			catch (Exception e)
			{
				Debug.LogWarning("Data override " + dataOverride.id + " not applied: " + e.Message);
			}
		}
	}

	private static void SetField(ProtoData target, int fieldNumber, string value)
	{
		foreach (MemberInfo member in target.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public))
		{
			ProtoMemberAttribute protoMember = (ProtoMemberAttribute)Attribute.GetCustomAttribute(member, typeof(ProtoMemberAttribute));
			if (protoMember == null || protoMember.Tag != fieldNumber)
			{
				continue;
			}
			PropertyInfo property = member as PropertyInfo;
			FieldInfo field = member as FieldInfo;
			Type type = property != null ? property.PropertyType : field.FieldType;
			object converted = type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (property != null)
			{
				property.SetValue(target, converted, null);
			}
			else
			{
				field.SetValue(target, converted);
			}
			return;
		}
		throw new ArgumentException("no field " + fieldNumber + " on " + target.GetType().Name);
	}
}
