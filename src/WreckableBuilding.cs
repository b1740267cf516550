/*
 * Turns a building into a wrecking job and removes it when that job ends. StartWrecking hides the
 * building, finds or instantiates a WreckingSite child, and builds the stage list from the
 * building's data record. It then hands that list to the site. The site calls FinalizeWrecking
 * once every stage has completed, which sprays a currency reward at the building and destroys it
 * together with the site under it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WreckableBuilding : MonoBehaviour
{
    [SerializeField][RequiredData] protected WreckingSite wreckingSitePrefab;

    public void StartWrecking()
    {
        // The building is hidden at once by its renderers; the object stays active, so its
        // wrecking site, a child, can be tapped and timed.
        foreach (Renderer buildingRenderer in GetComponents<Renderer>())
        {
            buildingRenderer.enabled = false;
        }

        WreckingSite site = GetComponentInChildren<WreckingSite>();
        if (site == null)
        {
            site = CreateWreckingSite();
        }

        SVDataScript dataScript = GetComponent<SVDataScript>();
        string dataId = dataScript != null ? dataScript.ProtoInstanceName : string.Empty;

        IProtoMultiStageBuilding data = SVProtoDatabase.GetDataByTypeAndId<IProtoMultiStageBuilding>(dataId);

        // Only a time stage is added, taken from the site object itself; Setup runs before the
        // site activates it.
        List<WreckingStage> stages = new List<WreckingStage>();

        TimeWreckingStage timeStage = site.GetComponent<TimeWreckingStage>();
        timeStage.Setup(data);
        stages.Add(timeStage);

        site.StartWrecking(stages);
    }

    public void FinalizeWrecking()
    {
        SVUIManager.Instance.SprayDoobersForResource((string)SVProtoDatabase.GetSetting("SoftCostCurrency"), 200, 50, transform.position, 0.0f);
        Destroy(gameObject);
    }

    protected WreckingSite CreateWreckingSite()
    {
        GameObject go = Instantiate(wreckingSitePrefab.gameObject) as GameObject;
        
        if(go != null)
        {
            // Parenting the site to the building means Destroy in FinalizeWrecking removes the
            // site as well.
            go.transform.parent = transform;
            go.transform.position = transform.position;
            WreckingSite site = go.GetComponent<WreckingSite>();
            site.building = this;
            return site;
        }

        return null;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
