/*
 * Lazily created singleton that passes each lifecycle call to the network manager and then the
 * player manager. Initialize must run in this order because HNS_PlayerManager.Instance is read
 * from the GameNetworkManager that HNS_NetworkManager.Initialize instantiates.
 */
using UnityEngine;

public class GameFlow : IManagable
{
    private static GameFlow instance;

    private GameFlow() { }

    public static GameFlow Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameFlow();
            }
            return instance;
        }
    }

    public void Initialize()
    {
        HNS_NetworkManager.Instance.Initialize();
        HNS_PlayerManager.Instance.Initialize();
    }

    public void PostInitialize()
    {
        HNS_PlayerManager.Instance.PostInitialize();
    }

    public void Refresh()
    {
        HNS_NetworkManager.Instance.Refresh();
        HNS_PlayerManager.Instance.Refresh();
    }

    public void PhysicsRefresh()
    {
        HNS_NetworkManager.Instance.PhysicsRefresh();
        HNS_PlayerManager.Instance.PhysicsRefresh();
    }
}
