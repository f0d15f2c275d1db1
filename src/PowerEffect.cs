/*
 * Spawns one copy of a particle prefab at its own position on start.
 */
using UnityEngine;

public class PowerEffect : MonoBehaviour
{
    public GameObject powerParticle;

    void Start()
    {
        Instantiate(powerParticle, transform.position, Quaternion.identity);
    }

}
