/*
 * Gates a doorway behind a crystal count and a list of Enchantable objects. CanInteract passes
 * only when the player's crystal total reaches mNeededCrystal and every listed Enchantable reports
 * bIsEnchanted. DoInteraction then spends keys, plays the opening animation and turns off both
 * colliders. It also freezes play and input, and NotPause lifts that freeze one second later. A
 * refused attempt instead shows a two-second marker telling whether crystals or enchantments are
 * lacking, while boss doors open only through OpenBossDoor, after which one interaction ends the
 * game.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : InteractiveObject
{
    /// <summary>
    /// Boss doors never run the key and animation path in DoInteraction; they only end the game
    /// once OpenBossDoor has set bOpen.
    /// </summary>
    public bool bBossDoor = false;
    public bool bReverseDoor = false;
    public GameObject oKeyFx;
    public int m_SegmentDoor;
    public GameObject oRigidDoor;
    public FaceCamera m_KeyScript;
    /// <summary>
    /// Set when the door opens and never cleared in this class, so a normal door opens at most
    /// once.
    /// </summary>
    bool bOpen = false;
    bool bCallPopupOpen = false;

    //List of Princess
    public List<Enchantable> oEnchantable;

    public FaceCamera oFaceCamera;
    public GameObject oTreeMissing;
    public GameObject oCrystalMissing_1;
    public GameObject oCrystalMissing_2;
    public GameObject oCrystalMissing_3;
    public GameObject oCrystalMissing_4;
    public GameObject oCrystalMissing_5;

    /// <summary>
    /// Shifts the trigger box sideways to x = -5 or 5, keeping y and z; the collider must be a
    /// BoxCollider, otherwise the as-cast yields null and the assignment throws.
    /// </summary>
    public void MoveCollider()
    {
        BoxCollider collider = this.collider as BoxCollider;

        if (bReverseDoor)
        {
        collider.center = new Vector3(-5, collider.center.y, collider.center.z);
        }

        else
        {
        collider.center = new Vector3(5, collider.center.y, collider.center.z);
        }
    }

    public override bool CanInteract()
    {
        bool bCan = false;

        if (Singleton<LevelBuilder>.Instance.oPlayer.getCrystalTotal() >= mNeededCrystal)
        {
            bCan = true;
        }

        // An empty oEnchantable list leaves the crystal count as the only condition.
        foreach (Enchantable ench in oEnchantable)
        {
            if (!ench.bIsEnchanted)
                bCan = false;
        }

        return bCan;
    }

    public override void DoInteraction()
    {

        if (!bBossDoor)
        {
            if (CanInteract() && !bOpen)
            {
                bOpen = true;

                // Spends one key of each of the first mNeededCrystal colours in the order Blue,
                // Red, Yellow, Green, Purple; for 3 that is Blue, Red and Yellow, and values
                // outside 1 to 5 spend nothing.
                switch (mNeededCrystal)
                {
                    case 1:
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue -= 1;
                        break;

                    case 2:
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyRed -= 1;
                        break;

                    case 3:
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyRed -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow -= 1;
                        break;

                    case 4:
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyRed -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyGreen -= 1;
                        break;

                    case 5:
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyBlue -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyRed -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyYellow -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyGreen -= 1;
                        Singleton<LevelBuilder>.Instance.oPlayer.KeyPurple -= 1;
                        break;

                }


                oRigidDoor.GetComponent<Animation>().Play();

                // Both the door body's collider and this trigger's collider are turned off, so
                // nothing blocks the doorway and this trigger stops registering contacts.
                oRigidDoor.collider.enabled = false;
                collider.enabled = false;

                //son
                Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_door_open);




                // Play and input stay frozen until NotPause runs one second later; only NotPause
                // undoes the freeze.
                Singleton<GameplayManager>.Instance.IsGamePaused = true;

                Singleton<InputManager>.Instance.DetectionEnable = false;

                Invoke("NotPause", 1.0f);

                CameraController.Instance.ForceZoom(1f);

                Singleton<FabricManager>.Instance.PlaySFX_3D(FabricManagerID.SoundEvent.pr_pmp_laugh, Singleton<LevelBuilder>.Instance.oPlayer.gameObject);
                Singleton<FabricManager>.Instance.StopSFX_3D(FabricManagerID.SoundEvent.pr_pmp_sing, Singleton<LevelBuilder>.Instance.oPlayer.gameObject);
            }
            else if (!bOpen)
            {
                //turn on the bad key activation

                if (!oKeyFx.activeSelf)
                {
                    // While the marker is still showing, repeated attempts only replay the locked
                    // sound; otherwise any pending hide is cancelled before a fresh two-second one
                    // is scheduled.
                    CancelInvoke("StopKeyAnim");
                    oKeyFx.SetActive(true);
                    Invoke("StopKeyAnim", 2.0f);


                    // Every marker is cleared first so a previous display never carries over into
                    // this one.
                    oTreeMissing.SetActive(false);
                    oCrystalMissing_1.SetActive(false);
                    oCrystalMissing_2.SetActive(false);
                    oCrystalMissing_3.SetActive(false);
                    oCrystalMissing_4.SetActive(false);
                    oCrystalMissing_5.SetActive(false);

                    oFaceCamera.LookAtCamera();

                    // Reaching here with enough crystals means some entry in oEnchantable is still
                    // unenchanted, so the tree marker is shown instead of crystal markers.
                    if (Singleton<LevelBuilder>.Instance.oPlayer.getCrystalTotal() >= mNeededCrystal)
                    {
                        oTreeMissing.SetActive(true);
                    }
                    else
                    {
                        // Shows as many crystal markers as mNeededCrystal, e.g. 2 shows markers 1
                        // and 2; any other value shows none.
                        switch (mNeededCrystal)
                        {
                            case 1:
                                oCrystalMissing_1.SetActive(true);

                                break;

                            case 2:
                                oCrystalMissing_1.SetActive(true);
                                oCrystalMissing_2.SetActive(true);

                                break;

                            case 3:
                                oCrystalMissing_1.SetActive(true);
                                oCrystalMissing_2.SetActive(true);
                                oCrystalMissing_3.SetActive(true);
                                break;

                            case 4: oCrystalMissing_1.SetActive(true);
                                oCrystalMissing_2.SetActive(true);
                                oCrystalMissing_3.SetActive(true);
                                oCrystalMissing_4.SetActive(true);
                                break;

                            case 5:
                                oCrystalMissing_1.SetActive(true);
                                oCrystalMissing_2.SetActive(true);
                                oCrystalMissing_3.SetActive(true);
                                oCrystalMissing_4.SetActive(true);
                                oCrystalMissing_5.SetActive(true);
                                break;

                        }
                    }
                }

                //son
                Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmk_doorLocked);
            }
        }
        else if (bOpen && !bCallPopupOpen)
        {
            // Only boss doors reach this; bCallPopupOpen makes later interactions do nothing until
            // OpenBossDoor resets it.
            Singleton<GameplayManager>.Instance.doEndGame(true);
            bCallPopupOpen = true;
        }
    }

    void StopKeyAnim()
    {
        oKeyFx.SetActive(false);
    }

    void OpenDoorTuto()
    {
    }
    /// <summary>
    /// Lifts the freeze set when the door opened and hides the player's m_FloorInteract object.
    /// </summary>
    void NotPause()
    {
        Singleton<InputManager>.Instance.DetectionEnable = true;
        Singleton<GameplayManager>.Instance.IsGamePaused = false;
        Invoke("OpenDoorTuto", 2.0f);

        //deactivate tuto action
        Singleton<LevelBuilder>.Instance.oPlayer.m_FloorInteract.SetActive(false);
    }

    /// <summary>
    /// Opens a boss door from outside and arms the single doEndGame call in DoInteraction; reversed
    /// doors play the Doors_OpenINV clip instead of the default one. Unlike a normal opening, the
    /// colliders stay enabled and no keys are spent.
    /// </summary>
    public void OpenBossDoor()
    {
        bOpen = true;
        bCallPopupOpen = false;

        if (!bReverseDoor)
            oRigidDoor.GetComponent<Animation>().Play();
        else
        {
            oRigidDoor.GetComponent<Animation>().Play("Doors_OpenINV");
        }
        Singleton<FabricManager>.Instance.PlaySFX_2D(FabricManagerID.SoundEvent.mi_pmp_gate);

    }
}
