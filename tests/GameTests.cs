// One test a job, typed commands through the example's scenes, then the rules the jobs rest on.
using System;
using System.IO;
using System.Linq;
using LUT;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so every test starts from a fresh Host in the Menu
/// scene with its own output writer.
/// </summary>
public class GameTests
{
    readonly StringWriter output = new();
    readonly Host host;

    public GameTests()
    {
        // Output is redirected before the Host exists, so everything it prints is captured,
        // including the LogError message checked in the scene test.
        Console.SetOut(output);
        host = new Host();
    }

    /// <summary>Runs typed commands; returns what they printed.</summary>
    string Run(params string[] lines)
    {
        // Clearing first makes each Run return only what its own commands printed.
        output.GetStringBuilder().Clear();
        foreach (var line in lines) host.Run(line);
        return output.ToString();
    }

    /// <summary>
    /// Takes the last matching line, so after several shows the latest state wins.
    /// </summary>
    static string Line(string screen, string start) => screen.Split('\n').Last(l => l.StartsWith(start));

    /// <summary>
    /// Splits on '(' and ',' to get the x text, for example "player 0 at (0.80, 0.00)" gives 0.80.
    /// </summary>
    static float X(string line) => float.Parse(line.Split('(', ',')[1]);

    static Projectile[] Shots() => Object.FindObjectsOfType<Projectile>();

    /// <summary>Two players; player 0 hits player 1 five times, which fills its charge.</summary>
    void Charge()
    {
        // Player 0 faces right toward player 1 at x = 2, then stands still. The 1.1 s waits
        // outlast the throw cooldown, so all five throws land and the charge reaches 5/5.
        Run("play", "join", "join", "move 0 1 0", "fire 0", "move 0 0 0");
        for (int i = 0; i < 4; i++) Run("wait 1.1", "fire 0");
        Run("wait 1.1");
    }

    /// <summary>After the staff's cooldown player 0 walks off and back onto it.</summary>
    string WalkOverStaff() => Run("wait 4", "move 0 -1 0", "wait 0.5", "move 0 1 0", "wait 0.5", "move 0 0 0", "wait 0.3", "show");

    [Fact]
    public void Menu_play_loads_the_arena()
    {
        Assert.StartsWith("scene Menu", Run("show"));
        Assert.StartsWith("scene Main", Run("play", "show"));
    }

    [Fact]
    public void Join_gives_skin_index_camera_and_list()
    {
        var screen = Run("play", "join", "join", "show", "fire 1");
        // A fresh player shows ten health, five empty hit slots and its staff in hand.
        Assert.Contains("player 0 at (0.00, 0.00) facing left speed 0.00 skin body0 face normal health 10.0/10 charge 0/5 staff yes", screen);
        Assert.Contains("skin body1", Line(screen, "player 1"));
        Assert.Contains("camera frames P0 P1", screen);
        Assert.Equal(2, Singleton<GameManager>.Instance.Players.Count);
        Assert.Equal("Shot1(Clone)", Shots().Single().gameObject.name);
    }

    [Fact]
    public void Leave_takes_the_player_out()
    {
        var screen = Run("play", "join", "join", "leave 0", "show");
        Assert.DoesNotContain("player 0", screen);
        // The trailing newline checks that P1 is the only member framed.
        Assert.Contains("camera frames P1\n", screen);
        Assert.Equal(1, Singleton<GameManager>.Instance.Players.Single().playerIndex);
    }

    [Fact]
    public void Move_eases_faces_and_animates()
    {
        Run("play", "join");
        // One step into a move, the speed is still easing at 0.40. After a second it reaches 2.00,
        // and the player has covered 0.8 to 1 unit.
        Assert.Contains("facing right speed 0.40", Run("move 0 1 0", "show"));
        var screen = Run("wait 1", "show");
        Assert.InRange(X(Line(screen, "player 0")), 0.8f, 1f);
        Assert.Contains("facing right speed 2.00", screen);
        Assert.Contains("facing left", Run("move 0 -1 0", "show"));
    }

