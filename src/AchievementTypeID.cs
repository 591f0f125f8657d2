/********************************************************************/
using UnityEngine;

/****************************************** CLASSES AND STRUCTURES **/
public class AchievementTypeID
{
    /*! Achievement type identifiers.
     */
    /****************************************** TYPEDEFS        */

    public enum ID
    {
        /// <summary>
        /// NONE is zero, so a default-initialised ID field reads as no achievement type.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// The two type values are 2 and 3, so value 1 is unassigned and the types do not follow on
        /// from NONE.
        /// </summary>
        Type_01 = 2,
        Type_02 = 3,
    }
    /*******************/
}
/****************************************** CLASSES AND STRUCTURES **/
/*******************************************************************/
