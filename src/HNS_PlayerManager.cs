using Mirror;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Network behaviour that keeps a synced list of at most two player controllers. Its Instance is
/// the component held by the GameNetworkManager, so it exists only after
/// HNS_NetworkManager.Initialize. The lifecycle methods are currently empty.
/// </summary>
public class HNS_PlayerManager : NetworkBehaviour
{
    private static HNS_PlayerManager instance;

    [SerializeField]
    public readonly SyncList<PlayerController> players = new SyncList<PlayerController>();

    const int MAX_PLAYER = 2;

    private HNS_PlayerManager() { }

    public static HNS_PlayerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = HNS_NetworkManager.Instance.GameNetworkManager.playerManager;
            }
            return instance;
        }
    }

    public void Initialize()
    {
    }

    public void PostInitialize()
    {
        
    }

    public void Refresh()
    {
    }

    public void PhysicsRefresh()
    {
        
    }

    [Command]
    void SetPlayer()
    {
        for(int i = 0; i<MAX_PLAYER; i++)
        {
            PlayerController p = HNS_NetworkManager.Instance.GameNetworkManager.players[i];

            // Server updates it for clients automatically
            if (!players.Contains(p))
            {
                players.Add(p);
            }
        }
    }
}
