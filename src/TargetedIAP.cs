/*
 * Protobuf-net messages for a targeted IAP offer: a list of package entries, each holding one
 * name, plus a type, a requirements expression, a purchase category and a tier.
 */
using ProtoBuf;

/// <summary>
/// Unlike the other message, it has no ProtoDerivedFromData attribute and uses tag 1.
/// </summary>
[ProtoContract]
public class ProtoTargetedIAPInfo
{
	[ProtoMember(1, IsRequired = false)]
	public string IAPPackageName;
}

[ProtoContract]
[ProtoDerivedFromData(224, typeof(ProtoData))]
public class ProtoTargetedIAP : ProtoData
{
	public ProtoTargetedIAP()
	{
		IAPPackages = new ProtoTargetedIAPInfo[0];
	}
	
	[ProtoMember(2, IsRequired = false)]
	public ProtoTargetedIAPInfo[] IAPPackages;
	
	[ProtoMember(3, IsRequired = false)]
	public TargetedIAPType IAPType;
	
	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression requirements;
	
	[ProtoMember(5, IsRequired = false)]
	public PlayerPurchaseCategory category;
	
	[ProtoMember(6, IsRequired = false)]
	public PlayerPurchaseTier tier;
}
