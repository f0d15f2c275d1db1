/*
 * Lazily created singleton that loads the "Prefabs/Game/Launcher" prefab from Resources and
 * instantiates it. It keeps the prefab's GameNetworkManager component and forwards every per-frame
 * Refresh to it. It must be initialized before Refresh runs.
 */
using UnityEngine;

public class HNS_NetworkManager : IManagable
{

    private static HNS_NetworkManager instance;

    private HNS_NetworkManager() { }

    public static HNS_NetworkManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HNS_NetworkManager();
            }
            return instance;
        }
    }

    public GameNetworkManager GameNetworkManager { get; private set; }

    public void Initialize()
    {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/Game/Launcher");

        GameNetworkManager = GameObject.Instantiate(prefab).GetComponent<GameNetworkManager>();

        Debug.Log("HNS Network Initialized");
    }

    public void PostInitialize()
    {
        
    }

    public void Refresh()
    {
        GameNetworkManager.Refresh();

        Debug.Log("HNS Network Refreshing...");
    }

    public void PhysicsRefresh()
    {

    }
}
