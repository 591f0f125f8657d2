/*
 * Spawns feedback and effect prefabs for gameplay events and keeps a list of the live Feedback
 * components so they can be destroyed later. addFeedback picks a prefab by FeedbackType, parents
 * the instance under the parent of the given transform, registers its Feedback component and then
 * calls its init. removeFeedback drops a registered entry and destroys its object. Start must run
 * before addFeedback, because Start creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class that manages the feedback in the game.
/// \extends Singleton
/// </summary>
public class FeedbackManager : Singleton<FeedbackManager>
{
    /// <summary>
    /// The different types of feedback
    /// </summary>
	public enum FeedbackType
	{
        block,
        positive,
        negative,
        IceKill,
        RockKill,
        StormKill,
        FireKill,
        DefaultKill,
        Vanish,
        ChargeHit
	}

	/// <summary>
	/// Created in Start, this list holds every Feedback that has been added and not yet removed.
	/// </summary>
	List<Feedback> m_ListFeedback;

	public GameObject oFeedback;
	public GameObject oFeedback_Pos;
	public GameObject oFeedback_Neg;

    // Death Feedbacks
    public GameObject oDeath_Ice;
    public GameObject oDeath_Rock;
    public GameObject oDeath_Storm;
    public GameObject oDeath_Fire;
	public GameObject oDeath_Default;
	public GameObject oVanishFx;
	public GameObject oChargeHitFx;

    /// <summary>
    /// Init this instance.
    /// </summary>
	void Start()
	{
		m_ListFeedback = new List<Feedback>();
	}

    /// <summary>
    /// Adds the feedback with the position, the type of the Feedback, and the text.
    /// </summary>
    /// <param name="_tr">Tr.</param>
    /// <param name="_type">Type.</param>
    /// <param name="_Text">Text.</param>
	public void addFeedback(Transform _tr, FeedbackType _type, string _Text)
	{
		GameObject feedbackItem;
		// Each type maps to its own prefab. Block, and any value not listed, falls back to
		// oFeedback.
		switch(_type)
		{
		case FeedbackType.IceKill:
			feedbackItem = Instantiate(oDeath_Ice) as GameObject;
			break;
		case FeedbackType.RockKill:
			feedbackItem = Instantiate(oDeath_Rock) as GameObject;
			break;
		case FeedbackType.StormKill:
			feedbackItem = Instantiate(oDeath_Storm) as GameObject;
			break;
		case FeedbackType.FireKill:
			feedbackItem = Instantiate(oDeath_Fire) as GameObject;
			break;
	    case FeedbackType.DefaultKill:
			feedbackItem = Instantiate(oDeath_Default) as GameObject;
			break;
		
		
		case FeedbackType.negative:
			feedbackItem = Instantiate(oFeedback_Neg) as GameObject;
			break;
		
		case FeedbackType.positive:
			feedbackItem = Instantiate(oFeedback_Pos) as GameObject;
			break;
		case FeedbackType.block:
			feedbackItem = Instantiate(oFeedback) as GameObject;
			break;
		
		case FeedbackType.Vanish:
			feedbackItem = Instantiate(oVanishFx) as GameObject;
			break;

		case FeedbackType.ChargeHit:
			feedbackItem = Instantiate(oChargeHitFx) as GameObject;
			break;
		
		default:feedbackItem = Instantiate(oFeedback) as GameObject;
			break;
		}

		// The new object becomes a sibling of _tr rather than its child.
		feedbackItem.transform.parent = _tr.parent;

		// The prefab must carry a Feedback component. It is added to the list before init, so it
		// is already registered while init runs.
		Feedback script = feedbackItem.GetComponent<Feedback>();
		m_ListFeedback.Add(script);
		script.init(_tr, _type, _Text);
	}

	public void removeFeedback(Feedback _feedback)
	{
		// Entries are matched by reference. The object is destroyed only when a match is found, so
		// a Feedback that was never registered is left alive.
		for(int i = 0;i < m_ListFeedback.Count; i++)
		{
			if(m_ListFeedback[i] == _feedback)
			{
				m_ListFeedback.RemoveRange(i,1);
				Destroy(_feedback.gameObject);
			}
		}
	}
}
