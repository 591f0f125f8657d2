/*
 * Plays a charge effect stretched to a requested duration by setting the speed of every animation
 * state on this object and its children.
 */
using UnityEngine;

public class JoustingTimeAdjust : MonoBehaviour
{
    public GameObject[] m_Waves;

    private Animation oAnim;
    private Animation[] oAnims;

    private float mSpeed = 1.0f;

	void Awake () 
    {
        this.oAnim = gameObject.GetComponent<Animation>();
        this.oAnims = gameObject.GetComponentsInChildren<Animation>();
	}

    public void StartCharge(float _Lenght)
    {
        this.oAnim.Play("fxJoustingCharge");

        // Speed is the clip length divided by the duration: a 2 second clip spread over 4 seconds
        // plays at 0.5.
        this.mSpeed = this.oAnim.clip.length / _Lenght;

        foreach (var _anim in this.oAnims)
        {
            foreach (AnimationState item in _anim)
            {
                item.speed = this.mSpeed;
            }
        }
    }

    public void CancelCharge()
    {
        this.oAnim.Play("fxJoustingCancel");
    }
}
