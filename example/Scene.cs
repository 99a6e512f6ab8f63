/*
 * Builds the scene with reflection, after first unloading whatever EngineHost held, so Build can
 * run again from a clean start. Make and Ui create and parent objects. Add attaches a component
 * and fills its fields by name through Set and FieldOf. Helpers such as Socket and MakeTable build
 * repeated pieces from these. A component handed to another must exist first, so Build's order
 * follows those references.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Builds the game's one scene in code, as the engine would load it from a scene file: every
/// serialized field set as the components expect, with blank placeholders for the art.
/// </summary>
public static class Scene
{
    /// <summary>
    /// User layer that Build names Ground and gives to the floor.
    /// </summary>
    public const int GroundLayer = 8;

    /// <summary>
    /// Gives the first object with that name in creation order, or null when none matches. Names
    /// repeat here, as with Exit and Joint.
    /// </summary>
    public static GameObject Find(string name) => EngineHost.Objects.FirstOrDefault(o => o.name == name);

    /// <summary>
    /// A field of the target's class or of a base class, serialized or not, as the inspector
    /// finds it.
    /// </summary>
    public static FieldInfo FieldOf(object target, string field)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        var type = target.GetType();
        // Climbs the base types until one declares the field. A name that no class declares walks
        // past object to a null type, and the call then throws NullReferenceException.
        while (type.GetField(field, flags) == null)
        {
            type = type.BaseType;
        }
        return type.GetField(field, flags);
    }

    /// <summary>
    /// Sets a field as the inspector does.
    /// </summary>
    public static T Set<T>(T target, string field, object value)
    {
        // SetValue throws ArgumentException when the value does not fit the field's type.
        FieldOf(target, field).SetValue(target, value);
        return target;
    }

    public static void Build()
    {
        // Unloading first marks every object from an earlier Build as destroyed and resets layers,
        // input and time.
        EngineHost.Unload();
        EngineHost.NameLayer(GroundLayer, "Ground");
        // Prefabs wait under an inactive holder; their clones run.
        var prefabs = Make("Prefabs", null, 0, 0, 0);
        // EngineHost.Frame only wakes behaviours on active objects, so components under this
        // holder never get Awake, Start or Update.
        prefabs.SetActive(false);
        var canvas = new GameObject("Canvas", typeof(RectTransform));

        Add<Main>(Make("Main", null, 0, 0, 0), "_cursorTexture", new Texture2D(32, 32));
        var floor = Make("Floor", null, 0, -0.5f, 0);
        floor.layer = GroundLayer;
        Add<BoxCollider>(floor, "size", new Vector3(40, 1, 40));
        Add<GrabbableManager>(Make("GrabbableManager", null, 0, 0, 0));
        Add<GizmosDrawer>(Make("GizmosDrawer", null, 0, 0, 0));

        var player = Make("Player", null, 0, 0, 0);
        var model = Make("Model", player.transform, 0, 0, 0);
        // Each Add inside the argument list runs before Add<Player>, so the CharacterController,
        // the model's animator and the throw bar already exist when the Player's fields are set.
        Add<Player>(player,
            "_controller", Add<CharacterController>(player, "center", new Vector3(0, 1, 0)),
            "_grabRadius", 1.5f,
            "_itemHolder", Make("ItemHolder", player.transform, 0, 1.2f, 0.7f).transform,
            "_anim", Animated(model),
            "_minMaxThrowStrength", new Vector2(4, 10),
            "_minMaxThrowHoldTime", new Vector2(0.2f, 1),
            "_throwBar", Ui("ThrowBar", canvas.transform),
            "_modelHolder", model.transform);

        var camera = Make("MainCamera", null, 0, 10, -9);
        camera.tag = "MainCamera";
        // From (0, 10, -9), looking at the origin points the camera forward and down at the
        // floor's center.
        camera.transform.LookAt(Vector3.zero);
        Add<Camera>(camera);
        Add<GameCamera>(camera, "_player", player.GetComponent<Player>());

        var hub = Make("ScavengerHub", null, 0, 0, 0);
        var exits = Make("Exits", hub.transform, 0, 0, 0);
        Make("Exit", exits.transform, -10, 0, 10);
        Make("Exit", exits.transform, 10, 0, 10);
        var releases = Make("ReleaseSpots", hub.transform, 0, 0, 0);
        Make("ReleaseSpot", releases.transform, 0, 0, 3);
        Add<ScavengerHub>(hub,
            "_exitsHolder", exits.transform,
            "_releasesHolder", releases.transform,
            "_nextScavangerMinMax", new Vector2(2, 5),
            "_itemPrefabs", new Grabbable[] { ItemPrefab(prefabs.transform) });
        for (int i = 0; i < 2; i++)
        {
            var scavenger = Make("Scavenger", null, 0, 0, 0);
            Add<Scavenger>(scavenger,
                "_agent", Add<NavMeshAgent>(scavenger),
                "_itemHolder", Make("ItemHolder", scavenger.transform, 0, 1.2f, 0.5f).transform,
                "_anim", Animated(Make("Model", scavenger.transform, 0, 0, 0)));
        }

        // The two NPCs differ only in position and in bleed-out rate, 0.03 against 0.2.
        MakeNPC("NPC1", new Vector3(-3, 0, 3), 0.03f);
        MakeNPC("NPC2", new Vector3(3, 0, 3), 0.2f);
        MakeTable<Table>("Table", -5);
        var laser = MakeTable<LaserCutterTable>("LaserCutterTable", 5);
        var saw = Make("AltarSaw", laser.transform, 0, 2.5f, 0);
        // The saw is made after its table and assigned with Set, because Add has already built the
        // LaserCutterTable.
        Set(laser, "_saw", Add<AltarSaw>(saw, "_animator", Add<Animator>(saw), "_particleSystem", Add<ParticleSystem>(saw)));

        var field = Make("BattleField", null, 0, 0, 14);
        // Centered 1 up with height 2, the trigger box spans y from 0 to 2 over an 8 by 2 area.
        Add<BoxCollider>(field, "center", new Vector3(0, 1, 0), "size", new Vector3(8, 2, 2), "isTrigger", true);
        var spawns = Make("FromBattleFieldSpawns", field.transform, 0, 0, 0);
        Make("Spawn", spawns.transform, -3, 0, 10);
        Make("Spawn", spawns.transform, 3, 0, 10);
        // Made under the inactive Prefabs holder, so this NPCGraphic itself never runs.
        var icon = Ui("NPCGraphic", prefabs.transform);
        Add<NPCGraphic>(icon.gameObject, "_rect", icon, "_damageRectTransform", Ui("Damage", icon));
        var bar = Ui("Bar", canvas.transform);
        // The bar stretches across the full width and over the band from 40% to 50% of the canvas
        // height.
        bar.anchorMin = new Vector2(0, 0.4f);
        bar.anchorMax = new Vector2(1, 0.5f);
        Add<BattleField>(field,
            "_fromBattleFieldSpawns", spawns.transform,
            "_toBattleField", Make("ToBattleField", field.transform, 0, 0, 14).transform,
            "_characterGraphicPrefab", icon.GetComponent<NPCGraphic>(),
            "_barRect", bar,
            "_bossRect", Ui("Boss", bar),
            "_bossHPImage", Ui("BossHPImage", canvas.transform),
            "_bossHPText", Add<TextMeshProUGUI>(Ui("BossHPText", canvas.transform).gameObject),
            "_lostCanvasGroup", Add<CanvasGroup>(Ui("LostPanel", canvas.transform).gameObject, "alpha", 0f),
            "_wonCanvasGroup", Add<CanvasGroup>(Ui("WonPanel", canvas.transform).gameObject, "alpha", 0f));

        var trash = Make("TrashCompactor", null, -8, 0, 4);
        Add<BoxCollider>(trash, "center", new Vector3(0, 0.5f, 0), "size", new Vector3(2, 1, 2), "isTrigger", true);
        var acid = new Material(Shader.Find("Acid"));
        acid.SetVector("_waveSpeed_Scale_Spread", new Vector4(1, 0.2f, 1, 0));
        Add<TrashCompactor>(trash,
            "_acid", Add<MeshRenderer>(Make("Acid", trash.transform, -8, 0.1f, 4), "material", acid),
            "_curve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 4), new Keyframe(1, 1)));

        var gutter = Make("Gutter", null, 8, 0.01f, 6);
        // The path and its first point share the gutter's position. The points then run through
        // x,z (8,6), (10,6) and (11,8).
        var path = Make("Path", gutter.transform, 8, 0.01f, 6);
        Make("Point", path.transform, 8, 0.01f, 6);
        Make("Point", path.transform, 10, 0.01f, 6);
        Make("Point", path.transform, 11, 0.01f, 8);
        Add<LineRenderer>(gutter);
        Add<MeshRenderer>(gutter, "material", new Material(Shader.Find("Gutter")));
        Add<Gutter>(gutter, "_pathHolder", path.transform, "_filter", Add<MeshFilter>(gutter));

        var slot = Make("LimbSlot", null, 8, 1, -6);
        // LimbSlot is made first so that LimbConfig can hold it in _limbSlot.
        var limbSlot = Add<LimbSlot>(slot, "_side", LimbSide.Right, "_joints", Joints(slot.transform));
        var rig = Make("LimbConfig", null, 8, 1, -4);
        Add<LimbConfig>(rig, "_side", LimbSide.Left, "_swole", 1.5f, "_limbSlot", limbSlot, "_joints", Joints(rig.transform));

        Add<AutoRotate>(Make("AutoRotate", null, 0, 3, 8), "_rotateSpeed", new Vector3(0, 90, 0));
    }

    private static GameObject Make(string name, Transform parent, float x, float y, float z)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        // The coordinates are a world position, set after parenting. Under an unrotated, unscaled
        // parent at (5, 0, -2), the values 5, 1, -2 give local (0, 1, 0).
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    private static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        var gameObject = Make(name, parent, 0, 0, 0);
        // This overload takes a local position instead: the object is first placed at the world
        // origin, then moved relative to its parent.
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    private static RectTransform Ui(string name, Transform parent)
    {
        var gameObject = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the RectTransform's local values, not its world placement, when it
        // joins the parent.
        gameObject.transform.SetParent(parent, false);
        return (RectTransform)gameObject.transform;
    }

    /// <summary>
    /// Adds a component and sets its fields from name and value pairs.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        var component = gameObject.AddComponent<T>();
        // Fields come in name and value pairs. An odd count throws IndexOutOfRangeException at the
        // last name, and a name that is not a string throws InvalidCastException.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// The Animator and the AnimatorWrapper sit on the same model, and the wrapper holds that
    /// Animator.
    /// </summary>
    private static AnimatorWrapper Animated(GameObject model) => Add<AnimatorWrapper>(model, "_animator", Add<Animator>(model));

    /// <summary>
    /// Makes two joints: one at the parent's origin and one 0.4 below it in local space.
    /// </summary>
    private static Transform[] Joints(Transform parent) =>
        new[] { Make("Joint", parent, Vector3.zero).transform, Make("Joint", parent, new Vector3(0, -0.4f, 0)).transform };

    private static ParticleSystem Effect(string name, Transform parent)
    {
        var effect = Make(name, parent, Vector3.zero);
        // The effect object starts inactive, so its particle system stays off until something
        // activates the object.
        effect.SetActive(false);
        return effect.AddComponent<ParticleSystem>();
    }

    private static Grabbable ItemPrefab(Transform prefabs)
    {
        var item = Make("Item", prefabs, 0, 0, 0);
        Add<BoxCollider>(item, "size", Vector3.one * 0.3f);
        return Add<Item>(item,
            "_rigidbody", Add<Rigidbody>(item),
            "_breakEffect", Effect("BreakEffect", item.transform),
            "_healEffect", Effect("HealEffect", item.transform));
    }

    private static void MakeNPC(string name, Vector3 position, float bleedOutRate)
    {
        var npc = Make(name, null, position.x, position.y, position.z);
        Add<BoxCollider>(npc, "center", new Vector3(0, 0.8f, 0), "size", new Vector3(1, 1.6f, 1));
        var model = Make("Model", npc.transform, Vector3.zero);
        // The holder sits 2.2 above the NPC's origin, which puts the HP bar above the 1.6-high
        // collider.
        var hpHolder = new GameObject("HPBarHolder", typeof(RectTransform));
        hpHolder.transform.SetParent(npc.transform, false);
        hpHolder.transform.localPosition = new Vector3(0, 2.2f, 0);
        Add<LookAT>(hpHolder);
        // The NavMeshAgent starts disabled. Each of the four sockets comes back from Socket with
        // its limb already attached.
        Add<NPC>(npc,
            "_rigidbody", Add<Rigidbody>(npc),
            "_anim", Animated(model),
            "_skinnedMeshRenderer", Add<SkinnedMeshRenderer>(model, "material", new Material(Shader.Find("Skin"))),
            "_eyes", new[] { Make("Eye", model.transform, new Vector3(-0.1f, 1.5f, 0.4f)).transform, Make("Eye", model.transform, new Vector3(0.1f, 1.5f, 0.4f)).transform },
            "_limbHolders", new[]
            {
                Socket(npc.transform, "LeftArm", LimbSide.Left, LimbGrabbable.TypeEnum.Arm, LimbGrabbable.SizeEnum.Small, new Vector3(-0.7f, 1.2f, 0)),
                Socket(npc.transform, "RightArm", LimbSide.Right, LimbGrabbable.TypeEnum.Arm, LimbGrabbable.SizeEnum.Large, new Vector3(0.7f, 1.2f, 0)),
                Socket(npc.transform, "LeftLeg", LimbSide.Left, LimbGrabbable.TypeEnum.Leg, LimbGrabbable.SizeEnum.Small, new Vector3(-0.3f, 0.5f, 0)),
                Socket(npc.transform, "RightLeg", LimbSide.Right, LimbGrabbable.TypeEnum.Leg, LimbGrabbable.SizeEnum.Large, new Vector3(0.3f, 0.5f, 0))
            },
            "_bleedOutRate", bleedOutRate,
            "_bleedOutEffect", Effect("BleedOutEffect", npc.transform),
            "_hpBar", Ui("HPBar", hpHolder.transform),
            "_agent", Add<NavMeshAgent>(npc, "enabled", false),
            "_stats", Add<NPCStats>(npc));
    }

    /// <summary>
    /// A limb socket with its limb in place.
    /// </summary>
    private static LimbConnector Socket(Transform npc, string name, LimbSide side, LimbGrabbable.TypeEnum type, LimbGrabbable.SizeEnum size, Vector3 localPosition)
    {
        // The socket takes the limb's name plus Socket, so LeftArm gives LeftArmSocket, and the
        // limb named LeftArm is its child.
        var socket = Make(name + "Socket", npc, localPosition);
        var highlight = Make("Highlight", socket.transform, Vector3.zero);
        // At zero scale the highlight cannot be seen until something scales it up.
        highlight.transform.localScale = Vector3.zero;
        var connector = Add<LimbConnector>(socket, "_side", side, "_joints", Joints(socket.transform), "_highlight", highlight);
        var limb = Make(name, socket.transform, Vector3.zero);
        Add<BoxCollider>(limb, "center", new Vector3(0, -0.2f, 0), "size", new Vector3(0.25f, 0.6f, 0.25f));
        // Type and Size are set by name like the other fields, so the limb's side, type and size
        // match the arguments given for its socket.
        Add<LimbGrabbable>(limb, "_rigidbody", Add<Rigidbody>(limb), "_side", side, "_joints", Joints(limb.transform), "Type", type, "Size", size);
        return connector;
    }

    private static T MakeTable<T>(string name, float x) where T : Table
    {
        var table = Make(name, null, x, 0, -2);
        Add<BoxCollider>(table, "center", new Vector3(0, 1, 0), "size", new Vector3(2, 2, 3), "isTrigger", true);
        // The handle is made at world (x, 1, -2), which is local (0, 1, 0) on a table placed at
        // (x, 0, -2).
        return Add<T>(table, "Handle", Make("Handle", table.transform, x, 1, -2).transform);
    }
}
