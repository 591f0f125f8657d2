/*
 * Heals the player when collected and caps health at m_MaxHP, then removes the pickup through its
 * Potion_Out animation or by destroying it outright. bCollect makes repeat collection calls do
 * nothing.
 */
using UnityEngine;

public class HpPotion : AbstractCollectable
{
    public int m_HpValue = 5;

    public Animation mAnimCollect;

    bool bCollect = false;
    public override void DoCollect(int _value)
    {
        if (!bCollect)
        {
            LevelBuilder.Instance.oPlayer.m_HP += m_HpValue;
            if(LevelBuilder.Instance.oPlayer.m_HP > LevelBuilder.Instance.oPlayer.m_MaxHP)
            {
                LevelBuilder.Instance.oPlayer.m_HP = LevelBuilder.Instance.oPlayer.m_MaxHP;
            }
            // The collider is removed first so the pickup stops colliding while its exit animation
            // plays.
            Destroy(collider);
            if (mAnimCollect != null)
            {
                mAnimCollect.Play("Potion_Out");
            }else
            {
                Destroy(gameObject);
            }
            bCollect = true;
            FabricManager.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmp_elexir);
        }
    }
}