    [Fact]
    public void Fire_throws_a_pooled_projectile_where_the_stick_aims()
    {
        Run("play", "join", "fire 0");
        var shot = Shots().Single();
        Assert.Equal(new Vector2(0, 5), shot.GetComponent<Rigidbody2D>().velocity);
        Run("wait 1.1");
        Assert.Empty(Shots());
        Run("move 0 0.3 0", "fire 0");
        // Assert.Same shows the recycled shot came back from the pool rather than a new copy.
        Assert.Same(shot, Shots().Single());
        Assert.Equal(new Vector2(0, 5), shot.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void A_shot_through_two_players_goes_back_to_the_pool_once()
    {
        Run("play", "join", "join", "join", "move 2 -1 0", "wait 2", "move 2 0 0", "move 0 1 0", "fire 0", "move 0 0 0", "wait 1.1");
        Run("fire 0", "fire 2");
        // Had the shot entered the free list twice, Spawn could hand out the same object for both
        // throws, leaving one shot instead of two.
        Assert.Equal(2, Shots().Length);
    }

    [Fact]
    public void Hit_damages_eases_the_bar_and_charges_the_thrower()
    {
        var screen = Run("play", "join", "join", "move 0 1 0", "fire 0", "move 0 0 0", "wait 0.1", "show");
        Assert.Contains("face damage health 9.", Line(screen, "player 1"));
        // After 0.1 s the bar is still easing toward 9, so it cannot read 9.0 yet.
        Assert.DoesNotContain("health 9.0", screen);
        Assert.Contains("charge 1/5", Line(screen, "player 0"));
        Assert.Contains("face normal health 9.0/10", Line(Run("wait 0.4", "show"), "player 1"));
    }

    [Fact]
    public void Special_drops_the_staff_and_speeds_the_thrower()
    {
        Charge();
        Assert.Contains("charge 5/5", Run("show"));
        var screen = Run("special 0", "show");
        Assert.Contains("charge 0/5 staff no", Line(screen, "player 0"));
        Assert.Equal("Special0(Clone)", Shots().Single().gameObject.name);
        // Five hits take 10 to 5, and the special's 3 leaves 2.0. Without the staff, fire 0 throws
        // nothing.
        Assert.Contains("health 2.0/10", Line(Run("wait 0.5", "fire 0", "show"), "player 1"));
        Assert.Empty(Shots());
        screen = Run("wait 1.5", "show");
        Assert.Contains("cooldown alpha 1.00 fill 0.5", screen);
        // The faster pace carries the player 1.4 to 1.8 units in a second, against 0.8 to 1 at the
        // normal speed.
        Assert.InRange(X(Line(Run("move 0 -1 0", "wait 1", "show"), "player 0")), -1.8f, -1.4f);
    }

    [Fact]
    public void Staff_is_picked_only_after_its_cooldown()
    {
        Charge();
        var dropped = Run("special 0", "move 0 -1 0", "wait 0.5", "move 0 1 0", "wait 0.5", "move 0 0 0", "wait 0.3", "show");
        // The staff's trigger is entered during its cooldown, yet the player does not pick it up.
        Assert.Contains("Entered trigger", dropped);
        Assert.Contains("staff no", Line(dropped, "player 0"));
        Assert.Contains("staff yes", Line(WalkOverStaff(), "player 0"));
        // Once picked up, the staff has a parent again and drops out of the "staff at" list.
        Assert.DoesNotContain("staff at", Run("show"));
        var from = X(Line(Run("wait 1", "show"), "player 0"));
        Assert.InRange(X(Line(Run("move 0 1 0", "wait 1", "show"), "player 0")) - from, 0.8f, 1f);
        Run("fire 0");
        Assert.Single(Shots());
    }

    [Fact]
    public void Death_stops_the_player_and_ends_the_round()
    {
        Charge();
        Run("special 0");
        WalkOverStaff();
        var screen = Run("fire 0", "wait 0.2", "show");
        Assert.Contains("Player dead.", screen);
        Assert.Contains("face dead", Line(screen, "player 1"));
        Assert.Contains("camera frames P0\n", screen);
        screen = Run("move 1 -1 0", "wait 0.5", "show");
        // A dead player ignores the stick and stays at its join spot.
        Assert.Contains("player 1 at (2.00, 0.00)", screen);
        Assert.Contains("face dead", Line(screen, "player 1"));
        Assert.Contains("game over alpha 1.00", screen);
        Assert.True(Object.FindObjectsOfType<CanvasGroup>().Single(g => g.gameObject.name == "GameOver").blocksRaycasts);
        Run("fire 1");
        Assert.Empty(Shots());
    }

    [Fact]
    public void Quit_returns_to_the_menu()
    {
        Assert.StartsWith("scene Menu", Run("play", "join", "quit 0", "show"));
        Run("play");
        Assert.Empty(Singleton<GameManager>.Instance.Players);
    }

    [Fact]
    public void Throw_rules_cooldown_and_special_without_charge()
    {
        Run("play", "join", "fire 0", "wait 0.5", "fire 0");
        Assert.Single(Shots());
        Run("wait 1", "special 0");
        Assert.Empty(Shots());
        Assert.Contains("staff yes", Run("show"));
    }

    [Fact]
    public void A_third_player_past_the_skins_gets_skin_and_projectiles_0()
    {
        var screen = Run("play", "join", "join", "join", "show", "fire 2");
        Assert.Contains("skin body0", Line(screen, "player 2"));
        Assert.Equal("Shot0(Clone)", Shots().Single().gameObject.name);
    }

    [Fact]
    public void An_unregistered_scene_keeps_the_current_one()
    {
        Run("play");
        SceneManager.LoadScene("Arena");
        Assert.Contains("not in the build settings", output.ToString());
        // A step after the failed load, the current scene is still Main.
        Assert.StartsWith("scene Main", Run("wait 0.02", "show"));
    }
}
