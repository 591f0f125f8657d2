/*
 * Enemy tests that enter the first level with seed 3 and assemble enemies by hand: an ogre that
 * stays inactive until the player steps closer, then hits once, dies and plays the gate sound; the
 * count of enemies that have spotted the player; a jousting knight's charge; and a rider that
 * mirrors the player's movement states. Each enemy is built while inactive, parented under
 * LevelBuilder, switched on, initialised with InitAbstract and added to m_EnemyRef, the list the
 * first test expects to be empty once the ogre dies.
 */
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>An ogre as a level designer would place one: the levels themselves spawn none.</summary>
    static EnemyController PlaceOgre(Vector3 position)
    {
        // The object stays inactive from here until every field below is filled in, and is
        // switched on only after it sits at its world position.
        GameObject ogre = new GameObject("Ogre");
        ogre.SetActive(false);
        ogre.layer = LayerMask.NameToLayer("Enemy");
        BoxCollider box = ogre.AddComponent<BoxCollider>();
        // With the 1.8 m tall box centred 1.1 m up, the collider spans from 0.2 m to 2.0 m above
        // the ogre's origin.
        box.center = new Vector3(0f, 1.1f, 0f);
        box.size = new Vector3(1f, 1.8f, 1f);
        ogre.AddComponent<Rigidbody>();
        EnemyController enemy = ogre.AddComponent<EnemyController>();
        enemy.oEmiter = ogre.AddComponent<ParticleSystem>();
        enemy.oShadow = new GameObject("Shadow");
        enemy.oShadow.transform.parent = ogre.transform;
        GameObject model = new GameObject("Model");
        model.transform.parent = ogre.transform;
        model.AddComponent<Animator>();
        enemy.oMecanimEnemy = model.AddComponent<MecanimControl>();
        enemy._HipsTr = model.transform;
        enemy.m_MaxHP = 3f;
        enemy.m_AttackPower = 1;
        // The 2 m attack range lies inside the 8 m detect range, which lies inside the 12 m
        // free-roam start range.
        enemy.m_DetectRange = 8f;
        enemy.m_AttackRange = 2f;
        enemy.m_StartFreeroamRange = 12f;
        // Parenting comes first, so the position assignment that follows is taken as a world
        // position and stored as the local offset under LevelBuilder.
        ogre.transform.parent = LevelBuilder.Instance.transform;
        ogre.transform.position = position;
        ogre.SetActive(true);
        enemy.InitAbstract(0f, ogre.transform, 0, 0);
        LevelBuilder.Instance.m_EnemyRef.Add(enemy);
        return enemy;
    }

    [Fact]
    public void OgreWakesNearThePlayerChasesStrikesAndDiesOpeningTheBossDoor()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Room room = Game.RoomAt(Game.Player.transform.position);
        Vector3 center = room._transform.position;
        // The player ends within 1 m of (-3, -3) from the room centre and the ogre stands at (3,
        // 3), so they start about 8.5 m apart in the ground plane (6 m on each axis), just past
        // the 8 m detect range.
        Game.TapUntilNear(center + new Vector3(-3f, 0f, -3f), 1f);
        EnemyController ogre = PlaceOgre(center + new Vector3(3f, 0f, 3f));
        Game.Press(WindowID.ID.Hud, "Pause");
        Game.Run(1f);
        Game.Press(WindowID.ID.PausePopup, "Resume");
        Game.Run(1f);
        // After a pause and resume and two seconds of play, the ogre must still be inactive.
        Assert.False(ogre.bIsActive);
        // This tap is 0.5 m nearer the ogre on the x axis than the first; one second later the
        // ogre must be active.
        Game.Tap(center + new Vector3(-2.5f, 0f, -3f));
        Game.Run(1f);
        Assert.True(ogre.bIsActive);

        int from = 0;
        // Reading once moves the offset to the end of the log, so later reads return only lines
        // written after this point.
        Game.NewLog(ref from);
        float hp = Game.Player.m_HP;
        // At most 600 frames, 20 s at 30 frames a second, stopping as soon as the player's HP
        // changes.
        for (int frame = 0; frame < 600 && Game.Player.m_HP == hp; frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        // Exactly one point is lost, the ogre's m_AttackPower.
        Assert.Equal(hp - 1f, Game.Player.m_HP);
        Assert.Contains("Spotted by 1 enemies", Game.NewLog(ref from));
        Assert.True(Vector3.Distance(ogre.transform.position, Game.Player.transform.position) < 3f);

        Game.Run(2.5f);
        ogre.Hurt(1, Game.Player.transform.position);
        Assert.True(ogre.bIsDead);
        Assert.False(ogre.collider.enabled);
        Assert.Single(Game.All<HpPotion>());
        Assert.Empty(LevelBuilder.Instance.m_EnemyRef);
        Game.Run(0.5f);
        // Half a second after the death a tutorial popup is open; it is closed before the vanish
        // feedback is looked for.
        Assert.NotNull(Game.Window<TutorialPopup>(WindowID.ID.TutorialPopup));
        Assert.Contains("play mi_pmp_gate", Game.NewLog(ref from));
        Game.CloseTutorials();
        Game.Run(1f);
        // Instantiated copies carry the "(Clone)" suffix, so this finds the spawned vanish
        // feedback by name.
        Assert.Contains("FeedbackVanish(Clone)", Game.All<Feedback>().ConvertAll(f => f.name));
    }

    [Fact]
    public void OgresReleaseTheirSpotWhenThePlayerDiesButNotWhenKilledUnseen()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Vector3 center = Game.RoomAt(Game.Player.transform.position)._transform.position;
        PlaceOgre(center + new Vector3(3f, 0f, 3f));
        // The second ogre stands in the room of index 6, away from the player, and is hurt without
        // having spotted anyone.
        EnemyController unseen = PlaceOgre(LevelBuilder.Instance.GetRoomAtIndex(6)._transform.position);
        Game.Tap(center + new Vector3(-3f, 0f, -3f));
        // Steps frame by frame, up to 20 s, until the first ogre has spotted the player.
        for (int frame = 0; frame < 600 && GameplayManager.Instance.SpottedByEnemies == 0; frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        unseen.Hurt(1, Game.Player.transform.position);
        Assert.Equal(1, GameplayManager.Instance.SpottedByEnemies);

        // With 1 HP the next hit from the nearby ogre is fatal; once the player is dead the
        // spotted count must drop to 0.
        Game.Player.m_HP = 1f;
        for (int frame = 0; frame < 600 && !Game.Player.m_IsDead; frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        Game.Run(1f);
        Assert.True(Game.Player.m_IsDead);
        Assert.Equal(0, GameplayManager.Instance.SpottedByEnemies);
    }

    /// <summary>
    /// Adds a child holding a MecanimControl wired to its own Animator, so its state can be read
    /// with GetCurrentState.
    /// </summary>
    static MecanimControl Mecanim(Transform parent, string name)
    {
        GameObject model = new GameObject(name);
        model.transform.parent = parent;
        MecanimControl mecanim = model.AddComponent<MecanimControl>();
        mecanim.m_Anim = model.AddComponent<Animator>();
        return mecanim;
    }

    [Fact]
    public void JoustingKnightAimsChargesWithItsIndicatorHitsThePlayerAndIsStunnedByTheWall()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        Room room = Game.RoomAt(Game.Player.transform.position);
        Vector3 center = room._transform.position;
        // The player stops near (-0.5, 0.2) from the room centre and the knight is placed at
        // (-4.5, 0), about 4 m away along x.
        Game.TapUntilNear(center + new Vector3(-0.5f, 0f, 0.2f), 1f);

        // Charge template: an Animation holding the fxJoustingCharge clip and one wave child that
        // starts inactive.
        GameObject charge = new GameObject("JoustingCharge");
        JoustingTimeAdjust adjust = charge.AddComponent<JoustingTimeAdjust>();
        Animation chargeAnim = charge.AddComponent<Animation>();
        chargeAnim.AddClip("fxJoustingCharge", 1.5f);
        adjust.m_Waves = new GameObject[] { new GameObject("Wave") };
        adjust.m_Waves[0].transform.parent = charge.transform;
        adjust.m_Waves[0].SetActive(false);

        GameObject knightObj = new GameObject("JoustingKnight");
        knightObj.SetActive(false);
        knightObj.layer = LayerMask.NameToLayer("Enemy");
        BoxCollider box = knightObj.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 1.1f, 0f);
        box.size = new Vector3(1f, 1.8f, 1f);
        knightObj.AddComponent<Rigidbody>();
        EnemyKnightController knight = knightObj.AddComponent<EnemyKnightController>();
        knight.oEmiter = knightObj.AddComponent<ParticleSystem>();
        knight.m_JoustingChargeOriginal = charge;
        knight.m_JoustingTrail = knightObj.AddComponent<Animation>();
        knight.oHorseAnim = Mecanim(knightObj.transform, "Horse");
        knight.oRiderAnim = Mecanim(knightObj.transform, "Rider");
        knight.m_AttackPower = 1;
        knight.m_AttackTimeToDo = 1f;
        knightObj.transform.parent = LevelBuilder.Instance.transform;
        knightObj.transform.position = center + new Vector3(-4.5f, 0f, 0f);
        knightObj.SetActive(true);
        knight.InitAbstract(0f, knightObj.transform, 0, 0);
        LevelBuilder.Instance.m_EnemyRef.Add(knight);
        // The template's wave was switched off, so this checks that set-up turned on the wave of
        // the knight's m_JoustingCharge.
        Assert.True(knight.m_JoustingCharge.m_Waves[0].activeSelf);

        Game.Press(WindowID.ID.Hud, "Pause");
        Game.Run(1f);
        Game.Press(WindowID.ID.PausePopup, "Resume");
        Game.Run(1f);
        // The tap moves the player 0.3 m along x; then up to 300 frames (10 s) are allowed for the
        // charge animation to start.
        Game.Tap(center + new Vector3(-0.2f, 0f, 0.2f));
        float hp = Game.Player.m_HP;
        for (int frame = 0; frame < 300 && !knight.m_JoustingCharge.GetComponent<Animation>().IsPlaying("fxJoustingCharge"); frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        Assert.Equal(1.5f, knight.m_JoustingCharge.GetComponent<Animation>()["fxJoustingCharge"].speed);
        Assert.Equal(Animator.StringToHash("Base Layer.Joust_IN01"), knight.oRiderAnim.GetCurrentState());

        // Up to 150 more frames (5 s) until the emitter turns on; by then the player has lost one
        // HP and the rider is in Hurt.
        for (int frame = 0; frame < 150 && !knight.oEmiter.enableEmission; frame++)
        {
            EngineHost.Step(Game.FRAME);
        }
        Assert.Equal(hp - 1f, Game.Player.m_HP);
        Assert.True(knight.oEmiter.enableEmission);
        Assert.Equal(Animator.StringToHash("Base Layer.Hurt"), knight.oRiderAnim.GetCurrentState());
    }

    [Fact]
    public void RiderFollowsTheHorseStates()
    {
        Game.Start(3);
        Game.EnterLevel(0);
        GameObject riderObj = new GameObject("Rider");
        riderObj.SetActive(false);
        // The rider is a child of the player and stays inactive until its Knight component has the
        // player as Horse.
        riderObj.transform.parent = Game.Player.transform;
        MecanimControl mecanim = Mecanim(riderObj.transform, "Model");
        Knight rider = riderObj.AddComponent<Knight>();
        rider.Horse = Game.Player;
        riderObj.SetActive(true);
        Game.Run(0.2f);
        Assert.Equal(Animator.StringToHash("Base Layer.Idle"), mecanim.GetCurrentState());

        // A tap 3 m along x and 2 m along z, about 3.6 m away, must show movement after 0.2 s and
        // idle two seconds later.
        Game.Tap(Game.Player.transform.position + new Vector3(3f, 0f, 2f));
        Game.Run(0.2f);
        Assert.Equal(Animator.StringToHash("Base Layer.movement"), mecanim.GetCurrentState());
        Game.Run(2f);
        Assert.Equal(Animator.StringToHash("Base Layer.Idle"), mecanim.GetCurrentState());

        // oPlayer is the same object as Game.Player, so the rider must follow it into Success.
        LevelBuilder.Instance.oPlayer.SuccessCelebration();
        Game.Run(0.2f);
        Assert.Equal(Animator.StringToHash("Base Layer.Success"), mecanim.GetCurrentState());
    }
}
