using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene for each test and drives it through the host's side of the engine.
/// </summary>
public abstract class SceneTest
{
    protected const float Frame = 1f / 60;

    protected SceneTest()
    {
        Scene.Build();
        // With this seed the scavengers' first item lies on the floor after about 6 s.
        Random.InitState(11);
    }

    protected static GameObject Player => Scene.Find("Player");
    protected static Transform Holder => Player.transform.GetChild(1);
    protected static NPC NPC1 => Get<NPC>("NPC1");
    protected static NPC NPC2 => Get<NPC>("NPC2");

    protected static T Get<T>(string name) => Scene.Find(name).GetComponent<T>();

    protected static object Field(object target, string name) => Scene.FieldOf(target, name).GetValue(target);

    protected static void Run(int frames, params KeyCode[] keys)
    {
        EngineHost.SetKeys(keys);
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame(Frame);
        }
    }

    /// <summary>
    /// Holds the key for some frames, then lets it go for one.
    /// </summary>
    protected static void Press(KeyCode key, int frames = 3)
    {
        Run(frames, key);
        Run(1);
    }

    /// <summary>
    /// Puts the player where its item holder comes over the point.
    /// </summary>
    protected static void HoldOver(float x, float z)
    {
        Player.transform.position = new Vector3(x, 0, z - 0.7f);
        Run(1);
    }

    /// <summary>
    /// Runs frames until a scavenger's item lies loose on the floor.
    /// </summary>
    protected static Item WaitForItem()
    {
        for (int i = 0; i < 3000; i++)
        {
            Run(1);
            var item = GrabbableManager.Instance.Items.OfType<Item>().FirstOrDefault(x => !x.Held && x.transform.position.y < 0.2f);
            if (item != null)
            {
                return item;
            }
        }
        throw new Xunit.Sdk.XunitException("no item came");
    }

    /// <summary>
    /// The player walks up to the scavenger's first item and picks it up.
    /// </summary>
    protected static Item PickUpItem()
    {
        var item = WaitForItem();
        Player.transform.position = item.transform.position + new Vector3(0, -item.transform.position.y, -0.5f);
        Press(KeyCode.E);
        Assert.Same(Holder, item.transform.parent);
        return item;
    }

    /// <summary>
    /// The player picks the NPC up from just in front of it and drops it over the point.
    /// </summary>
    protected static void Carry(NPC npc, float x, float z)
    {
        Player.transform.position = npc.transform.position + new Vector3(0, -npc.transform.position.y, -1.2f);
        Press(KeyCode.E);
        HoldOver(x, z);
        Press(KeyCode.E);
    }

    /// <summary>
    /// The player drops the scavengers' first item on the NPC.
    /// </summary>
    protected static Item DropItemOn(NPC npc)
    {
        var item = PickUpItem();
        HoldOver(npc.transform.position.x, npc.transform.position.z);
        Press(KeyCode.E);
        return item;
    }
}
