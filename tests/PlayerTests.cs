/*
 * Plays a hosted game with a second, local client through console commands and checks the host's
 * player: moving, sprinting, jumping, crouching, climbing, the flashlight, spotting and hitting,
 * score and winning, plus level layout and input. The constructor runs before each test, so
 * Players always holds two controllers, read as Host and Remote. Positions, frame counts and sound
 * names come from the example scene, and results are read from printed lines and component state.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Cinemachine;
using Mirror;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    public PlayerTests()
    {
        // Starts a host, joins a local client and runs one frame so both players exist before a
        // test reads Players.
        Run("click Host", "click JoinLocal", "frames 1");
    }

    static PlayerController Host => Players[0];
    static PlayerController Remote => Players[1];
    static Animator HostAnimator => Host.GetComponent<Animator>();
    static MyPlayerUI UI => Find<MyPlayerUI>();

    /// <summary>
    /// Moves a player by its network id through the place command and returns what that printed.
    /// </summary>
    string Place(PlayerController p, float x, float y, float z) => Run($"place #{p.netId} {x} {y} {z}");

    /// <summary>
    /// Matches step sounds numbered after step on the FootSteps object; invariant parsing keeps the
    /// dot as decimal mark.
    /// </summary>
    static float[] Volumes(string printed) =>
        Regex.Matches(printed, @"sound: step\d \(FootSteps, volume ([\d.]+)\)").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void Move_accelerates_turns_and_sprint_drains_the_run_bar_with_walking_and_running_footsteps()
    {
        // Forty frames of forward input bring ForwardSpeed to 16 and two walking steps; the last
        // argument of these Assert.Equal calls is the decimal places compared.
        string walking = Run("move 0 1", "frames 40");
        Assert.Equal(16, HostAnimator.GetFloat("ForwardSpeed"), 3);
        Assert.Equal(2, Volumes(walking).Length);
        Assert.All(Volumes(walking), v => Assert.InRange(v, 0.1f, 0.2f));

        // Holding A for 20 frames sprints: the bar drops to 0.7, shown as 70/100, and running
        // steps all play at a fixed 0.3.
        string running = Run("key A 20");
        Assert.True(HostAnimator.GetBool("FastRun"));
        Assert.Equal(0.7f, UI.RunAbilityValue, 3);
        Assert.Equal("70/100", UI.runAbilityBarText.text);
        Assert.True(Volumes(running).Length >= 2);
        Assert.All(Volumes(running), v => Assert.Equal(0.3f, v));

        // Ten frames with no input must leave ForwardSpeed at 10, written as 24 - 14, while the
        // bar creeps up only to between 0.707 and 0.708.
        Run("move 0 0", "frames 10");
        Assert.Equal(24 - 14, HostAnimator.GetFloat("ForwardSpeed"), 3);
        Assert.InRange(UI.RunAbilityValue, 0.707f, 0.708f);

        // Yaw is read before and after, so ten frames of half sideways input are checked as a 35
        // degree difference.
        float yaw = Host.transform.eulerAngles.y;
        Run("move 0.5 0", "frames 10", "move 0 0");
        Assert.Equal(35, Host.transform.eulerAngles.y - yaw, 1);
    }

    [Fact]
    public void Run_ability_stays_within_0_and_1()
    {
        // A 100-frame sprint drains the bar to within 0.001 of 0; a large increase afterwards
        // stops at 1.
        Run("move 0 1", "key A 100");
        Assert.InRange(UI.RunAbilityValue, 0, 0.001f);
        UI.IncreaseRunAbilityValue(10, 1);
        Assert.Equal(1, UI.RunAbilityValue);
    }

    [Fact]
    public void Jump_readies_then_pushes_the_body_up_without_root_motion_until_it_lands()
    {
        Run("jump 1", "frames 1");
        Assert.True(HostAnimator.GetBool("ReadyJump"));

        Run("jump 0", "frames 1");
        // The stub Rigidbody keeps AddForce as velocity, so 2750 is the upward force on release;
        // root motion is off that frame and back on, with JumpBody cleared, one frame later.
        Assert.Equal(2750, Host.GetComponent<Rigidbody>().velocity.y);
        Assert.False(HostAnimator.applyRootMotion);
        Run("frames 1");
        Assert.True(HostAnimator.applyRootMotion);
        Assert.False(HostAnimator.GetBool("JumpBody"));
    }

    [Fact]
    public void Crouch_toggles_on_C_and_silences_footsteps()
    {
        // Pressed once, C crouches and 40 walking frames print no step; pressed again, Crouching
        // clears.
        Run("key C");
        Assert.True(Host.isCrouching);
        Assert.Empty(Volumes(Run("move 0 1", "frames 40")));
        Run("key C");
        Assert.False(HostAnimator.GetBool("Crouching"));
    }

    [Fact]
    public void Climb_turns_gravity_off_until_leaving_and_descending_from_the_back_ends_on_the_ground()
    {
        Rigidbody body = Host.GetComponent<Rigidbody>();
        // Standing at (10, 0, 4.6) starts a climb, which switches gravity off on the body.
        Place(Host, 10, 0, 4.6f);
        Run("frames 2");
        Assert.True(HostAnimator.GetBool("Climbing") && Host.isClimbing);
        Assert.False(body.useGravity);

        // Back at (10, 0, 0) the climb ends with gravity on, the player ending at (9.5, 0, 0),
        // half a unit short of where it was placed.
        Place(Host, 10, 0, 0);
        Run("frames 2");
        Assert.Equal(new Vector3(9.5f, 0, 0), Host.transform.position);
        Assert.True(body.useGravity);
        Assert.False(Host.isClimbing);

        // Placed high at (10, 3.6, 6.4), the player is descending within three frames and stands
        // at x 10.2.
        Place(Host, 10, 3.6f, 6.4f);
        Run("frames 3");
        Assert.True(Host.isDescending);
        Assert.Equal(10.2f, Host.transform.position.x, 3);

        Place(Host, 10, 0, 0);
        Run("frames 2");
        Assert.False(HostAnimator.GetBool("Descending") || Host.isDescending || Host.isClimbing);
    }

    [Fact]
    public void Flashlight_follows_left_shift_with_one_click_each_way_and_the_spine_is_clamped()
    {
        Light light = Host.GetComponentInChildren<Light>();
        // A look of 400, -400 with left shift held 3 frames lights the lamp with one click, and
        // the spine stops at 70 degrees on both axes.
        string on = Run("look 400 -400", "key LeftShift 3");
        Assert.Equal(4, light.intensity);
        Assert.True(HostAnimator.GetBool("LampIdle"));
        Assert.Single(Regex.Matches(on, "sound: click"));
        // Both sides come from quaternions as Euler angles, so one rotation written with other
        // angles still matches.
        Assert.Equal(Quaternion.Euler(70, 70, 0).eulerAngles, Host.spine.localEulerAngles);

        // Thirty frames after the key is released the lamp is off, again with a single click.
        string off = Run("frames 30");
        Assert.Equal(0, light.intensity);
        Assert.Single(Regex.Matches(off, "sound: click"));

        // The remote turns its light on, as its client commands it: its copy here mirrors it.
        Remote.SetFlashightState(true);
        Run("frames 1");
        Assert.Equal(4, Remote.GetComponentInChildren<Light>().intensity);
    }

    [Fact]
    public void The_flashlight_reaches_only_another_object_on_the_player_layer()
    {
        // The remote at (-5, 0, 8) is within the flashlight's reach; at (5, 0, 0) it is not.
        FlashLight flashLight = Host.flashLightObject.GetComponent<FlashLight>();
        Place(Remote, -5, 0, 8);
        Assert.True(flashLight.ReachOpponent(Host.netIdentity));
        Place(Remote, 5, 0, 0);
        Assert.False(flashLight.ReachOpponent(Host.netIdentity));
    }

    [Fact]
    public void Spotting_shows_the_discovery_text_and_a_click_hits_the_opponent_whose_camera_shakes()
    {
        Place(Remote, -5, 0, 5);
        Run("frames 1");
        Assert.True(Host.discoveryText.activeSelf);

        // One left click takes 0.05 off the remote's overhead bar and sends the shake and the
        // alert to connection 1 as target RPCs.
        string printed = Run("mouse 0");
        Assert.Contains("sound: validation", printed);
        Assert.Equal(0.95f, Remote.overHeadLifeBar.fillAmount, 3);
        Assert.Contains("TargetRpc TargetShakeCamera on Player [connId=1] sent to connection 1", printed);
        Assert.Contains("TargetRpc TargetAlertPlayer on Player [connId=1] sent to connection 1", printed);

        // The remote's click on the host's player: the host's own camera shakes and it hears the alert.
        Host.TakeDamage();
        // The shake shows on the noise of the FreeLook's middle rig, index 1: gains 4 and 10, back
        // to 1 and 1 after 151 frames.
        CinemachineBasicMultiChannelPerlin noise = Find<CinemachineFreeLook>().GetRig(1).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>();
        Assert.Contains("sound: alert", Run());
        Assert.Equal((4, 10), (noise.m_AmplitudeGain, noise.m_FrequencyGain));
        Run("frames 151");
        Assert.Equal((1, 1), (noise.m_AmplitudeGain, noise.m_FrequencyGain));
    }

    [Fact]
    public void Vision_needs_the_opponent_within_60_degrees_and_no_wall_between()
    {
        Place(Host, 0, 0, 0);
        // Taking the host as facing +z, (4, 5) lies about 38.7 degrees off forward and is seen,
        // (9, 5) about 60.9 and is not; (0, -5) behind and (0, 20) far are not seen either.
        foreach ((float x, float z, bool seen) in new[] { (0f, 5f, true), (4f, 5f, true), (9f, 5f, false), (0f, -5f, false), (0f, 20f, false) })
        {
            Place(Remote, x, 0, z);
            Run("frames 1");
            Assert.Equal(seen, Host.discoveryText.activeSelf);
        }
    }

    /// <summary>
    /// Clicks n times, one command each, and joins all that was printed.
    /// </summary>
    string HitTimes(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => Run("mouse 0")));

    [Fact]
    public void Score_counts_only_when_a_hit_leaves_the_opponent_at_0_and_a_dead_local_player_respawns()
    {
        Place(Remote, -5, 0, 5);
        // Nineteen hits at 0.05 each leave the remote at 0.05, so no score is queued yet.
        HitTimes(19);
        Assert.Equal(0, Host.scoreToPass);

        // The twentieth hit empties the bar; after one frame the host scores 1, shown in the score
        // UI, with score and respawn sounds.
        string printed = HitTimes(1) + Run("frames 1");
        Assert.Equal(1, Host.score);
        Assert.Equal("1", Find<ScoreUI>().p1_score.text);
        Assert.Contains("sound: score", printed);
        Assert.Contains("sound: respawn", printed);

        // Twenty hits kill the host's own player away from the remote; a frame later it stands at
        // (-5, 0, 0) or (5, 0, 0) with full life.
        Place(Host, 0, 0, -10);
        for (int i = 0; i < 20; i++) Host.TakeDamage();
        Run("frames 1");
        Assert.Contains(Host.transform.position, new[] { new Vector3(-5, 0, 0), new Vector3(5, 0, 0) });
        Assert.Equal(1, Host.lifeValueToPass);
    }

    [Fact]
    public void At_score_1_the_host_wins_the_remote_loses_and_the_game_pauses_3_seconds_later()
    {
        Place(Remote, -5, 0, 5);
        // Twenty hits reach the winning score of 1: the host gets its popup, win sound and
        // main-menu button, and the remote is sent its popup and lose sound.
        string printed = HitTimes(20) + Run("frames 1");

        Assert.Equal("You win!", UI.popUpMessage.text);
        Assert.True(UI.mainMenuButton.interactable);
        Assert.Contains("sound: win", printed);
        Assert.Contains("TargetRpc TargetShowPopup on Player [connId=1] sent to connection 1", printed);
        Assert.Contains("TargetRpc TargetPlayLoseSound on Player [connId=1] sent to connection 1", printed);
        // Time still runs 140 frames later and stops within the next 20.
        Run("frames 140");
        Assert.Equal(1, Time.timeScale);
        Run("frames 20");
        Assert.Equal(0, Time.timeScale);

        Run("click MainMenu", "frames 1");
        Assert.False(NetworkServer.active);
        Assert.Empty(Players);
    }

    [Fact]
    public void Only_exactly_the_winning_score_wins()
    {
        // Jumping straight to 2 passes over the winning score, so no win and no popup.
        Host.SetScore(2);
        Run("frames 2");
        Assert.False(Host.isWinner[0]);
        Assert.False(UI.popUpPanel.activeSelf);
    }

    [Fact]
    public void The_level_lays_3_by_3_random_tiles_20_apart()
    {
        // The sequences are compared in order, so tiles must be found row by row: k = 4 gives (20,
        // 0, 20), k = 7 gives (20, 0, 40).
        Vector3[] tiles = Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name.StartsWith("Tile")).Select(r => r.transform.position).ToArray();
        Assert.Equal(Enumerable.Range(0, 9).Select(k => new Vector3(k % 3 * 20, 0, k / 3 * 20)), tiles);
    }

    [Fact]
    public void Billboards_face_the_main_camera_and_a_power_effect_spawns_its_particle()
    {
        Transform overhead = Host.GetComponentInChildren<UILookAt>().transform;
        Assert.Equal((Camera.main.transform.position - overhead.position).normalized, overhead.forward);

        // The private bird prefab is read by reflection to reach its grab-throw effect, whose
        // particle must exist at the same point after one frame.
        GameObject bird = (GameObject)typeof(PowerSpawner).GetField("birdPowerPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Find<PowerSpawner>());
        Object.Instantiate(bird.GetComponent<Power>().grabThrowEffect, new Vector3(1, 2, 3), Quaternion.identity);
        Run("frames 1");
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Particle(Clone)" && p.transform.position == new Vector3(1, 2, 3));
    }

    [Fact]
    public void The_input_manager_keeps_local_look_and_left_shift_in_slot_0()
    {
        // Left shift is pressed on Input directly and released after the frame, so slot 0 must
        // already hold it along with the look of (1, 2).
        Input.Press(KeyCode.LeftShift);
        Run("look 1 2", "frames 1");
        Input.Release(KeyCode.LeftShift);

        InputPkg input = Find<InputManager>().GetInput(0);
        Assert.Equal((1, 2), (input.lookDirection.x, input.lookDirection.y));
        Assert.True(input.flashLightPressed);
    }

    [Fact]
    public void The_other_side_copy_hides_its_name_and_overhead_bar()
    {
        // The remote's copy has an empty name and a clear overhead bar; the host's own player
        // reads Player 1.
        Assert.Equal("", Remote.GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.Equal(Color.clear, Remote.overHeadLifeBar.color);
        Assert.Equal("Player 1", Host.GetComponentInChildren<TMPro.TMP_Text>().text);
    }
}
