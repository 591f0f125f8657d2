/*
 * Handles a breakable fern or chest. The first interaction removes the collider, plays effects,
 * animation and sound, and 0.2 seconds later DropGood spawns the item named by oContain just above
 * it. A coin or key is collected as soon as it spawns, and a chest shows and then hides its gold
 * mesh.
 */
using UnityEngine;

public class Breakable : InteractiveObject {

	public enum Contain
	{
		key,
		potion,
		coin,
		attackUp,
		none
	}

	public Animation oAnim;
	/// <summary>
	/// Set on the first interaction, so any later call does nothing.
	/// </summary>
	private bool bInterract = false;
	public Contain oContain = Contain.none;
	public GameObject oActiveFx;
	public GameObject oGold;

	public override void DoInteraction()
	{
		if (!bInterract)
		{
			bInterract = true;
            // Invoke finds DropGood by its name, so the method must keep that name. Destroying the
            // collider stops further interaction.
            Invoke("DropGood", 0.2f);
		    Destroy (collider);

		    if (!ShaderManager.Instance.bLowMode && oActiveFx != null)
		    {
                oActiveFx.SetActive(true);
		    }

		    if (m_Type == Type.breakable)
		    {
			    oAnim.Play("objFlowers_Enchanted");
                Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_fern);
		    }
		    else if(m_Type == Type.chest)
		    {
                oAnim.Play();
                if (oContain == Contain.coin && oGold != null)
                {
                    oGold.SetActive(true);
                }
				Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_chest);
			}
		}
	}

    public void DropGood()
    {
        if (oContain != Contain.none)
		{
			GameObject oCollectable = null;
			switch(oContain)
			{
				case Contain.coin :
				// The int overload of Random.Range leaves out the maximum, so the amount falls in
				// [m_GoldMin, m_GoldMax). The tiers only pick the prefab: 12 gives CoinLow, 20
				// gives CoinMedium and 40 gives CoinHigh.
				int mCoinAmount = Random.Range(Singleton<LevelBuilder>.Instance.Info.m_GoldMin,Singleton<LevelBuilder>.Instance.Info.m_GoldMax);
                if (mCoinAmount < 15)
				{
					oCollectable = Instantiate(Resources.Load("Collectable/CoinLow")) as GameObject;
				}
                else if (mCoinAmount < 35)
				{
					oCollectable = Instantiate(Resources.Load("Collectable/CoinMedium")) as GameObject;
				}
				else
				{
					oCollectable = Instantiate(Resources.Load("Collectable/CoinHigh")) as GameObject;
				}
				// A chest sets the multiplier to 5 before collection, so an amount of 20 credits
				// 100 gold. HideGold runs 1.25 s after this drop.
				if (m_Type == Type.chest) 
				{
					Invoke("HideGold", 1.25f);
					oCollectable.GetComponent<Coin>().mMultiplier = 5.0f;
				}
                oCollectable.GetComponent<Coin>().DoCollect(mCoinAmount);
                Invoke("playFind", 0.5f);
				break;
				
				case Contain.key : 
				oCollectable = Instantiate(Resources.Load("Collectable/Key")) as GameObject;
				oCollectable.GetComponent<Key>().DoCollect(0);
                Invoke("playFind", 0.5f);
				break;
				
				// The potion is placed here but not collected.
				case Contain.potion : 
				oCollectable = Instantiate(Resources.Load("Collectable/HpPotion")) as GameObject;
                Invoke("playFind", 0.5f);
				break;
				
				case Contain.attackUp : 
				break;
			}
			if (oCollectable != null)
			{
				// Room parents each breakable to the room transform, so this puts the item under
				// the room's parent, 0.25 above the breakable.
				oCollectable.transform.parent = _transform.parent.parent;
				Vector3 oCollectPosition = _transform.position;
				oCollectPosition.y += 0.25f;
				oCollectable.transform.position = oCollectPosition;
			}
		}
    }

    /// <summary>
    /// Plays the find sound at this object and stops the sing sound on the player.
    /// </summary>
    void playFind()
    {
		Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_find,gameObject);
		Singleton<FabricManager>.Instance.StopSFX_3D(FabricManagerID.SoundEvent.pr_pmp_sing,Singleton<LevelBuilder>.Instance.oPlayer.gameObject);
    }

    void HideGold()
    {
        if (oContain == Contain.coin && oGold != null)
        {
            oGold.SetActive(false);
        }
    }
}
