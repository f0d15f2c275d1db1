/*
 * Connects two UI buttons to Mirror's NetworkManager singleton: one starts this instance as host,
 * the other joins as a client.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class AutoConnect : MonoBehaviour
{
    public Button hostButton;
    public Button joinLocalButton;

    void Start()
    {
        hostButton.onClick.AddListener(HostGame);
        joinLocalButton.onClick.AddListener(JoinLocal);
    }

    void HostGame()
    {
        NetworkManager.singleton.StartHost();
    }

    public void JoinLocal()
    {
        NetworkManager.singleton.StartClient();
    }
}
