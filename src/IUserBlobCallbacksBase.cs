using System.Collections.Generic;

/// <summary>
/// A part of the game whose state goes into the player's save (the user blob): it hands over what
/// to keep, and gets it back at the next start.
/// </summary>
public interface IUserBlobCallbacksBase
{
	Dictionary<string, object> GetBlobDataToSave();

	void RestoreFromBlobData(Dictionary<string, object> dict);
}
