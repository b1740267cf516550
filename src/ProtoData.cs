using ProtoBuf;

/// <summary>
/// One record of the game's data. Each kind of record is a subclass registered with
/// [ProtoDerivedFromData]; id is the record's key in the database, sortKey orders records of a
/// kind.
/// </summary>
[ProtoContract]
public class ProtoData
{
	public string id { get; set; }

	[ProtoMember(1, IsRequired = false)]
	public int sortKey { get; set; }

	/// <summary>
	/// The record's name as the player reads it.
	/// </summary>
	public string GetItemName()
	{
		return Wellezo.Zdk.ZLocalization.ZLoc.T("Items", id);
	}

	/// <summary>
	/// The record's name as the player reads it, for count of it.
	/// </summary>
	public string GetItemNameToken(int count)
	{
		return Wellezo.Zdk.ZLocalization.ZLoc.T2("Items", id, "count", count);
	}
}
