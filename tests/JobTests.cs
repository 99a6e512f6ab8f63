/*
 * Drives the built scene through the SceneTest helpers and checks transforms, private fields read
 * by reflection, and UI values. Each fact starts from a freshly built scene with a fixed random
 * seed. Time moves only through Run, at 1/60 s a frame, so 60 frames make one second. Keys passed
 * to Run stay down for all of its frames. Press holds a key for three frames, then releases it for
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the game, in shared/jobs.md's order.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void Start_SetsTheCursorWithItsHotspotAtTheTextureCentre()
    {
        // One frame is enough for start-up code to set the cursor; a 32-pixel-wide texture has its
        // centre at (16, 16).
        Run(1);

        Assert.Equal(32, EngineHost.CursorTexture.width);
        Assert.Equal(new Vector2(16, 16), EngineHost.CursorHotspot);
    }

    [Fact]
    public void Walk_MovesThePlayerFacingTheMotionWithTheCameraFollowingAhead()
    {
        var model = Player.transform.GetChild(0);
        var camera = Scene.Find("MainCamera").transform;
        Run(1);
        // The camera x is sampled after one frame, so the later change comes from walking alone.
        float cameraStart = camera.position.x;

        Run(3, KeyCode.D);
        // Three frames into holding D, the animator speed is still under 0.25, which the check
        // takes as the slow start of a ramp.
        Assert.True(model.GetComponent<AnimatorWrapper>().Speed < 0.25f, "slow start");
        Run(72, KeyCode.D);

        // 3 + 72 frames is 1.25 s with D held, so ending between 3.5 and 4.5 on x means an average
        // of about 2.8 to 3.6 units per second, with y unchanged.
        Assert.InRange(Player.transform.position.x, 3.5f, 4.5f);
        Assert.InRange(Player.transform.position.y, -0.01f, 0.01f);
        Assert.True(model.forward.x > 0.99f);
        Assert.True(camera.position.x - cameraStart > 3.5f);
        // The camera ends ahead of the player in +x, not merely level with it.
        Assert.True(camera.position.x > Player.transform.position.x, "look-ahead");

        // Lifted 2 units with no keys down, the player must be back at y 0 within 30 frames (0.5
        // s).
        Player.transform.position = new Vector3(0, 2, 0);
        Run(30);
        Assert.InRange(Player.transform.position.y, -0.01f, 0.01f);
    }

    [Fact]
    public void GrabAndDrop_AShortPressTakesTheNearestGrabbableAndAnotherDropsIt()
    {
        // Standing here puts NPC1 within reach, so the short E press takes it into the holder.
        Player.transform.position = new Vector3(-3, 0, 1.8f);
        Press(KeyCode.E);
        Assert.Same(Holder, NPC1.transform.parent);
        Assert.True(NPC1.Held);

        Press(KeyCode.E);
        // Dropping returns the grabbable to the manager's transform, not to the scene root.
        Assert.Same(GrabbableManager.Instance.transform, NPC1.transform.parent);
        Assert.False(NPC1.Held);
    }

    [Fact]
    public void Throw_HoldingEFillsTheBarAndThrowsTowardTheMouseHarderTheLongerItIsHeld()
    {
        var item = PickUpItem();
        var body = item.GetComponent<Rigidbody>();
        // _throwBar is private, so Field reads it by reflection.
        var bar = (RectTransform)Field(Player.GetComponent<Player>(), "_throwBar");
        // The throw target comes from this mouse point, and the asserts below expect that point to
        // lie ahead of the player in +z.
        EngineHost.SetMouse(960, 800);

        // Twenty frames of E is longer than a grab press, so the bar starts filling instead of the
        // item being dropped.
        Run(20, KeyCode.E);
        Assert.True(bar.localScale.x > 0);
        // Releasing E for one frame throws: the item leaves the hand, and at least 90% of its
        // speed is along +z.
        Run(1);
        float weak = body.velocity.magnitude;
        Assert.False(item.Held);
        Assert.True(body.velocity.z > 0.9f * weak);

        Run(90);
        // After 1.5 s the player stands 0.5 units on the -z side of wherever the item is, at floor
        // height, and picks it up again.
        Player.transform.position = item.transform.position + new Vector3(0, -item.transform.position.y, -0.5f);
        Press(KeyCode.E);
        // 70 held frames, against 20 before, must give more than 1.5 times the earlier speed.
        Run(70, KeyCode.E);
        Run(1);
        Assert.True(body.velocity.magnitude > 1.5f * weak);
    }

    [Fact]
    public void Heal_AThrownItemStopsTheBleedingShowsItsEffectsAndIsRemoved()
    {
        var item = PickUpItem();
        // The effect objects are captured while the item still exists, because the item is gone
        // once the throw lands.
        var effects = new[] { "_breakEffect", "_healEffect" }.Select(f => ((ParticleSystem)Field(item, f)).gameObject).ToList();
        var bar = (RectTransform)Field(NPC1, "_hpBar");
        Player.transform.position = new Vector3(-3, 0, 0);
        // From (-3, 0, 0), throwing toward this mouse point is expected by the asserts to land the
        // item on NPC1.
        Run(1);
        EngineHost.SetMouse(960, 700);
        // Sampled after a frame of bleeding, so it is below 1, and the later full bar shows
        // healing rather than the starting value.
        float before = bar.localScale.x;
        Run(30, KeyCode.E);
        Run(60);

        // Unity's overloaded equality makes a destroyed object compare equal to null, which is how
        // removal is checked here.
        Assert.True(item == null);
        Assert.Equal(1f, bar.localScale.x);
        Assert.True(before < 1);
        // The effects outlive the item because they are reparented to NPC1 and left active.
        Assert.All(effects, e => Assert.Same(NPC1.transform, e.transform.parent));
        Assert.All(effects, e => Assert.True(e.activeSelf));
        // Five more seconds, and the effects are destroyed too.
        Run(300);
        Assert.All(effects, e => Assert.True(e == null));
    }

    [Fact]
    public void BleedOut_TheBarDrainsAtTheRateAndAnEmptyBarKillsTheNPC()
    {
        var bar = (RectTransform)Field(NPC2, "_hpBar");
        Run(60);
        // After 60 frames (one second) the bar is at 0.8, so it loses 0.2 a second and empties at
        // 5 s (300 frames); the 310 frames run in all pass that point.
        Assert.InRange(bar.localScale.x, 0.79f, 0.81f);
        Assert.False(NPC2.Dead);

        Run(250);
        Assert.True(NPC2.Dead);
        // Death is checked through its visuals: a black _Tint, eyes scaled to zero, a hidden bar
        // holder and the lying-down animator flag.
        var skin = (SkinnedMeshRenderer)Field(NPC2, "_skinnedMeshRenderer");
        Assert.Equal(Color.black, skin.material.GetColor("_Tint"));
        Assert.All((Transform[])Field(NPC2, "_eyes"), eye => Assert.Equal(0, eye.localScale.magnitude));
        Assert.False(bar.parent.gameObject.activeSelf);
        var animator = (Animator)Field(NPC2.transform.GetChild(0).GetComponent<AnimatorWrapper>(), "_animator");
        Assert.True(animator.GetBool(Animator.StringToHash("bLyingDown")));
    }

    [Fact]
    public void Table_TakesADroppedNPCOnItsHandleAndOpensItsSocketsUntilItIsPickedUp()
    {
        var table = Get<Table>("Table");
        Carry(NPC1, -5, -2);

        // Carry leaves the holder over (-5, -2); comparing the ToString forms compares rounded
        // components, so nearly equal floats pass.
        Assert.Equal(table.Handle.position.ToString(), NPC1.transform.position.ToString());
        Assert.False(table.Available());
        // Lying on the table exposes four limb connectors for grabbing.
        Assert.Equal(4, GrabbableManager.Instance.ExposedLimbConnectors.Count);

        var socket = Get<LimbConnector>("LeftArmSocket");
        var highlight = (GameObject)Field(socket, "_highlight");
        // From here E tears off NPC1's left arm, as LimbSurgery also shows, which leaves
        // LeftArmSocket empty; 20 frames later its highlight has grown past 0.5.
        Player.transform.position = new Vector3(-6.2f, 0, -2);
        Press(KeyCode.E);
        Run(20);
        Assert.True(highlight.transform.localScale.x > 0.5f);

        // The arm is dropped first to free the holder. Then the player stands 0.7 units in front
        // of the handle, the same offset HoldOver uses, and E lifts NPC1 off and frees the table.
        Press(KeyCode.E);
        Player.transform.position = new Vector3(-5, 0, -2.7f);
        Press(KeyCode.E);
        Assert.Same(Holder, NPC1.transform.parent);
        Assert.True(table.Available());
    }

    [Fact]
    public void LimbSurgery_GrabbingTearsALimbOffAndDroppingNearAFreeSocketAttachesItMirrored()
    {
        Carry(NPC1, -5, -2);
        var left = Get<LimbConnector>("LeftArmSocket");
        var right = Get<LimbConnector>("RightArmSocket");
        var rightArm = right.Limb;

        // At x -3.8 the right arm is the nearest grabbable; taking it leaves RightArmSocket empty.
        Player.transform.position = new Vector3(-3.8f, 0, -2);
        Press(KeyCode.E);
        Assert.Null(right.Limb);
        Assert.Same(Holder, rightArm.transform.parent);
        // Dropped at x -1, away from any free socket, the arm stays loose under the manager.
        Player.transform.position = new Vector3(-1, 0, -2);
        Press(KeyCode.E);
        Assert.Same(GrabbableManager.Instance.transform, rightArm.transform.parent);

        var leftArm = left.Limb;
        Player.transform.position = new Vector3(-6.2f, 0, -2);
        Press(KeyCode.E);
        // The holder goes over x -4.3, near the free right socket, so the drop seats the left arm
        // there.
        HoldOver(-4.3f, -2);
        Press(KeyCode.E);

        Assert.Null(left.Limb);
        Assert.Same(leftArm, right.Limb);
        // A left arm in a right socket is mirrored: its local scale and the socket's z scale both
        // turn negative.
        Assert.Equal(-Vector3.one, leftArm.transform.localScale);
        Assert.Equal(-1, right.transform.localScale.z);

        // Taking the arm back from the right socket and dropping it near the left one restores
        // scale one.
        Player.transform.position = new Vector3(-3.8f, 0, -2);
        Press(KeyCode.E);
        HoldOver(-5.7f, -2);
        Press(KeyCode.E);
        Assert.Same(leftArm, left.Limb);
        Assert.Equal(Vector3.one, leftArm.transform.localScale);
    }

    [Fact]
    public void LaserCutter_LocksTheNPCSawsAndLeavesItsLimbsLooseToGrab()
    {
        var saw = Get<AltarSaw>("AltarSaw");
        Run(1);
        // The limbs are read after one frame and before sawing, because NPC2 and its connectors
        // are destroyed later.
        var limbs = ((LimbConnector[])Field(NPC2, "_limbHolders")).Select(c => c.Limb).ToList();
        // NPC2 looks the object up by name on every use; npc keeps the component so the null check
        // below can see it destroyed.
        var npc = NPC2;
        // Dropped over (5, -2), the NPC becomes unavailable, and the saw's particles and tSaw flag
        // start.
        Carry(NPC2, 5, -2);
        Run(1);

        Assert.False(npc.Available);
        Assert.True(((ParticleSystem)Field(saw, "_particleSystem")).isPlaying);
        Assert.True(((Animator)Field(saw, "_animator")).GetBool(Animator.StringToHash("tSaw")));
        // Two seconds of sawing remove the NPC and leave each limb loose and available.
        Run(120);

        Assert.True(npc == null);
        Assert.All(limbs, l => Assert.Same(GrabbableManager.Instance.transform, l.transform.parent));
        Assert.All(limbs, l => Assert.True(l.Available));
        Run(60);
        // One second later the player stands 0.3 units on the -x side of the first limb, at floor
        // height, and grabs it.
        Player.transform.position = limbs[0].transform.position + new Vector3(-0.3f, -limbs[0].transform.position.y, 0);
        Press(KeyCode.E);
        Assert.Same(Holder, limbs[0].transform.parent);
    }

    [Fact]
    public void ToBattle_AHealedNPCWalksToTheBattleFieldAndGetsItsStatsAndIcon()
    {
        DropItemOn(NPC1);
        // 600 frames give the healed NPC ten seconds; being inactive is taken to mean it has
        // reached the battle field.
        Run(600);

        Assert.False(NPC1.gameObject.activeSelf);
        Assert.Equal(10, NPC1.Stats.HP);
        Assert.Equal(8, NPC1.Stats.Muscle);
        Assert.Equal(6, NPC1.Stats.Balance);
        Assert.Same(Scene.Find("Bar").transform, NPC1.Stats.GraphicRef.transform.parent);
    }

    [Fact]
    public void Battle_IconsMarchTheFrontNPCFightsAndAFallenNPCComesBackBleeding()
    {
        DropItemOn(NPC1);
        Run(600);
        // The icon is captured before the march, because it is destroyed when the NPC comes back.
        var icon = NPC1.Stats.GraphicRef;
        var boss = Scene.Find("Boss").transform as RectTransform;
        // After ten more seconds the icon has moved right of x 0, and the boss left of x 1920.
        Run(600);
        Assert.True(icon.Rect.anchoredPosition.x > 0);
        Assert.True(boss.anchoredPosition.x < 1920);

        var seen = new List<(int hp, float overlay)>();
        // This runs up to 20000 frames (about 5.5 minutes) until the NPC is active again,
        // recording HP and the damage overlay's top anchor on each frame while the icon exists.
        for (int i = 0; i < 20000 && !NPC1.gameObject.activeSelf; i++)
        {
            Run(1);
            // Unity's null check on icon stops the recording once the icon is destroyed.
            if (icon)
            {
                seen.Add((NPC1.Stats.HP, ((RectTransform)Field(icon, "_damageRectTransform")).anchorMax.y));
            }
        }

        // Some frame in mid-fight must show the overlay as the lost share of 10 HP; for example,
        // HP 7 gives 0.3.
        Assert.Contains(seen, s => s.hp < 10 && s.hp > 0 && System.Math.Abs(s.overlay - (1 - s.hp / 10f)) < 1e-4f);
        // 192 of 200 is 0.96, the width the boss bar's scale must show.
        Assert.Equal("192/200", Get<TextMeshProUGUI>("BossHPText").text);
        Assert.Equal(0.96f, Scene.Find("BossHPImage").transform.localScale.x, 4);
        Assert.True(NPC1.gameObject.activeSelf);
        Assert.True(icon == null);
        // The fallen NPC reappears at z 10; one frame later its bar is below full, so it is
        // bleeding again.
        Assert.Equal(10, NPC1.transform.position.z, 2);
        Run(1);
        Assert.True(((RectTransform)Field(NPC1, "_hpBar")).localScale.x < 1);
        Assert.True(NPC1.Available);
    }

    [Fact]
    public void Scavengers_TheHubSendsOneOutWithAnItemWhichItDropsBeforeWalkingBackToAnExit()
    {
        // The scavengers are collected from every engine object that has the component.
        var scavengers = EngineHost.Objects.Select(o => o.GetComponent<Scavenger>()).Where(s => s != null).ToList();
        Run(2);
        Assert.Contains(scavengers, s => !s.OutOfRoom);

        var item = WaitForItem();
        // The first item is expected within 1 unit of (0, 0, 3) on the floor plane.
        Assert.True(item.transform.position.DistanceXZ(new Vector3(0, 0, 3)) < 1);
        // The carrier is taken to be the scavenger nearest the dropped item.
        var carrier = scavengers.OrderBy(s => s.transform.position.DistanceXZ(item.transform.position)).First();
        for (int i = 0; i < 600 && !carrier.OutOfRoom; i++)
        {
            Run(1);
        }
        Assert.True(carrier.OutOfRoom);
        // The exit is (10, 0, 10) or (-10, 0, 10), chosen by the sign of x: a scavenger at x 9.8
        // clamps to 1 and is checked against (10, 0, 10), one at -9.8 against (-10, 0, 10).
        Assert.True(carrier.transform.position.DistanceXZ(new Vector3(10 * Mathf.Clamp(carrier.transform.position.x, -1, 1), 0, 10)) < 0.4f);
    }

    [Fact]
    public void TrashCompactor_RemovesALooseGrabbableInTheAcidAndRipplesIt()
    {
        var item = PickUpItem();
        var acid = ((MeshRenderer)Field(Get<TrashCompactor>("TrashCompactor"), "_acid")).material;
        // Held over the acid for 10 frames, the item survives, so only a loose grabbable is
        // removed.
        HoldOver(-8, 4);
        Run(10);
        Assert.True(item != null);
        Press(KeyCode.E);

        float highest = 0;
        for (int i = 0; i < 60; i++)
        {
            Run(1);
            // Clamping with the running highest as the lower bound keeps a running maximum of the
            // wave vector's y.
            highest = Mathf.Clamp(acid.GetVector("_waveSpeed_Scale_Spread").y, highest, float.MaxValue);
        }
        Assert.True(item == null);
        // The destroyed item must also be gone from the manager's Items list.
        Assert.DoesNotContain(item, GrabbableManager.Instance.Items);
        Assert.True(highest > 0.5f);
    }

    [Fact]
    public void Gutter_BuildsOneMeshOfQuadsAlongItsPathWithUGrowingByDistance()
    {
        Run(1);

        var mesh = Get<MeshFilter>("Gutter").mesh;
        // 8 vertices and 12 indices make two quads, each of four vertices and two triangles.
        Assert.Equal(8, mesh.vertices.Length);
        Assert.Equal(12, mesh.triangles.Length);
        var uvs = new List<Vector4>();
        mesh.GetUVs(0, uvs);
        // The second quad's first vertex has a u 2 beyond the first quad's, while the two vertices
        // across the width share a u.
        Assert.Equal(2f, uvs[4].x - uvs[0].x, 4);
        Assert.Equal(uvs[0].x, uvs[1].x);
        var vertices = mesh.vertices;
        var triangles = mesh.triangles;
        // Indices come in threes, one triangle each.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            // Every triangle, the bend's too, faces up and keeps the gutter's width.
            var a = vertices[triangles[i]];
            Assert.True(Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a).y > 0.05f);
        }
    }

    [Fact]
    public void MeshCalls_QuadGeneratorAndCombineMeshesBuildWhatTheyAreAskedFor()
    {
        // Size (2, 4) split into 2 by 3 cells gives 3 × 4 = 12 vertices and 6 quads × 6 = 36
        // indices, centred so the corners run from (-1, 0, -2) to (1, 0, 2).
        var grid = QuadGenerator.Generate(new Vector2(2, 4), new Vector2Int(2, 3));
        Assert.Equal(12, grid.vertices.Length);
        Assert.Equal(36, grid.triangles.Length);
        Assert.Equal(new Vector3(-1, 0, -2).ToString(), grid.vertices[0].ToString());
        Assert.Equal(new Vector3(1, 0, 2).ToString(), grid.vertices[11].ToString());

        var points = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) };
        var quad = QuadGenerator.Generate(points, Vector2Int.one, Vector3.up, false);
        var flipped = QuadGenerator.Generate(points, Vector2Int.one, Vector3.up, true);
        // With Vector3.up as the offset, the last vertex lies at (1, 1, 1), one unit above the
        // point (1, 0, 1).
        Assert.Equal(new Vector3(1, 1, 1).ToString(), quad.vertices[3].ToString());
        // Flipping reverses the first triangle's winding, mirrors u as 1 - u and points the normal
        // up, while the grid's normal points down.
        Assert.Equal(quad.triangles.Take(3).Reverse(), flipped.triangles.Take(3));
        var uvs = new List<Vector4>();
        quad.GetUVs(0, uvs);
        var flippedUvs = new List<Vector4>();
        flipped.GetUVs(0, flippedUvs);
        Assert.Equal(1 - uvs[0].x, flippedUvs[0].x);
        Assert.Equal(-Vector3.up, grid.normals[0]);
        Assert.Equal(Vector3.up, flipped.normals[0]);

        Run(1);
        var cameraQuad = QuadGenerator.GenerateCameraQuad(Camera.main);
        float width = cameraQuad.vertices[2].x - cameraQuad.vertices[0].x;
        float height = cameraQuad.vertices[1].z - cameraQuad.vertices[0].z;
        // The camera quad has the camera's 16:9 aspect and is centred at z 0.4.
        Assert.Equal(16f / 9, width / height, 3);
        Assert.Equal(0.4f, cameraQuad.vertices[0].z + height / 2, 4);

        var walls = QuadGenerator.Enclose(points, Vector3.up);
        // Four points give four wall quads, so 16 vertices and 24 indices, and the first normal
        // faces -x.
        Assert.Equal(16, walls.vertices.Length);
        Assert.Equal(24, walls.triangles.Length);
        Assert.Equal(-Vector3.right, walls.normals[0]);
        // An offset vector and explicit top points raised by that same vector build identical
        // vertices.
        Assert.Equal(walls.vertices.Select(v => v.ToString()), QuadGenerator.Enclose(points, points.Select(p => p + Vector3.up).ToArray()).vertices.Select(v => v.ToString()));

        var merged = CombineMeshes.MergeMeshes(grid, quad);
        // Merging puts quad after grid: 12 + 4 = 16 vertices, and quad's indices shift up by 12,
        // after the grid's 36.
        Assert.Equal(16, merged.vertices.Length);
        Assert.Equal(quad.triangles.Select(i => i + 12), merged.triangles.Skip(36));
        merged.GetUVs(0, uvs);
        Assert.Equal(16, uvs.Count);
    }

    [Fact]
    public void LimbRig_ALimbFollowsItsSlotMirroredAndSwoleAndAttachesAndReleasesFromItsMenu()
    {
        var slot = Get<LimbSlot>("LimbSlot");
        var limb = Get<LimbConfig>("LimbConfig");
        var limbJoints = (Transform[])Field(limb, "_joints");
        Run(1);

        // After one frame the limb hangs under its slot, mirrored to -1 with the slot's z scale at
        // -1, and its first joint is swollen to 1.5.
        Assert.Same(slot.transform, limb.transform.parent);
        Assert.Equal(-Vector3.one, limb.transform.localScale);
        Assert.Equal(-1, slot.transform.localScale.z);
        Assert.Equal(1.5f * Vector3.one, limbJoints[0].localScale);
        // Moving slot joint 1 by 0.5 on x must carry the limb's joint 1 with it on the next frame.
        slot.Joints[1].position += new Vector3(0.5f, 0, 0);
        Run(1);
        Assert.Equal(slot.Joints[1].position.ToString(), limbJoints[1].position.ToString());

        // Release and Attach are private, so they are invoked through reflection.
        typeof(LimbConfig).GetMethod("Release", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(limb, null);
        slot.Joints[1].position += new Vector3(0.5f, 0, 0);
        Run(1);
        Assert.Null(limb.transform.parent);
        // Once released, the limb no longer follows the slot's joints.
        Assert.NotEqual(slot.Joints[1].position.ToString(), limbJoints[1].position.ToString());

        // The fields are set through Scene.Set, with one extra joint appended and swole at 2,
        // before Attach restores the following and applies the new swell.
        Scene.Set(limb, "_limbSlot", slot);
        Scene.Set(limb, "_joints", limbJoints.Append(new GameObject("Joint").transform).ToArray());
        Scene.Set(limb, "_swole", 2f);
        typeof(LimbConfig).GetMethod("Attach", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(limb, null);
        Run(1);
        Assert.Equal(slot.Joints[1].position.ToString(), limbJoints[1].position.ToString());
        Assert.Equal(2f * Vector3.one, limbJoints[0].localScale);
    }

    [Fact]
    public void SmallBehaviours_SpinFaceDrawAndMeasureAsTheySay()
    {
        var spinner = Scene.Find("AutoRotate").transform;
        var hpHolder = NPC1.transform.GetChild(1);
        var animator = (Animator)Field(Player.transform.GetChild(0).GetComponent<AnimatorWrapper>(), "_animator");
        Run(30);

        Assert.Equal(System.MathF.Sqrt(0.5f), spinner.forward.x, 2);
        var toCamera = (Camera.main.transform.position - hpHolder.position).normalized;
        // The HP holder faces the camera exactly; with _remainHorizontal set, it faces the
        // camera's direction flattened onto the floor plane.
        Assert.Equal(1f, Vector3.Dot(hpHolder.forward, toCamera), 3);
        Scene.Set(hpHolder.GetComponent<LookAT>(), "_remainHorizontal", true);
        Run(1);
        Assert.Equal(1f, Vector3.Dot(hpHolder.forward, new Vector3(toCamera.x, 0, toCamera.z).normalized), 3);

        Run(100);
        // After 100 more frames, one of the two pain-jolt triggers has fired on the player's
        // animator.
        Assert.True(animator.GetBool(Animator.StringToHash("tPainJolt")) || animator.GetBool(Animator.StringToHash("tPainJolt2")));
        Player.transform.position = new Vector3(-3, 0, 1.8f);
        Press(KeyCode.E);
        Assert.True(animator.GetBool(Animator.StringToHash("bHoldingStuff")));

        var gizmos = (System.Collections.IList)Field(GizmosDrawer.Instance, "gizmos");
        // At 20 frames (0.33 s) the sphere is still listed, and at 40 frames (0.67 s) it is gone,
        // which brackets the 0.5 argument.
        GizmosDrawer.Instance.AddSphere(Vector3.zero, 1, 0.5f, Color.red);
        Run(20);
        Assert.Equal(1, gizmos.Count);
        Run(20);
        Assert.Equal(0, gizmos.Count);

        // DistanceXZ ignores y: an offset of (3, 4) on the floor gives 5, whatever the 7 in y.
        Assert.Equal(5f, new Vector3(0, 7, 0).DistanceXZ(new Vector3(3, 0, 4)));
        spinner.position = new Vector3(1, 2, 3);
        var child = new GameObject("Child").transform;
        child.SetParent(spinner, true);
        child.localScale = Vector3.one * 2;
        // With the parent at (1, 2, 3) and the child scaled by 2, ResetTransformation is expected
        // to bring the world position to the origin, the rotation to identity and the scale to
        // one.
        child.ResetTransformation();
        Assert.True(child.position.magnitude < 1e-4f);
        Assert.Equal(Quaternion.identity, child.localRotation);
        Assert.Equal(Vector3.one, child.localScale);
    }
}
