/*
 * Numbers mission types, with NONE at zero and the types starting at two.
 */
using UnityEngine;

public class MissionTypeID
{
	public enum ID
	{
		NONE = 0,
		Type_01 = 2,
		Type_02 = 3
	};
}
