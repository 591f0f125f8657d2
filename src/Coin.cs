/*
 * Credits gold for a spawned coin once. The scaled amount goes to the level total and to total
 * gold, the HUD updates, and the coin animates and then destroys itself after three seconds.
 */
using UnityEngine;

public class Coin : AbstractCollectable
{
    public Animation mAnimCollect;
    private bool bCollect;
    public UILabel m_Amount;

    public float mMultiplier = 1.0f;

    public override void DoCollect(int _value)
    {
        if (!bCollect)
        {
            // The cast truncates toward zero: 23 at the chest multiplier of 5 gives 115, and 7 at
            // 1.5 gives 10.
            int mAbsoluteAmount = (int)(_value * mMultiplier);

            Singleton<LevelBuilder>.Instance.mCoinThisLevel += mAbsoluteAmount;
            Singleton<EquipmentManager>.Instance.Gold += mAbsoluteAmount;

            //Prepare text mesh
            m_Amount.text = mAbsoluteAmount.ToString();
            m_Amount.transform.parent.GetComponent<FaceCamera>().LookAtCamera();

            Singleton<GameplayManager>.Instance.Hud.SetGold();
            Singleton<GameplayManager>.Instance.Hud.oCollectCoin.Play();

            // Removing the collider and setting bCollect make any repeat call do nothing.
            Destroy(collider);
            mAnimCollect.Play();
            bCollect = true;
			Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_gold);
            Invoke("DestroyMe", 3.0f);
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
