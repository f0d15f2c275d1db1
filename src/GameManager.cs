using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    // Gets executed when the game starts.
    IEnumerator Start()
    {
        // Waiting till server starts.
        while (!NetworkServer.active)
        {
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
