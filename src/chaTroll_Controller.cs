/*
 * Lists the single layer and its states, where shared names such as Idle and Death reuse values
 * seen elsewhere.
 */
using UnityEngine;

public class chaTroll_Controller
{
	public enum LayerIndex 
	{
		Base_Layer = 0,
	}

	public enum Base_Layer 
	{
		Idle = 1432961145,
		Walk = 81563449,
		Run = -827840423,
		Hurt = 1321267574,
		Death = -1546996312,
		Attack = 1130333774,
		HurtCharged = -1255603143,
	}
}
