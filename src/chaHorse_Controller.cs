/*
 * Maps the single layer index and each named base-layer state to a fixed integer value.
 */
using UnityEngine;

public class chaHorse_Controller
{
	public enum LayerIndex 
	{
		Base_Layer = 0,
	}

	public enum Base_Layer 
	{
		/// <summary>
		/// Idle, Menu_Idle and Brake carry the same values as the knight's entries.
		/// </summary>
		Idle = 1432961145,
		Movement = -409901381,
		Menu_Idle = -887051475,
		Brake = 1387224333,
		Menu_IN = -1568465282,
		Menu_OUT = -1533013395,
	}
}
