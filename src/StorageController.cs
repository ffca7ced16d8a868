/*
 * Binds a storage's building to the shared building controller; the research link closes the
 * popup.
 */
using UnityEngine;

public class StorageController : BuildingTypeController
{
    public void RegisterSource(RWStorage s)
    {
        building = s.building;
        specificBuilding = s;
    }

    public void OnResearchLink()
    {
        Close();
    }
}
