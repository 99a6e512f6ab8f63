/*
 * Covers the cases around the jobs: grab reach and choice, a throw with no ground target, a taken
 * table, a dead NPC, winning and losing the battle, the scavenger hub's forced item, the stat
 * rules for each limb set, and the saw fired by hand. Where default values would make a case slow
 * or rare, a fact sets private tuning fields through Scene.Set, then runs frames until the rule
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void Grab_TakesTheNearestAvailableGrabbableAndNoneBeyondTheRadius()
    {
        var item = WaitForItem();
        Vector3 at = item.transform.position - new Vector3(0, item.transform.position.y, 0);
        NPC1.transform.position = at + new Vector3(1, 0, 0);
        // Standing 1.9 units behind the item, with NPC1 1 unit to its side, nothing is in reach,
        // and the holder stays empty.
        Player.transform.position = at + new Vector3(0, 0, -1.9f);
        Press(KeyCode.E);
        Assert.Equal(0, Holder.childCount);

        // The NPC's unavailable arm is nearer than the item, and the NPC farther.
        Player.transform.position = at + new Vector3(0.3f, 0, -0.5f);
        Press(KeyCode.E);
        Assert.Same(Holder, item.transform.parent);
        // Only the item is held, not an arm or the NPC as well.
        Assert.Equal(1, Holder.childCount);
    }

    [Fact]
    public void Throw_KeepsTheItemWhenTheMouseIsNotOverTheGround()
    {
        var item = PickUpItem();
        // A mouse point this high is expected to miss the ground, so releasing E after 30 frames
        // leaves the item in hand.
        EngineHost.SetMouse(960, 1079);
        Run(30, KeyCode.E);
        Run(1);

        Assert.Same(Holder, item.transform.parent);
        Assert.True(item.Held);
    }

    [Fact]
    public void Table_ATakenTableTakesNoOtherNPC()
    {
        var table = Get<Table>("Table");
        Carry(NPC1, -5, -2);
        // The second drop over the same table leaves NPC2 loose under the manager and NPC1 still
        // on the handle.
        Carry(NPC2, -5, -2);

        Assert.False(NPC2._layingDown);
        Assert.Same(GrabbableManager.Instance.transform, NPC2.transform.parent);
        Assert.True(NPC1._layingDown);
        Assert.Equal(table.Handle.position.ToString(), NPC1.transform.position.ToString());
    }

    [Fact]
    public void DeadNPC_IsNeitherHealedNorSentToBattle()
    {
        // 310 frames pass the 300 in which a full bar drains at 0.2 a second.
        Run(310);
        Assert.True(NPC2.Dead);
        var item = DropItemOn(NPC2);
        var breakEffect = ((ParticleSystem)Field(item, "_breakEffect")).gameObject;
        var healEffect = ((ParticleSystem)Field(item, "_healEffect")).gameObject;
        Run(1);

        // The item still breaks and its break effect moves onto NPC2, but the heal effect is
        // destroyed unused, and NPC2 stays dead.
        Assert.True(item == null);
        Assert.Same(NPC2.transform, breakEffect.transform.parent);
        Assert.True(healEffect == null);
        Assert.True(NPC2.Dead);

        // Carried to (0, 14), a dead NPC is still active after 30 frames and gets no battle icon.
        Carry(NPC2, 0, 14);
        Run(30);
        Assert.True(NPC2.gameObject.activeSelf);
        Assert.Null(NPC2.Stats.GraphicRef);
    }

    [Fact]
    public void Battle_IsWonWhenTheBossHPReachesZero()
    {
        // 8 HP is what NPC1 took off the boss in the battle job (200 to 192), so NPC1's stint can
        // be enough to win.
        Scene.Set(Get<BattleField>("BattleField"), "_bossHp", 8);
        var won = Get<CanvasGroup>("WonPanel");
        DropItemOn(NPC1);
        for (int i = 0; i < 20000 && won.alpha < 1; i++)
        {
            Run(1);
        }

        Assert.Equal(1, won.alpha);
        Assert.Equal(0, Get<CanvasGroup>("LostPanel").alpha);
    }

    [Fact]
    public void Battle_IsLostWhenTheBossReachesTheStartOfTheBar()
    {
        // With a step size of 0.2, the boss reaches the bar's start between frame 1500 and frame
        // 1900, that is between 25 s and about 32 s.
        Scene.Set(Get<BattleField>("BattleField"), "_bossStepSize", 0.2f);
        var lost = Get<CanvasGroup>("LostPanel");
        var boss = (RectTransform)Scene.Find("Boss").transform;
        Run(1500);
        Assert.True(lost.alpha == 0 && boss.anchoredPosition.x > 0);

        Run(400);
        Assert.Equal(1, lost.alpha);
        Assert.Equal(0, Get<CanvasGroup>("WonPanel").alpha);
    }

    [Fact]
    public void ScavengerHub_SendsAnItemAfterTheMostEmptyTripsAllowed()
    {
        Scene.Set(Get<ScavengerHub>("ScavengerHub"), "_itemChance", 0f);
        var scavengers = EngineHost.Objects.Select(o => o.GetComponent<Scavenger>()).Where(s => s != null).ToList();
        // wasOut starts true for every scavenger, so one already in the room on the first frame
        // counts as a return.
        var wasOut = scavengers.Select(s => true).ToArray();
        var trips = new List<bool>();
        for (int i = 0; i < 5000 && trips.Count < 5; i++)
        {
            Run(1);
            for (int k = 0; k < scavengers.Count; k++)
            {
                if (wasOut[k] && !scavengers[k].OutOfRoom)
                {
                    // A trip is logged at each out-to-in change, recording whether the scavenger
                    // holds an item at that moment.
                    trips.Add((Grabbable)Field(scavengers[k], "_holdingItem") != null);
                }
                wasOut[k] = scavengers[k].OutOfRoom;
            }
        }

        // With the item chance at zero, only the forced item comes: three empty trips, then an
        // item on the fourth.
        Assert.Equal(new[] { false, false, false, true, false }, trips);
    }

    [Theory]
    [InlineData("AS AS LS LS", 4, 10)]
    [InlineData("AL AL LL LL", 12, 10)]
    [InlineData("AS LS LS", 3, 9)]
    [InlineData("AS AL LS LS", 6, 9)]
    [InlineData("AS AS LL", 5, 8)]
    [InlineData("AS AS LS LL", 6, 7)]
    public void NPCStats_MuscleAndBalanceFollowTheLimbs(string limbs, int muscle, int balance)
    {
        // A for arm, L for leg; S for small, L for large.
        var sockets = limbs.Split(' ').Select(code =>
        {
            // Each code builds a socket holding a limb of that type and size; HP is 10 in every
            // row.
            var socket = new GameObject("Socket").AddComponent<LimbConnector>();
            socket.Limb = socket.gameObject.AddComponent<LimbGrabbable>();
            socket.Limb.Type = code[0] == 'A' ? LimbGrabbable.TypeEnum.Arm : LimbGrabbable.TypeEnum.Leg;
            socket.Limb.Size = code[1] == 'S' ? LimbGrabbable.SizeEnum.Small : LimbGrabbable.SizeEnum.Large;
            return socket;
        }).ToArray();
        var stats = new GameObject("NPC").AddComponent<NPCStats>();

        stats.ToBattle(sockets);

        Assert.Equal((10, muscle, balance), (stats.HP, stats.Muscle, stats.Balance));
    }

    [Fact]
    public void AltarSaw_SpaceFiresTheSawWithoutATable()
    {
        var saw = Get<AltarSaw>("AltarSaw");
        Run(1);
        Assert.False(((ParticleSystem)Field(saw, "_particleSystem")).isPlaying);

        // Space alone starts the particles and the tSaw flag, with no NPC on the altar.
        Press(KeyCode.Space);

        Assert.True(((ParticleSystem)Field(saw, "_particleSystem")).isPlaying);
        Assert.True(((Animator)Field(saw, "_animator")).GetBool(Animator.StringToHash("tSaw")));
    }
}
