/*
 * Holds one layer index and exactly one state value.
 */
using UnityEngine;

public class envDoorsFairies_Controller
{
	public enum LayerIndex 
	{
		Base_Layer = 0,
	}

	public enum Base_Layer 
	{
		envDoorsFairiesON = 1129075817,
	}
}
