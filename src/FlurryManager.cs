using UnityEngine;

/// <summary>
/// Analytics. The Flurry service is not linked here, so each event is printed.
/// </summary>
public class FlurryManager : Singleton<FlurryManager>
{
    public string s_LEVEL_QUIT = "Level_Quit_";
    public string s_LEVEL_COMPLETE = "Level_Complete_";
    public string s_LEVEL_FAILED = "Level_Failed_";
    public string s_SHOP_VISIT = "Shop_Visit";
    public string s_PURCHASE_ACCESSORY = "Purchase_Accessory_";
    public string s_PURCHASE_WAND = "Purchase_Wand_";
    public string s_PURCHASE_PRINCESS = "Purchase_Princess_";

    public void LogEvent(string i_Event)
    {
        Debug.Log("[Flurry] " + i_Event);
    }
}
