/*
 * Gives one layer index and two state values, an IN and an OUT.
 */
using UnityEngine;

public class psAirCurrentTEST_Controller
{
	public enum LayerIndex 
	{
		Base_Layer = 0,
	}

	public enum Base_Layer 
	{
		MECpsAirCurrentIN = -1598882841,
		MECpsAirCurrentOUT = 762382440,
	}
}
