using UnityEngine;

public class PowerEffect : MonoBehaviour
{
    public GameObject powerParticle;

    void Start()
    {
        GameObject uiParticle = Instantiate(powerParticle, transform.position, Quaternion.identity);
    }

}
