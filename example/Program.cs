/*
 * Builds the scene once, then reads standard input to its end, one command per line, and drives
 * EngineHost with each. Empty lines and lines whose first word starts with # are skipped. Any
 * first word other than mouse or look is read as a frame count. Look reads EngineHost.Objects: it
 * recurses through PrintTree for the hierarchy and formats field values with Show, which recurses
 * into lists.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene, then runs frames at 1/60 s as standard input says.
/// `N [KEY ...]` runs N frames with those keys held; `mouse X Y` puts the mouse at that screen
/// pixel; `look [NAME]` prints the objects of that name, or without a name the hierarchy.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets several spaces separate words, so a line of only spaces
            // gives no words and is skipped.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            if (words[0] == "mouse")
            {
                EngineHost.SetMouse(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
            }
            else if (words[0] == "look")
            {
                Look(string.Join(" ", words.Skip(1)));
            }
            else
            {
                // Key names parse ignoring case, so w and W both give KeyCode.W. A name outside
                // KeyCode throws, and nothing here catches it.
                EngineHost.SetKeys(words.Skip(1).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray());
                // Keys are set before the loop, so they stay held for all N frames. A count of 0
                // only changes the held keys, which then apply from the next frame run.
                for (int i = int.Parse(words[0]); i > 0; i--)
                {
                    EngineHost.Frame(1f / 60);
                }
            }
        }
    }

    private static void Look(string name)
    {
        if (name.Length == 0)
        {
            foreach (var root in EngineHost.Objects.Where(o => o.transform.parent == null))
            {
                PrintTree(root.transform, "");
            }
            return;
        }
        foreach (var gameObject in EngineHost.Objects.Where(o => o.name == name))
        {
            Console.WriteLine($"{gameObject.name} {gameObject.transform.position}{(gameObject.activeInHierarchy ? "" : " (inactive)")}");
            // GetComponentsInChildren also returns the children's components, so the filter keeps
            // only those on this object.
            foreach (var component in gameObject.GetComponentsInChildren<Component>().Where(c => c.gameObject == gameObject))
            {
                Console.WriteLine("  " + component.GetType().Name);
                // Walks from the component's own class up to Component. With DeclaredOnly each
                // class lists only its own fields, so derived fields print before inherited ones
                // and none prints twice.
                for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsNotSerialized))
                    {
                        // An auto-property's backing field is named <Name>k__BackingField, so
                        // stripping the brackets and the suffix prints it as Name.
                        Console.WriteLine($"    {field.Name.Replace("<", "").Replace(">k__BackingField", "")} = {Show(field.GetValue(component))}");
                    }
                }
            }
        }
    }

    private static void PrintTree(Transform transform, string indent)
    {
        Console.WriteLine(indent + transform.name);
        for (int i = 0; i < transform.childCount; i++)
        {
            PrintTree(transform.GetChild(i), indent + "  ");
        }
    }

    /// <summary>
    /// Unity objects are tested with their bool conversion, so a destroyed or empty reference
    /// prints None. A string is kept out of the list case because it is an IEnumerable of char. A
    /// two-item array prints as [a, b], with each item passed through Show again.
    /// </summary>
    private static string Show(object value) => value switch
    {
        UnityEngine.Object o => o ? o.name : "None",
        IEnumerable list and not string => "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]",
        _ => value?.ToString() ?? "None"
    };
}
