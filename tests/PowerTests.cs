using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Mirror;
using UnityEngine;
using Xunit;

public class PowerTests : GameTest
{
    public PowerTests()
    {
        // No frame is run here; each test runs its own.
        Run("click Host", "click JoinLocal");
    }

    // A power with no other near it, so a grab takes it alone.
    T WaitFor<T>() where T : Power
    {
        // At most 400 rounds of 10 frames; if no lone power turns up, Alone and so this give null.
        for (int i = 0; i < 400 && Alone<T>() == null; i++) Run("frames 10");
        return Alone<T>();
    }

    /// <summary>
    /// The o == p test skips the power itself; distance is in 3D between transforms.
    /// </summary>
    static T Alone<T>() where T : Power => Object.FindObjectsOfType<T>().FirstOrDefault(p =>
        Object.FindObjectsOfType<Power>().All(o => o == p || Vector3.Distance(o.transform.position, p.transform.position) > 3));

    // Walks the host's player onto the power and holds I there.
    string Grab(Power power)
    {
        Vector3 p = power.transform.position;
        // Point 40, 40 lies outside the -20 to 19 area where powers appear, so the player leaves
        // the power's trigger after the grab.
        return Run($"place #{Players[0].netId} {p.x} 0 {p.z}", "frames 1", "key I", $"place #{Players[0].netId} 40 0 40");
    }

    static MyPlayerUI UI => Find<MyPlayerUI>();

    /// <summary>
    /// Slot(1) is the first of powerSlotsInScene.
    /// </summary>
    static Slot Slot(int i) => UI.powerSlotsInScene[i - 1];

    [Fact]
    public void Powers_appear_every_1_or_2_seconds_inside_the_area_and_die_after_10_seconds_unheld()
    {
        Dictionary<uint, int> born = new Dictionary<uint, int>();
        Dictionary<uint, int> died = new Dictionary<uint, int>();
        // Over 700 frames each power's first and vanishing frame is logged by netId; each must
        // appear within -20 to 19 on x and z and be a bird or a ghost.
        for (int frame = 1; frame <= 700; frame++)
        {
            Run("frames 1");
            Power[] powers = Object.FindObjectsOfType<Power>();
            foreach (Power p in powers.Where(p => !born.ContainsKey(p.netId)))
            {
                born[p.netId] = frame;
                Assert.InRange(p.transform.position.x, -20, 19);
                Assert.InRange(p.transform.position.z, -20, 19);
                Assert.True(p is BirdPower || p is GhostPower);
            }
            foreach (uint id in born.Keys.Where(id => !died.ContainsKey(id) && powers.All(p => p.netId != id)).ToList()) died[id] = frame;
        }

        int[] births = born.Values.OrderBy(f => f).ToArray();
        // Consecutive births are exactly 51 or 101 frames apart; each power seen to vanish lived
        // 495 to 505 frames.
        Assert.All(births.Zip(births.Skip(1), (a, b) => b - a), gap => Assert.True(gap == 51 || gap == 101, "gap " + gap));
        Assert.NotEmpty(died);
        Assert.All(died, d => Assert.InRange(d.Value - born[d.Key], 495, 505));
    }

    [Fact]
    public void An_expiring_power_leaves_the_next_one_ageing_and_no_power_is_made_while_the_client_is_not_ready()
    {
        while (PowerSpawner.Instance.powersInventory.Count < 2) Run("frames 10");
        Power first = PowerSpawner.Instance.powersInventory[0].GetComponent<Power>();
        Power second = PowerSpawner.Instance.powersInventory[1].GetComponent<Power>();
        // With 0.01 of life left the first expires next frame, and the second must lose exactly
        // that frame's deltaTime, to 4 decimals.
        first.remaining_life_time = 0.01f;
        float life = second.remaining_life_time;
        Run("frames 1");
        // Unity objects that were destroyed compare equal to null only through ==, so Assert.Null
        // would not do here.
        Assert.True(first == null);
        Assert.Equal(life - Time.deltaTime, second.remaining_life_time, 4);

        // The client is marked not ready by reflection; 200 frames later every power present must
        // be one the server spawned.
        typeof(NetworkClient).GetProperty("ready").SetValue(null, false);
        Run("frames 200");
        Assert.All(Object.FindObjectsOfType<Power>(), p => Assert.Contains(p.netIdentity, NetworkServer.spawned.Values));
    }

    [Fact]
    public void The_tooltip_shows_while_a_player_is_in_the_power_trigger()
    {
        Power power = WaitFor<Power>();
        Vector3 p = power.transform.position;

        // Standing on the power shows its tooltip; moving to 40, 40 hides it after a frame.
        Run($"place #{Players[0].netId} {p.x} 0 {p.z}", "frames 1");
        Assert.True(power.tooltipUI.activeSelf);
        Run($"place #{Players[0].netId} 40 0 40", "frames 1");
        Assert.False(power.tooltipUI.activeSelf);
    }

