/********************************************************************/
using UnityEngine;

/****************************************** CLASS           */
/// <summary>
/// Class that contains all the identifiers of the FabricManager.
/// \ingroup FabricManager
/// </summary>
public class FabricManagerID
{
    /// <summary>
    /// The enumeration containing all the prefabs holding the sound events - Unity's prefabs.
    /// </summary>
    public enum SoundPrefab
    {
        /// <summary>
        /// \brief MUSIC_GAME { \c Type:BackgroundMusic }
        /// </summary>
        MUSIC_GAME = 0,

        /// <summary>
        /// Values are explicit and sparse, so inserting an entry does not shift the numbers of the
        /// others.
        /// </summary>
        SFX_GAME = 3,
        SFX_UI = 4,


        /// <summary>
        /// NONE sits at 1000, away from real prefab numbers.
        /// </summary>
        NONE = 1000,
    }

    /// <summary>
    /// The enumeration containing all the sound groups.
    /// </summary>
    public enum Group
    {
        GAME_GROUP = 0,//"Game"

        NONE = 1,
    }

    /// <summary>
    /// The enumeration containing all the sound events.
    /// </summary>
    public enum SoundEvent
    {
        /// <summary>
        /// Event numbers are explicit, out of order and sparse. A new event must take an unused
        /// value, because a repeated number would make two names compare equal.
        /// </summary>
        sfx_BtnClick = 0,

        _UnSet_ = 3,

        mus_pmk_title = 6,
        mus_pmk_roam = 4,

        stng_pmk_death = 8,
        stng_pmk_level = 9,
        stng_pmk_roam = 10,
        stng_pmk_spoted = 11,

        pl_pmk_horse_move = 16,
        pl_pmk_horse_idle = 15,
        pl_pmk_hit = 14,
        pl_pmk_hurt = 17,
        pl_pmk_miss = 18,
        pl_pmk_sword = 19,

        UI_pmk_btn_clic = 20,
        UI_pmk_cust_armor = 21,
        UI_pmk_cust_locked = 22,
        UI_pmk_cust_rider = 23,
        UI_pmk_cust_shield = 24,
        UI_pmk_cust_sword = 25,
        UI_pmk_health = 26,
        UI_pmk_popup_in = 27,
        UI_pmk_popup_out = 28,
        UI_pmk_purchase = 29,
        UI_pmk_rs_buttons = 30,
        UI_pmk_rs_frames = 31,
        UI_pmk_rs_items = 32,
        UI_pmk_rs_succes = 33,
        UI_pmk_rs_tally = 34,
        UI_pmk_rs_title = 35,

        //Princess Sounds
        pr_pmp_cast = 82,
        pr_pmp_sing = 81,
        pr_pmp_wand = 88,
        pr_pmp_steps = 80,
        pr_pmp_find = 84,
        pr_pmp_succed = 83,
        pr_pmp_laugh = 87,

        //Horse Sounds
        peg_pmp_step = 92,
        pl_pmp_horse_wings = 74,
        pl_pmp_horse_idle = 85,

        //Background Sounds
        mi_pmk_ambiance = 49,
        mi_pmk_chest = 50,
        mi_pmk_door_open = 51,
        mi_pmk_doorLocked = 52,
        mi_pmk_fern = 53,
        mi_pmk_gold = 54,
        mi_pmk_health = 55,
        mi_pmk_magic = 56,
        mi_pmk_key = 64,

        //Pump Sounds
        mi_pmp_magic = 68,
        mi_pmp_gate = 89,
        mi_pmp_elexir = 79,
        mi_pmp_crystal = 78,
        mi_pmp_final_sequence = 67,

        //Pump Mini Game Gem Sounds
        mi_pmp_mg_gem01 = 69,
        mi_pmp_mg_gem02 = 70,
        mi_pmp_mg_gem03 = 71,
        mi_pmp_mg_gem04 = 72,
        mi_pmp_mg_gem05 = 73,

        //State Game Sounds
        stng_pmk_complete = 66,
        stng_pmp_complete = 86,
        stng_pmp_mg_fail = 75,
        stng_pmp_mg_start = 76,
        stng_pmp_mg_win = 77,
        stng_pmp_mg_seq01 = 93,
        stng_pmp_mg_seq02 = 94,
        stng_pmp_mg_seq03 = 95,
        stng_pmp_mg_seq04 = 96,
        stng_pmp_mg_seq05 = 97,

        //UI Pump Sounds
        UI_pmp_mg_in = 90,
        UI_pmp_mg_out = 91,
        peg_pmp_wings = 98,


        /// <summary>
        /// NONE uses 1000, the same value as SoundPrefab.NONE, well above every real event number.
        /// </summary>
        NONE = 1000,
    }
}
/****************************************** CLASS           */
/*******************************************************************/
