// The start: does Unity's part for the game's scripts. It builds the Menu and Main scenes in code, stands in for the
// gamepads with typed commands (one a line), steps the game and prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        // Reads standard input until it ends, one command per line, so a piped script drives the
        // whole game and stops at end of input.
        for (string line; (line = Console.ReadLine()) != null;) host.Run(line);
    }
}

/// <summary>
/// Host keeps group and gameOver only so Show can report them; BuildMain sets both, and Show reads
/// them only while the Main scene is current.
/// </summary>
public class Host
{
    const string Usage = "commands: play | join | leave P | move P X Y | fire P | special P | quit P | wait S | show";

    CinemachineTargetGroup group;
    CanvasGroup gameOver;

    public Host()
    {
        Engine.Scenes["Menu"] = () => new GameObject("Play").AddComponent<PlayButton>();
        Engine.Scenes["Main"] = BuildMain;
        // The scene change takes effect at the next step, so the constructor steps once to leave
        // the host standing in the Menu scene.
        SceneManager.LoadScene("Menu");
        Engine.Step();
    }

    /// <summary>Runs one typed command; every command but show and wait is followed by one step.</summary>
    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // A blank line leaves words empty, so words[0] throws IndexOutOfRangeException and the
            // catch prints the usage text.
            switch (words[0])
            {
                case "play": Find<PlayButton>().Play(); break;
                case "join":
                    var joined = Find<PlayerInputManager>().JoinPlayer();
                    // Players are spaced two units apart by index, so player 1 starts at (2, 0)
                    // and the tests can rely on that spot.
                    joined.transform.position = new Vector3(2 * joined.playerIndex, 0);
                    break;
                case "leave": Object.Destroy(Player(words).gameObject); break;
                case "move": Player(words).Press("Move", new Vector2(float.Parse(words[2]), float.Parse(words[3]))); break;
                case "fire": Player(words).Press("Fire"); break;
                case "special": Player(words).Press("Special"); break;
                case "quit": Player(words).Press("Quit"); break;
                case "wait":
                    // Converts seconds to steps as round(S / Time.deltaTime); a result of zero or
                    // less runs no step. The return skips the extra step the other commands get.
                    for (int i = (int)Math.Round(float.Parse(words[1]) / Time.deltaTime); i > 0; i--) Engine.Step();
                    return;
                case "show": Show(); return;
                // An unknown command is treated like a malformed one, so it also prints the usage
                // text.
                default: throw new FormatException();
            }
            Engine.Step();
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException)
        {
            // ArgumentException carries a specific message such as "no player 3" from Find or
            // Player; format and missing-word errors print the general usage instead.
            Console.WriteLine(e is ArgumentException ? e.Message : Usage);
        }
    }

    static T Find<T>() where T : Object =>
        Object.FindObjectsOfType<T>().FirstOrDefault() ?? throw new ArgumentException($"no {typeof(T).Name} in this scene");

    /// <summary>
    /// The match is by playerIndex, not list position. int.Parse runs inside the predicate, so with
    /// no players at all it never runs and "leave x" reports "no player x" rather than the usage.
    /// </summary>
    static PlayerInput Player(string[] words) =>
        Object.FindObjectsOfType<PlayerInput>().FirstOrDefault(p => p.playerIndex == int.Parse(words[1])) ?? throw new ArgumentException("no player " + words[1]);

    void Show()
    {
        Console.WriteLine("scene " + Engine.Scene);
        foreach (var p in Object.FindObjectsOfType<PlayerInput>())
        {
            // The Animator sits on the Mirror child, and facing is read from that child's scale
            // sign: a negative x prints "right".
            var mirror = p.GetComponentInChildren<Animator>();
            var bar = p.GetComponentInChildren<Slider>();
            var art = p.GetComponentsInChildren<SpriteRenderer>();
            // Returns the sprite name of the renderer on the child with that name, or null when
            // that renderer has no sprite.
            string Art(string part) => art.First(r => r.gameObject.name == part).sprite?.name;
            // Charge is printed as the number of Fill renderers the query finds over the number of
            // UIHit slots, for example "charge 1/5".
            Console.WriteLine($"player {p.playerIndex} at {p.transform.position} facing {(mirror.transform.localScale.x < 0 ? "right" : "left")}" +
                $" speed {mirror.GetFloat("speed"):0.00} skin {Art("Body")} face {Art("Face")} health {bar.value:0.0}/{bar.maxValue}" +
                $" charge {art.Count(r => r.gameObject.name == "Fill")}/{p.GetComponentsInChildren<UIHit>().Length}" +
                $" staff {(p.GetComponentInChildren<Staff>() == null ? "no" : "yes")}");
        }
        // A staff held in a hand has the Hand as its parent, so only a dropped staff, lying at the
        // top level, is listed here.
        foreach (var s in Object.FindObjectsOfType<Staff>().Where(s => s.transform.parent == null))
            Console.WriteLine($"staff at {s.transform.position} cooldown alpha {s.GetComponentInChildren<CanvasGroup>().alpha:0.00}" +
                $" fill {s.GetComponentInChildren<Image>().fillAmount:0.00}");
        if (Engine.Scene != "Main") return;
        Console.WriteLine("camera frames " + string.Join(" ", group.Members.Select(t => "P" + t.GetComponent<PlayerInput>().playerIndex)));
        Console.WriteLine($"game over alpha {gameOver.alpha:0.00}");
    }

    void BuildMain()
    {
        // The input manager, GameManager, camera manager and skin select share one object, because
        // JoinPlayer sends OnPlayerJoined with gameObject.SendMessage, which reaches only
        // components on that object.
        var players = new GameObject("Players");
        players.AddComponent<PlayerInputManager>().playerPrefab = PlayerPrefab();
        players.AddComponent<GameManager>();
        group = new GameObject("Camera").AddComponent<CinemachineTargetGroup>();
        // Add writes the component's serialized field targetGroup by name, so the camera manager
        // frames the same group Show prints.
        Add<PlayerCameraManager>(players, "targetGroup", group);
        players.AddComponent<PlayerSkinSelect>();
        var ui = new GameObject("UI");
        gameOver = Child(ui, "GameOver").AddComponent<CanvasGroup>();
        Add<UIManager>(ui, "popupGameOver", gameOver);
    }

    static GameObject PlayerPrefab()
    {
        var p = Engine.Prefab("Player");
        p.tag = "Player";
        p.AddComponent<Rigidbody2D>();
        p.AddComponent<Collider2D>();
        p.AddComponent<PlayerInput>();
        var mirror = Child(p, "Mirror");
        var parts = new[] { "Head", "Body", "Face" }.Select(n => Child(mirror, n).AddComponent<SpriteRenderer>()).ToArray();
        // The Face renderer starts on the "normal" sprite, and the same sprite is then passed as
        // normalFace.
        parts[2].sprite = Art("normal");
        var hand = Child(p, "Hand", 0.6f, 0.3f);
        var staff = Child(hand, "Staff");
        staff.tag = "Staff";
        var staffArt = staff.AddComponent<SpriteRenderer>();
        // The staff's trigger starts disabled, with a radius of 0.3.
        var trigger = staff.AddComponent<Collider2D>();
        (trigger.radius, trigger.isTrigger, trigger.enabled) = (0.3f, true, false);
        staff.AddComponent<Staff>();
        var cooldown = Child(staff, "Cooldown");
        Add<UIStaff>(cooldown, "container", cooldown.AddComponent<CanvasGroup>(), "imgCooldown", cooldown.AddComponent<Image>());
        Add<PlayerMovement>(p, "mirror", mirror.transform);
        Add<PlayerAnimation>(p, "animator", mirror.AddComponent<Animator>());
        Add<PlayerCharacter>(p, "skins", Skins(), "normalFace", parts[2].sprite, "deadFace", Art("dead"), "damageFace", Art("damage"),
            "head", parts[0], "staff", staffArt, "body", parts[1], "face", parts[2]);
        // Each array holds one prefab per skin slot. The tests expect player 1 to throw Shot1 and
        // a third player to throw Shot0.
        Add<PlayerFire>(p, "hand", hand.transform, "spawnPivot", Child(p, "Pivot", 0.8f, 0.3f).transform,
            "prefabNormalProjectile", new[] { Shot("Shot0", 1), Shot("Shot1", 1) },
            "prefabSpecialProjectile", new[] { Shot("Special0", 3), Shot("Special1", 3) });
        p.AddComponent<PlayerHealth>();
        p.AddComponent<PlayerPicker>();
        var bar = Child(p, "Health");
        var hits = new GameObject("Hits");
        hits.AddComponent<RectTransform>();
        // The RectTransform is added before parenting, so the hit container is a UI transform
        // under the health bar.
        hits.transform.SetParent(bar.transform);
        Add<PlayerUI>(p, "sliderHealth", bar.AddComponent<Slider>(), "hitsContainer", hits.transform, "hitFillPrefab", HitPrefab());
        return p;
    }

    /// <summary>
    /// Normal shots deal 1 damage and specials 3, all at speed 5.
    /// </summary>
    static GameObject Shot(string name, int damage)
    {
        var s = Engine.Prefab(name);
        s.tag = "Projectile";
        s.AddComponent<Rigidbody2D>();
        s.AddComponent<Collider2D>().radius = 0.2f;
        Add<Projectile>(s, "speed", 5f, "damage", damage);
        Child(s, "Trail").AddComponent<TrailRenderer>();
        return s;
    }

    /// <summary>
    /// Each hit slot has a Fill child holding the "hit" sprite; Show counts these Fill renderers as
    /// charge.
    /// </summary>
    static UIHit HitPrefab()
    {
        var h = Engine.Prefab("Hit");
        var fill = Child(h, "Fill");
        fill.AddComponent<SpriteRenderer>().sprite = Art("hit");
        return Add<UIHit>(h, "fill", fill);
    }

    /// <summary>Two skins of placeholder art, in the script's own private skin type.</summary>
    static IList Skins()
    {
        // CharacterSkin is a private nested type, so reflection finds it and builds a List of
        // exactly that type, letting the list be written into the skins field.
        var type = typeof(PlayerCharacter).GetNestedType("CharacterSkin", BindingFlags.NonPublic);
        var skins = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
        for (int i = 0; i < 2; i++)
        {
            // Passing true allows a non-public constructor. The sprites are named head0, staff0,
            // body0 for the first skin, which is why Show prints "skin body0".
            var skin = Activator.CreateInstance(type, true);
            foreach (var part in new[] { "head", "staff", "body" }) Engine.Set(skin, part, Art(part + i));
            skins.Add(skin);
        }
        return skins;
    }

    /// <summary>
    /// The sprite carries only a name, and that name is all Show prints.
    /// </summary>
    static Sprite Art(string name) => new() { name = name };

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        // The position is local to the parent, so Hand at (0.6, 0.3) moves with its player.
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    /// <summary>Adds a component and sets its serialized fields from name and value pairs.</summary>
    static T Add<T>(GameObject g, params object[] fields) where T : Component
    {
        var c = g.AddComponent<T>();
        // The fields are read two at a time: the name at an even index and its value right after
        // it.
        for (int i = 0; i < fields.Length; i += 2) Engine.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }
}
