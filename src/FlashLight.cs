/*
 * Controls a flashlight's light, switch sound and visible model, and uses a raycast to test
 * whether its beam hits another player. The light counts as on only while its intensity equals
 * maxIntensity, which TurnOn sets and TurnOff replaces with zero. Two flags alternate so the
 * switch sound plays once per change of state rather than on every call. The Light is found in
 * Start, so isActivated, TurnOn, TurnOff and ReachOpponent rely on Start having run.
 */
using UnityEngine;
using Mirror;

/*Encapsulates all the Flashlight' variables and methods like:
 * returning the state
 * turning on/off
 * showing/hiding the flashlight model
 * detecting if its reaching the opponent
 */
public class FlashLight : MonoBehaviour {
    Light f_light;
    int maxIntensity = 4;
    MeshRenderer[] meshRenderers;
    float flashlightRange;
    public float detectionRadius = 30.0f;

    AudioSource ac;
    public AudioClip switchSound;

    /// <summary>
    /// The flags flip only after Play actually starts; if the clip is still playing, they stay as
    /// they were and a later call can play it.
    /// </summary>
    bool canPlayTurnOnSound = true;
    bool canPlayTurnOffSound;

    public bool isActivated {
        get {
            if(f_light.intensity == maxIntensity) {
                return true;
            } else {
                return false;
            }
        }
    }

    private void Awake() {
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
        ac = GetComponent<AudioSource>();
    }
    // Start is called before the first frame update
    void Start() {
        f_light = GetComponentInChildren<Light>();
        flashlightRange = f_light.range;
    }

    public void TurnOn() {
        
        //Play sound
        if (canPlayTurnOnSound) {
            ac.clip = switchSound;
            if (!ac.isPlaying) {
                ac.Play();
                canPlayTurnOnSound = false;
                canPlayTurnOffSound = true;
            }
        }
        f_light.intensity = maxIntensity;
    }
    public void TurnOff() {

        //Play sound
        if (canPlayTurnOffSound) {
            ac.clip = switchSound;
            if (!ac.isPlaying) {
                ac.Play();
                canPlayTurnOffSound = false;
                canPlayTurnOnSound = true;
            }
        }
        f_light.intensity = 0;
    }

    public void Show(bool state) {
        foreach (MeshRenderer meshRenderer in meshRenderers) {
            meshRenderer.enabled = state;
        }
    }

    /* Detects if the flashlight' shot is reaching the opponent */
    public bool ReachOpponent(NetworkIdentity ourIdentity) {
        Debug.DrawRay(f_light.transform.position, f_light.transform.forward * 100, Color.red);
        // Casts a ray of unlimited length from the light along its forward axis against the Player
        // layer only; a hit on our own object gives false.
        if (Physics.Raycast(f_light.transform.position, f_light.transform.forward, out RaycastHit hit, float.PositiveInfinity, LayerMask.GetMask("Player"))) {
            if (hit.collider.gameObject.GetInstanceID() != ourIdentity.gameObject.GetInstanceID()) {
                return true;
            }
            else {
                return false;
            }

        }
        else {
            return false;
        }
    }
}
