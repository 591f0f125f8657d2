/*
 * A collectable key that takes the colour of the first slot the player does not yet hold, in the
 * order blue, red, yellow, green, purple. It then increments that slot's counter on the player and
 * swaps in the matching mesh.
 */
using UnityEngine;

public class Key : AbstractCollectable
{
    public enum KeyColor { Blue = 0, Red = 1, Yellow = 2, Green = 3, Purple = 4 }
    public MeshFilter oMeshFilter;
    public Mesh[] oMeshColor;
    public KeyColor mKeyColor;

    public Animation mAnimCollect;
    public GameObject m_FxKeyCollect;

    private bool bCollect = false;

    public override void DoCollect(int _value)
    {
        // bCollect makes every collect call after the first do nothing.
        if (!bCollect)
        {
            Debug.Log("play mi_pmp_crystal!!!");
            Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmp_crystal);
            
            // Example: with blue already held and red at zero, the key becomes red and
            // oMeshColor[1] is shown. If all five counters are nonzero, no counter or mesh
            // changes.
            if (Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue == 0)
            {
                mKeyColor = KeyColor.Blue;
                Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue++;
                oMeshFilter.mesh = oMeshColor[0];
            }
            else if (Singleton<LevelBuilder>.Instance.oPlayer.KeyRed == 0)
            {
                mKeyColor = KeyColor.Red;
                Singleton<LevelBuilder>.Instance.oPlayer.KeyRed++;
                oMeshFilter.mesh = oMeshColor[1];
            }
            else if (Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow == 0)
            {
                mKeyColor = KeyColor.Yellow;
                Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow++;
                oMeshFilter.mesh = oMeshColor[2];
                
                Singleton<TutorialManager>.Instance.OpenEnchanting();
            }
            else if (Singleton<LevelBuilder>.Instance.oPlayer.KeyGreen == 0)
            {
                mKeyColor = KeyColor.Green;
                Singleton<LevelBuilder>.Instance.oPlayer.KeyGreen++;
                oMeshFilter.mesh = oMeshColor[3];
            }
            else if (Singleton<LevelBuilder>.Instance.oPlayer.KeyPurple == 0)
            {
                mKeyColor = KeyColor.Purple;
                Singleton<LevelBuilder>.Instance.oPlayer.KeyPurple++;
                oMeshFilter.mesh = oMeshColor[4];
            }

            // The collider is removed at once, while the object may still live on to play its
            // collect animation.
            Destroy(collider); 
       
            // With an animation, the object stays to show the effect; without one it is destroyed
            // immediately.
            if (mAnimCollect != null){
                m_FxKeyCollect.SetActive(true);
                mAnimCollect.Play();
            }
            else{
                Destroy(gameObject); 
            }
            bCollect = true;
        }
    }
}
