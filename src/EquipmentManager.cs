/*
 * Tracks which accessory, wand and princess slot is equipped, and writes gold and the equip,
 * purchase and unlock flags into ProgressionManager.Instance.SaveGameInfo. Start reads the save:
 * GetCurrentlyEquip scans four slots per category to find the equipped index, then gold is loaded
 * into the backing field. DoEquip, DoUnlock, IsPurchase and IsUnlock all read or write the save
 * arrays by slot index. The save info must be loaded before any of them runs, and each category
 * array needs at least four entries for the loops.
 */
using UnityEngine;

public class EquipmentManager : Singleton<EquipmentManager> {
    /// <summary>
    /// Price and value arrays are public, so Unity serializes them and they are filled in the
    /// inspector.
    /// </summary>
    public int[] mPriceAccessory;
    public int[] mPriceWand;
    public int[] mPricePrincess;
    public int[] mValueAccessory;
    public int[] mValueWand;
    public int[] mValuePrincess;

    /// <summary>
    /// Equipped slot indices are hidden from the inspector because Start and DoEquip set them. They
    /// stay at 0 if no slot in the save is flagged as equipped.
    /// </summary>
    [HideInInspector]
    public int m_Equip_Accessory;
    [HideInInspector]
    public int m_Equip_Wand;
    [HideInInspector]
    public int m_Equip_Princess;

    public enum equipmentType
    {
        Accessory,
        Wand,
        Princess,
    };

    private int m_Gold;
    /// <summary>
    /// Setting Gold writes through to the save info, so the saved count follows every change.
    /// Reading it never touches the save.
    /// </summary>
    public int Gold 
    {
        get 
        {
            return m_Gold;
        }
        set 
        {
            m_Gold = value;
            ProgressionManager.Instance.SaveGameInfo.m_NbGold = m_Gold;
        }
    }
        
	// Use this for initialization
	void Start () 
    {
        GetCurrentlyEquip();
        // Gold is loaded into m_Gold directly, not through the Gold setter, so the value just read
        // is not written back to the save.
        m_Gold = ProgressionManager.Instance.SaveGameInfo.m_NbGold;
	}
	
    void GetCurrentlyEquip()
    {
        // Four slots are scanned in each category. If several slots are flagged equipped, the
        // highest index wins: flags on slots 1 and 3 leave the index at 3.
        for (int i = 0; i < 4; i++)
        {
            if(ProgressionManager.Instance.SaveGameInfo.m_Accessory[i].m_Equip)
            {
                m_Equip_Accessory = i;
            }
            if(ProgressionManager.Instance.SaveGameInfo.m_Wand[i].m_Equip)
            {
                m_Equip_Wand = i;
            }
            if(ProgressionManager.Instance.SaveGameInfo.m_Princess[i].m_Equip)
            {
                m_Equip_Princess = i;
            }   
        }
    }

    /// <summary>
    /// Makes currentEquip the only equipped slot of the given category. Each of the four slots has
    /// its equip flag set or cleared, and the chosen slot is also marked purchased. A currentEquip
    /// outside 0–3 clears every slot's equip flag but leaves the m_Equip_ index unchanged.
    /// </summary>
    public void DoEquip(equipmentType oType, int currentEquip)
    {
        for(int i= 0; i < 4; i++)
        {
            switch(oType)
            {
                case equipmentType.Accessory:
                    if(i == currentEquip)
                    {
                        m_Equip_Accessory = i;
                        ProgressionManager.Instance.SaveGameInfo.m_Accessory[i].m_Equip = true;
                        ProgressionManager.Instance.SaveGameInfo.m_Accessory[i].m_Purchase = true;
                    }
                    else
                    {
                        ProgressionManager.Instance.SaveGameInfo.m_Accessory[i].m_Equip = false;    
                    }
                break;

                case equipmentType.Wand:
                    if(i == currentEquip)
                    {
                        m_Equip_Wand = i;
                        ProgressionManager.Instance.SaveGameInfo.m_Wand[i].m_Equip = true;
                        ProgressionManager.Instance.SaveGameInfo.m_Wand[i].m_Purchase = true;
                    }
                    else
                    {
                        ProgressionManager.Instance.SaveGameInfo.m_Wand[i].m_Equip = false;
                    }
                break;
                case equipmentType.Princess:
                    if(i == currentEquip)
                    {
                        m_Equip_Princess = i;
                        ProgressionManager.Instance.SaveGameInfo.m_Princess[i].m_Equip = true;
                        ProgressionManager.Instance.SaveGameInfo.m_Princess[i].m_Purchase = true;
                    }
                    else
                    {
                        ProgressionManager.Instance.SaveGameInfo.m_Princess[i].m_Equip = false;
                    }
                break;
            }
        }
                    
    }

    /// <summary>
    /// For accessories and wands this returns the slot's purchase flag. Princess slots always
    /// report true without reading the save.
    /// </summary>
    public bool IsPurchase(equipmentType oType, int currentEquip)
    {
        bool b_Purchased = false;
        switch(oType)
        {
            case equipmentType.Accessory:
                if(ProgressionManager.Instance.SaveGameInfo.m_Accessory[currentEquip].m_Purchase)
            {
                    b_Purchased = true;
            }
            break;

            case equipmentType.Wand:
                if(ProgressionManager.Instance.SaveGameInfo.m_Wand[currentEquip].m_Purchase)
            {
                    b_Purchased = true;
            }
            break;
            case equipmentType.Princess:
                b_Purchased = true;
            break;
        }
        return b_Purchased;
    }

    /// <summary>
    /// Follows the same pattern as IsPurchase but reads the unlock flag; princesses always count as
    /// unlocked.
    /// </summary>
    public bool IsUnlock(equipmentType oType, int currentEquip)
    {
        bool b_Purchased = false;
        switch(oType)
        {
            case equipmentType.Accessory:
                if(ProgressionManager.Instance.SaveGameInfo.m_Accessory[currentEquip].m_Unlock)
            {
                    b_Purchased = true;
            }
            break;

            case equipmentType.Wand:
                if(ProgressionManager.Instance.SaveGameInfo.m_Wand[currentEquip].m_Unlock)
            {
                    b_Purchased = true;
            }
            break;
            case equipmentType.Princess:
                b_Purchased = true;
            break;
        }
        return b_Purchased;
    }

    /// <summary>
    /// Sets only the unlock flag and does not equip or purchase. Unlike IsUnlock, the princess case
    /// writes to the save.
    /// </summary>
    public void DoUnlock(equipmentType oType, int currentEquip)
    {
        switch(oType)
        {
            case equipmentType.Accessory:
                ProgressionManager.Instance.SaveGameInfo.m_Accessory[currentEquip].m_Unlock = true;

            break;

            case equipmentType.Wand:
                ProgressionManager.Instance.SaveGameInfo.m_Wand[currentEquip].m_Unlock = true;
            break;
            case equipmentType.Princess:
                ProgressionManager.Instance.SaveGameInfo.m_Princess[currentEquip].m_Unlock = true;
            break;
        }
    }
}
