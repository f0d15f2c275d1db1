/*
 * Mirror network manager that records player controllers as they join and pauses the first player
 * until a second one arrives. Each frame, Refresh (reached through GameFlow) gives every player
 * the positions of all players and checks scores for a winner. A win shows popups, plays sounds
 * and pauses the game after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class GameNetworkManager : NetworkManager
{
    [SerializeField] private GameObject powerSpawnerGo;
    [SerializeField] private GameObject playerManagerGo;

    [HideInInspector]
    public HNS_PlayerManager playerManager;

    /// <summary>
    /// Takes the player manager from its object and seeds two empty transform slots, so Refresh can
    /// write transforms by index instead of adding them.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        playerManager = playerManagerGo.GetComponent<HNS_PlayerManager>();

        playersTransforms.Add(null);
        playersTransforms.Add(null);
    }

    //We don't really need any of these yet, but they're here if neccessary.

    public override void OnClientConnect()
    {
        base.OnClientConnect();
    }
    public override void OnClientDisconnect()
    {
        base.OnClientDisconnect();
    }
    /// <summary>
    /// Players in join order, filled only on the server.
    /// </summary>
    [SerializeField] public List<PlayerController> players = new List<PlayerController>();
    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        // The base call spawns the player object, so conn.identity is set by the next line.
        // numPlayers already counts this connection, so the first player is named "Player 1".
        base.OnServerAddPlayer(conn);
        PlayerController player = conn.identity.GetComponent<PlayerController>();

        //When we add more players they'll automatically be referenced in this list, we just need to update it.
        player.SetDisplayName($"Player {numPlayers}");
        players.Add(player);

        // The first player to join is paused and shown a waiting state.
        if (NetworkServer.active && players.Count == 1)
        {
            players[0].OnWaitingForOpponent();
            players[0].PauseGame();
        }
        
        // When a second player joins, the first player is unpaused and leaves the waiting state.
        if(NetworkServer.active && players.Count > 1)
        {
            players[0].UnPauseGame();
            players[0].OnNotWaitingForOpponent();
        }
    }

    /// <summary>
    /// A player wins as soon as their score equals this value, so one point ends the round.
    /// </summary>
    const int MAX_SCORE = 1;
    bool aPlayerWin;
    /// <summary>
    /// Each of these flags lets only one player get a popup and sound of its kind.
    /// </summary>
    bool dontPlayWinnerSound;
    bool dontPlayerLoserSound;
    List<Transform> playersTransforms = new List<Transform>();
    /// <summary>
    /// Runs on the server after each scene change and spawns a power spawner at the prefab's stored
    /// position with no rotation.
    /// </summary>
    public override void OnServerSceneChanged(string sceneName)
    {
       //Spawns power spawner
        NetworkServer.Spawn(GameObject.Instantiate(powerSpawnerGo,powerSpawnerGo.transform.position,Quaternion.identity));
    }

    public void Refresh()
    {
        // Copies each live player's transform into the slot with the same index.
        for (int n = 0; n < players.Count; n++)
        {
            if (players[n] != null)
            {
                playersTransforms[n] = players[n].transform;
            }
        }

        // Only the server sends the shared transform list to every player.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != null && NetworkServer.active)
                players[i].SetOpponentsTransform(playersTransforms);
        }

        // The first player found with the winning score is marked and the search stops.
        for (int n = 0; n < players.Count; n++)
        {
            if (players.Count > 0 && players[n] != null && players[n].score == MAX_SCORE)
            {
                SetWinner(players[n]);
                aPlayerWin = true;
                break;
            }
        }

        if(aPlayerWin)
        {
            for (int i = 0; i < players.Count; i++)
            {
                // The winner is identified by the first element of isWinner, which SetWinner sets.
                if (!dontPlayWinnerSound && players[i].isWinner[0] && NetworkServer.active)
                {
                    players[i].SrvShowPopup("You win!");
                    players[i].SrvPlayWinSound();

                    dontPlayWinnerSound = true;
                }

                if (!dontPlayerLoserSound && !players[i].isWinner[0]  && NetworkServer.active)
                {
                    players[i].SrvShowPopup("You lose!");
                    players[i].SrvPlayLoseSound();

                    dontPlayerLoserSound = true;
                }
            }

            // Started on every Refresh while aPlayerWin is true.
            StartCoroutine(WaitTillAllSoundsArePlayed()); 
        }
    }

    IEnumerator WaitTillAllSoundsArePlayed()
    {
        // Waits three seconds so the popups and sounds can finish before pausing through the first
        // player.
        yield return new WaitForSeconds(3);

        if(NetworkServer.active)
            players[0].PauseGame();
        
        aPlayerWin = false;
    }

    public void SetWinner(PlayerController player)
    {
        player.isWinner[0] = true;
    }

}
