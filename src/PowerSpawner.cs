/*
 * Spawns power pickups at random times and places on the server and expires them when their life
 * runs out. Update adds frame time to a timer, spawns once it passes an interval of one or two
 * seconds, then ticks each power in the synced inventory and removes those at zero life or less.
 * Removal drops the object from the list before destroying it over the network. Instance returns
 * the spawner set in Awake, or else finds one in the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PowerSpawner : NetworkBehaviour {
    [SerializeField]
    private GameObject birdPowerPrefab = null;

    [SerializeField]
    private GameObject teleportationPowerPrefab = null;

    private static PowerSpawner instance;
    private float timer = 0;
    private float timeToSpawn;

    public static PowerSpawner Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<PowerSpawner>();
            }

            return instance;
        }
    }

    [SerializeField]
    public readonly SyncList<GameObject> powersInventory = new SyncList<GameObject>();

    private void Awake() {
        instance = this;
        // The integer overload of Random.Range excludes its upper bound, so this gives 1 or 2
        // seconds.
        timeToSpawn = Random.Range(1, 3);
    }
    
    [Command(requiresAuthority = false)]
    private void RandomSpawnPower() {
        // Integer ranges give x and z from -20 to 19, placed 1.3 units above the spawner.
        Vector3 spawnPosition = new Vector3(Random.Range(-20, 20), transform.position.y + 1.3f, Random.Range(-20, 20));
        // Coin values 0 to 24, a quarter of the 100 outcomes, pick teleportation; the rest pick
        // bird.
        int coin = Random.Range(0, 100);
        if(!NetworkClient.active) { return; }
        if(!NetworkClient.ready) { return;}

        GameObject powerInstance = null; 
        if(coin < 25) {
            powerInstance = Instantiate(teleportationPowerPrefab, spawnPosition, Quaternion.identity);
        }
        else if(coin >= 25) {
            powerInstance = Instantiate(birdPowerPrefab, spawnPosition, Quaternion.identity);
        }

        powersInventory.Add(powerInstance);
        NetworkServer.Spawn(powerInstance);
    }

    [ServerCallback]
    void Update() {
        if(!NetworkServer.active) { return; }

        timer += Time.deltaTime;

        //To control the spawn frequency of the powers
        if(timer > timeToSpawn) {
            timer = 0;
            RandomSpawnPower();
            timeToSpawn = Random.Range(1, 3);
        }
        // Each power's life-time management
        // A copy, as an expired power leaves the list while it is walked.
        foreach (GameObject powerInstance in new List<GameObject>(powersInventory)) {
            Power powerScript = powerInstance.GetComponent<Power>();
            powerScript.UpdateLife();

            if(powerScript.remaining_life_time <= 0) {
                RemoveFromListAndDelete(powerScript);
            }
        }
    }

    [Command(requiresAuthority = false)]
    public void RemoveFromListAndDelete(Power power) {
        powersInventory.Remove(power.gameObject);
        SrvDeletePower(power);
    }

    [Server]
    public void SrvDeletePower(Power power) {
        NetworkServer.Destroy(power.gameObject);
    }
}
