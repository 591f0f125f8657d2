/*
 * Gives one layer index and two states, the light and its disabled form.
 */
using UnityEngine;

public class objTree_GlowingLight_Controller
{
	public enum LayerIndex 
	{
		Base_Layer = 0,
	}

	public enum Base_Layer 
	{
		objTree_GlowingLight = 1771934015,
		objTree_GlowingLight_Disabled = -535905321,
	}
}