    [Fact]
    public void Grab_hides_the_power_on_the_player_and_fills_the_first_free_slot()
    {
        BirdPower power = WaitFor<BirdPower>();
        // After a grab the power is hidden with its emission and light off, rides on the player
        // under the player's connection, and labels slot 1, which is highlighted.
        string printed = Grab(power);

        Assert.False(power.GetComponent<MeshRenderer>().enabled);
        Assert.False(power.powerEffect.GetComponent<ParticleSystem>().emission.enabled);
        Assert.False(power.powerEffect.GetComponent<Light>().enabled);
        Assert.Same(Players[0].transform, power.transform.parent);
        Assert.Contains("sound: grab", printed);
        Assert.Contains(NetworkServer.spawned.Values, i => i.name == "GrabEffect(Clone)");
        Assert.Contains(power, Players[0].powerSyncList);
        Assert.Same(Players[0].connectionToClient, power.connectionToClient);
        Assert.Equal("Bird", Slot(1).GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.Same(power, UI.GetHighlighted());
    }

    [Fact]
    public void Right_click_moves_the_highlight_round_the_three_slots_with_a_sound()
    {
        // Each right click plays the select sound and leaves exactly one slot highlighted,
        // stepping 1 to 2, 3 and back to 1.
        foreach (int next in new[] { 2, 3, 1 })
        {
            Assert.Contains("sound: select", Run("mouse 1"));
            Assert.Equal(new[] { next }, Enumerable.Range(1, 3).Where(i => Slot(i).IsHighlighted));
        }
    }

    [Fact]
    public void Throw_drops_the_highlighted_power_visible_above_the_player_and_frees_its_slot()
    {
        Power power = WaitFor<Power>();
        Grab(power);
        // Thrown at (3, 0, 4), the power lands half a unit up, unparented and visible, and slot 1
        // is emptied.
        Run($"place #{Players[0].netId} 3 0 4", "key T");

        Assert.Equal(new Vector3(3, 0.5f, 4), power.transform.position);
        Assert.Null(power.transform.parent);
        Assert.True(power.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(0, Slot(1).FillAmount);
        Assert.False(Slot(1).HasOwner);
        Assert.Null(UI.GetHighlighted());
        Assert.DoesNotContain(power, Players[0].powerSyncList);
        // With nothing held, throw and use must print no error.
        Assert.DoesNotContain("error", Run("key T", "key U"));
    }

    [Fact]
    public void Bird_lifts_the_camera_orbits_to_35_for_5_seconds_then_the_power_is_consumed()
    {
        BirdPower power = WaitFor<BirdPower>();
        Grab(power);
        CinemachineFreeLook look = Find<CinemachineFreeLook>();
        float[] heights = look.m_Orbits.Select(o => o.m_Height).ToArray();

        // After 124 frames all orbits sit at 35 and the slot reads 50/100; 160 frames later the
        // saved heights are back, the power is consumed and destroyed and its slot is free.
        Run("key U", "frames 124");
        Assert.All(look.m_Orbits, o => Assert.Equal(35, o.m_Height));
        Assert.Equal("50/100", Slot(1).GetComponentInChildren<TMPro.TMP_Text>().text);

        string printed = Run("frames 160");
        Assert.Equal(heights, look.m_Orbits.Select(o => o.m_Height));
        Assert.Contains("sound: consumed", printed);
        Assert.True(power == null);
        Assert.Equal(0, Slot(1).FillAmount);
        Assert.False(Slot(1).HasOwner);
    }

    [Fact]
    public void Ghost_hides_its_holder_from_the_other_side_for_5_seconds()
    {
        GhostPower power = WaitFor<GhostPower>();
        Grab(power);

        // Slot 0 of the holder's mesh state is off 200 frames after U and on again 60 frames
        // later.
        Run("key U", "frames 200");
        Assert.False(Players[0].skinnedMeshRendererState[0]);
        Run("frames 60");
        Assert.True(Players[0].skinnedMeshRendererState[0]);

        // The remote's own ghost, as its client commands it: its copy here hides and cannot be spotted.
        power.CmdDisableSkinnedMesh(Players[1]);
        // The remote at (0, 0, 5) would be in view of the host at the origin, yet neither side
        // spots the other, and the copy's flashlight meshes are off too.
        Run($"place #{Players[0].netId} 0 0 0", $"place #{Players[1].netId} 0 0 5", "frames 1");
        Assert.False(Players[1].GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.False(Players[1].discoveryText.activeSelf || Players[0].discoveryText.activeSelf);
        Assert.All(Players[1].flashLightObject.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
    }

    [Fact]
    public void Slot_rules_full_ui_highlight_with_owner_label_rounding_down_and_free_at_fill_0()
    {
        while (Object.FindObjectsOfType<Power>().Length < 4) Run("frames 10");
        Power[] p = Object.FindObjectsOfType<Power>();
        // Four grabs on the UI alone: the first three fill slots 1 to 3 in order, the fourth gets
        // none, and the first is highlighted.
        foreach (Power power in p) UI.OnGrabPower(power);

        Assert.Equal(p.Take(3), Enumerable.Range(1, 3).Select(i => Slot(i).GetOwner()));
        Assert.Null(p[3].GetAssociatedSlot());
        Assert.Same(p[0], UI.GetHighlighted());
        // Moving the highlight to slot 2 and clearing its owner leaves nothing highlighted.
        Slot(1).RemoveHighlight();
        Slot(2).AddHighlight();
        Slot(2).ClearOwner();
        Assert.Null(UI.GetHighlighted());

        // 0.456 shows as 45/100, rounded down; a negative fill clears the label and frees slot 3
        // for the fourth power.
        UI.OnUsePower(p[2], 0.456f);
        Assert.Equal("45/100", Slot(3).GetComponentInChildren<TMPro.TMP_Text>().text);
        UI.OnUsePower(p[2], -0.01f);
        Assert.Equal("", Slot(3).GetComponentInChildren<TMPro.TMP_Text>().text);
        UI.OnGrabPower(p[3]);
        Assert.Same(Slot(3), p[3].GetAssociatedSlot());
    }

    [Fact]
    public void A_held_power_does_not_age()
    {
        Power power = WaitFor<Power>();
        Grab(power);
        // Over 600 frames a held power keeps exactly the same remaining life.
        float life = power.remaining_life_time;

        Run("frames 600");
        Assert.True(power != null);
        Assert.Equal(life, power.remaining_life_time);
    }
}
