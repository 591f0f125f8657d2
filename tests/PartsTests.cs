/*
 * Checks parts used inside levels. One test checks Mecanim event timing on a hand-built Animator,
 * one checks which pooled clones stay under the PoolManager across a level exit, and one checks
 * the butterfly and the damage feedback label, all using Game.Run to advance time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PartsTests
{
    [Fact]
    public void MecanimEventsFireWhenTheStatePassesTheirTimeAndOnceEventsAreRemoved()
    {
        Game.Start();
        GameObject model = new GameObject("Model");
        Animator animator = model.AddComponent<Animator>();
        // Swing lasts one second and then moves on to Idle, so events on both states can fire in
        // one run.
        animator.AddState("Base Layer.Swing", 1f, "Base Layer.Idle");
        animator.AddState("Base Layer.Idle", 0.5f);
        MecanimControl mecanim = model.AddComponent<MecanimControl>();
        List<string> calls = new List<string>();
        // The last argument true marks this event to fire once, and it records the time at which
        // it ran.
        mecanim.AddEvent("Swing", 0.5f, 1, delegate (int type) { calls.Add("half" + type + "@" + Time.time.ToString("0.0")); }, true);
        mecanim.AddEvent("Swing", 1f, 2, delegate (int type) { calls.Add("end" + type); });
        // An event can also be keyed by the full state hash rather than by the short state name.
        mecanim.AddEvent(Animator.StringToHash("Base Layer.Idle"), 0.5f, 3, delegate (int type) { calls.Add("idle" + type); });

        Assert.Equal(1432961145, Animator.StringToHash("Base Layer.Idle"));
        mecanim.SetTarget("Swing");
        Assert.Equal(Animator.StringToHash("Base Layer.Swing"), mecanim.GetCurrentState());
        float start = Time.time;
        Game.Run(0.4f);
        // At 0.4 seconds no event time has been reached yet.
        Assert.Empty(calls);
        Game.Run(1f);
        // The half event reports start plus 0.5 seconds, rounded to one decimal.
        Assert.Equal(new[] { "half1@" + (start + 0.5f).ToString("0.0"), "end2", "idle3" }, calls);
        Game.Run(0.5f);
        // Idle keeps running, so its event fires a second time.
        Assert.Equal(4, calls.Count);

        mecanim.SetTarget("Swing");
        Game.Run(1f);
        // The once event was removed after it fired, so replaying Swing adds only end2.
        Assert.Equal(new[] { "half1@" + (start + 0.5f).ToString("0.0"), "end2", "idle3", "idle3", "end2" }, calls);
    }

    [Fact]
    public void PoolsArePreloadedAtStartAndTheSceneOnesRemovedWithTheScene()
    {
        Game.Start();
        Game.EnterLevel(0);
        Transform pools = PoolManager.Instance.transform;
        List<string> pooled = new List<string>();
        foreach (Transform t in pools)
        {
            if (t.name.EndsWith("(Clone)"))
            {
                Assert.False(t.gameObject.activeSelf);
                pooled.Add(t.name);
            }
        }
        // Three CoinLow clones and one Key clone wait inactive under the pool manager once the
        // level has loaded.
        Assert.Equal(new[] { "CoinLow(Clone)", "CoinLow(Clone)", "CoinLow(Clone)", "Key(Clone)" }, pooled);

        Game.Press(WindowID.ID.Hud, "Pause");
        Game.Run(1f);
        Game.Press(WindowID.ID.PausePopup, "Quit");
        Game.Run(3f);
        pooled.Clear();
        foreach (Transform t in pools)
        {
            if (t.name.EndsWith("(Clone)"))
            {
                pooled.Add(t.name);
            }
        }
        // After quitting the level only the Key clone is left, so the coin pool goes away with the
        // scene.
        Assert.Equal(new[] { "Key(Clone)" }, pooled);
    }

    [Fact]
    public void FeedbackFollowsItsTargetThenGoesAndTheButterflyShowsTheAccessory()
    {
        Game.Start();
        // The accessory is equipped before entering the level, so the butterfly shows model 2 and
        // hides model 0.
        EquipmentManager.Instance.DoEquip(EquipmentManager.equipmentType.Accessory, 2);
        Game.EnterLevel(0);
        Butterfly butterfly = Game.All<Butterfly>()[0];
        Assert.True(butterfly.mButterflyType[2].gameObject.activeSelf);
        Assert.False(butterfly.mButterflyType[0].gameObject.activeSelf);
        Game.Tap(Game.Player.transform.position + new Vector3(4f, 0f, 3f));
        Game.Run(4f);
        Vector3 target = Game.Player.m_ButterflyTarget.transform.position;
        // Four seconds let the player walk to the tap point; the butterfly must end within 0.5
        // units of its target on the x/z plane.
        Assert.True(Vector2.Distance(new Vector2(butterfly.transform.position.x, butterfly.transform.position.z), new Vector2(target.x, target.z)) < 0.5f);

        Game.Player.Hurt(1, Game.Player.transform.position + Vector3.forward);
        Feedback feedback = Game.All<Feedback>()[0];
        Assert.Equal("-1", feedback.m_Label.text);
        // The damage label reads the negated amount and is placed 2.75 units above the player.
        Assert.Equal(Game.Player.transform.position + new Vector3(0f, 2.75f, 0f), feedback.transform.position);
        Game.Run(2.5f);
        // After 2.5 seconds the feedback object has been removed.
        Assert.Empty(Game.All<Feedback>());
    }
}
