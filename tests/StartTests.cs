/*
 * Tests game startup and networked play by driving the scene through Run with scripted commands
 * such as button clicks and frame counts. Each test then checks the printed text Run returns, or
 * the objects, players and time scale left in the scene. Most tests click Host before anything
 * else.
 */
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void Start_initializes_the_network_then_refreshes_every_frame_and_deletes_a_second_entry()
    {
        string printed = Run("frames 3");

        Assert.Contains("HNS Network Initialized", printed);
        // Three frames give one refresh line followed by two repeats.
        Assert.Contains("HNS Network Refreshing...\n  (repeated 2 more times)", printed);
        Assert.DoesNotContain("error", printed);
        Assert.Same(HNS_NetworkManager.Instance.GameNetworkManager.GetComponentInChildren<HNS_PlayerManager>(), HNS_PlayerManager.Instance);

        // A second MainEntry must be reported as deleted after one frame, leaving exactly one.
        new GameObject("Second entry").AddComponent<MainEntry>();
        Assert.Contains("Multiple entries deleted", Run("frames 1"));
        Assert.Single(Object.FindObjectsOfType<MainEntry>());
    }

    [Fact]
    public void The_launcher_shows_its_loading_screen()
    {
        Run();

        Assert.True(Find<GameLauncher>().loadingScreen.activeSelf);
        Assert.Equal("Connecting to network...", Find<GameLauncher>().loadingText.text);
    }

    [Fact]
    public void Host_spawns_the_power_spawner_and_player_1_who_waits_paused()
    {
        Run("click Host", "frames 2");

        Assert.NotNull(Find<PowerSpawner>());
        Assert.Equal("Player 1", Players[0].GetComponentInChildren<TMP_Text>().text);
        Assert.True(Players[0].isLocalPlayer);
        // A time scale of 0 keeps the game paused while only the host's player exists.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find<ScoreUI>().loadingScreen.activeSelf);
    }

    [Fact]
    public void Join_local_adds_player_2_and_unpauses_the_game()
    {
        Run("click Host", "frames 2", "click JoinLocal");

        Assert.Equal("Player 2", Players[1].GetComponentInChildren<TMP_Text>().text);
        Assert.False(Players[1].hasAuthority);
        // Adding the second player sets the time scale back to 1 and hides the loading screen.
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find<ScoreUI>().loadingScreen.activeSelf);
        // A hundred more frames must still print no error.
        Assert.DoesNotContain("error", Run("frames 100"));
    }

    [Fact]
    public void Join_local_with_no_host_running_gets_no_player()
    {
        Run("click JoinLocal", "frames 2");

        // Without a host, JoinLocal gives no players and no active client.
        Assert.Empty(Players);
        Assert.False(NetworkClient.active);
    }

    [Fact]
    public void A_target_rpc_runs_only_on_the_host_own_connection()
    {
        Run("click Host", "click JoinLocal", "frames 2");
        CinemachineBasicMultiChannelPerlin noise = Find<CinemachineFreeLook>().GetRig(0).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>();

        Players[1].TargetShakeCamera();
        Assert.Contains("TargetRpc TargetShakeCamera on Player [connId=1] sent to connection 1", Run());
        // The call on player 2 goes to connection 1 and sets the first rig's noise gain to 1.
        Assert.Equal(1, noise.m_AmplitudeGain);

        Players[0].TargetShakeCamera();
        // The call on player 1 raises that same gain to 4.
        Assert.Equal(4, noise.m_AmplitudeGain);
    }
}
