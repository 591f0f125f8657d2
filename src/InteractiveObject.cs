/*
 * Base for objects the knight can interact with. Subclasses override DoInteraction,
 * InteractionImpossible and CanInteract. Range checks compare squared distance with a value cached
 * in Awake.
 */
using UnityEngine;

public class InteractiveObject : AbstractObject {
	public enum Type { door=2, breakable, chest, enchantable }
	
	public int mNeededCrystal;
	public Type m_Type;
	/// <summary>
	/// Squared once in Awake, so changing m_InteractRange later does not change IsInRange.
	/// </summary>
	private float m_InteractRangeSqr;
	public float m_InteractionTime = 1.0f;
	
	public float m_InteractRange = 0.5f;
	public float InteractRangeSqr { get { return m_InteractRangeSqr; } }
	
	public bool IsInRange(Vector3 i_position) {			
		return (i_position - _transform.position).sqrMagnitude <= InteractRangeSqr;
	}
	
	public virtual void Awake() {
		m_InteractRangeSqr = m_InteractRange * m_InteractRange;
	}
	
	public virtual void DoInteraction() { }
	public virtual void InteractionImpossible() { }
	
	public virtual bool CanInteract() {
		return true;
	}
	void OnDrawGizmos()
    {
        if(_transform !=null)
            Gizmos.DrawWireSphere(_transform.position, m_InteractRange);
    }
}
