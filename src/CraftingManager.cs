/// <summary>
/// The crafting jobs under way, by id. A job finished at once gives the player what it makes.
/// </summary>
public class CraftingManager : SVSingletonBehaviour<CraftingManager>
{
	private readonly SODictionary<CraftingJob> _jobs = new SODictionary<CraftingJob>();

	public SODictionary<CraftingJob> Jobs
	{
		get { return _jobs; }
	}

	public void AutoCompleteAndFinish(string jobId)
	{
		CraftingJob job;
		if (_jobs.TryGetValue(jobId, out job))
		{
			_jobs.Remove(jobId);
			SVInventoryManager.Instance.Credit(job.RewardName, 1, "crafting/" + job.RewardName);
		}
	}
}
