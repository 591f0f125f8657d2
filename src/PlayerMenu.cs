/*
 * Shows the equipped wand, princess and butterfly accessory on a menu model by activating one
 * object in each array and deactivating the rest. Start draws the current equipment from
 * EquipmentManager.
 */
using UnityEngine;

public class PlayerMenu : MonoBehaviour {
    public GameObject[] m_WandGameObj;
    public GameObject[] m_PrincessGameObj;
    public GameObject[] m_PrincessButterfly;
    public GameObject[] m_ButterflyFXs;
    public MecanimControl m_MecanimPrincess;

    // Use this for initialization
    void Start () {
        UpdateVisual();
    }

    /// <summary>
    /// Any argument left at -1 falls back to EquipmentManager's equipped index, so a preview can
    /// override one category. For example, UpdateVisual(i_Wand: 2) shows wand 2 with the equipped
    /// accessory and princess. Each index must be within its array.
    /// </summary>
    public void UpdateVisual(int i_Accessory = -1, int i_Princess = -1, int i_Wand = -1)
    {
        if (i_Accessory == -1)
        {
            i_Accessory = EquipmentManager.Instance.m_Equip_Accessory;
        }
        if (i_Princess == -1)
        {
            i_Princess = EquipmentManager.Instance.m_Equip_Princess;
        }
        if (i_Wand == -1)
        {
            i_Wand = EquipmentManager.Instance.m_Equip_Wand; 
        }

        Debug.Log("Update Visual : " + i_Accessory);
        foreach (GameObject wand in m_WandGameObj)
        {
            wand.SetActive(false);
        }
        m_WandGameObj[i_Wand].SetActive(true);

        foreach (GameObject princess in m_PrincessGameObj)
        {
            princess.SetActive(false);
        }
        m_PrincessGameObj[i_Princess].SetActive(true);

        // The accessory index selects both the butterfly object and its effect, so these two
        // arrays line up slot for slot.
        foreach (GameObject butterfly in m_PrincessButterfly)
        {
            butterfly.SetActive(false);
        }
        m_PrincessButterfly[i_Accessory].SetActive(true);

        foreach (GameObject butterflyFX in m_ButterflyFXs)
        {
            butterflyFX.SetActive(false);
        }
        m_ButterflyFXs[i_Accessory].SetActive(true);
    }
}
