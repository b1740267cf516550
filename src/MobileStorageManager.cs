using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Wellezo.Zdk;

/// <summary>
/// The game's storage on its save server beyond the save itself: append blobs, which other
/// players add to (what they send the player) and the player reads. Answers come as the server
/// gives them: by blob name, then by player, each with its status_code (1 where there is data) and
/// its data.
/// </summary>
public class MobileStorageManager : SVSingletonBehaviour<MobileStorageManager>
{
	public void GetAppendBlob(string blobName, string playerId, bool clear, Action<List<string>, OrderedDictionary> onSuccess, Action<string, string> onError)
	{
		string blob = UserBlobService.ReadAppended(blobName, playerId, clear);
		OrderedDictionary data = new OrderedDictionary();
		data["blob"] = blob;
		OrderedDictionary result = new OrderedDictionary();
		result["status_code"] = blob.Length > 0 ? 1.0 : 0.0;
		result["data"] = data;
		OrderedDictionary blobs = new OrderedDictionary();
		blobs[playerId] = result;
		OrderedDictionary response = new OrderedDictionary();
		response[blobName] = blobs;
		onSuccess(new List<string> { playerId }, response);
	}

	/// <summary>
	/// Appends data to the blob of each player: the one entry to all of them, or entry i to
	/// player i.
	/// </summary>
	public void SaveAppendBlobMultiUser(string blobName, List<string> data, List<string> playerIds, Action<List<string>, OrderedDictionary> onSuccess, Action<string, string> onError)
	{
		if (data.Count != 1 && data.Count != playerIds.Count)
		{
			onError("400", data.Count + " entries for " + playerIds.Count + " players");
			return;
		}
		for (int i = 0; i < playerIds.Count; i++)
		{
			UserBlobService.Append(blobName, playerIds[i], data[data.Count == 1 ? 0 : i]);
		}
		onSuccess(playerIds, new OrderedDictionary());
	}
}
