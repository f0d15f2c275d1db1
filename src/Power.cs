/*
 * Base for pickups that players grab, carry, throw and use in a Mirror networked game. Client
 * calls go through Commands to the server, which fans effects out to every client with ClientRpc.
 * Grabbing parents the power to the player and hides its mesh, particles and light, and throwing
 * reverses that at the thrower's position. Subclasses set PowerType and timers, run the use
 * effect, and finish with CmdAutoDestroy, which hands the object to PowerSpawner for removal.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Marked Serializable so Unity can store and show the event in the inspector; listeners receive
/// the affected power.
/// </summary>
[System.Serializable]
public class PowerEvent : UnityEvent<Power>
{

}



public abstract class Power : NetworkBehaviour
{
    public GameObject powerEffect;
    public GameObject grabThrowEffect;

    /// <summary>
    /// Totals and remaining values are assigned by each subclass's Awake; only the remaining values
    /// count down.
    /// </summary>
    [HideInInspector]
    public float LIFE_TIME;
    [HideInInspector]
    public float remaining_life_time;
    [HideInInspector]
    public bool isGrabbed = false;
    [HideInInspector]
    public float POWER_DURATION;
    [HideInInspector]
    public float remaining_power_duration;

    [HideInInspector]
    public AudioSource powerSound;
    public AudioClip onGrabPower_clip;
    public AudioClip onUsePower_clip;
    public AudioClip onConsumedPower_clip;

    public GameObject tooltipUI;

    /// <summary>
    /// Slot the power currently sits in; the subclasses shown clear it with null when the power is
    /// consumed.
    /// </summary>
    Slot associatedSlot = null;

    public PowerType PowerType { get; internal set; }


    public virtual void Awake()
    {
        powerSound = GetComponent<AudioSource>();
    }
    /// <summary>
    /// Every subclass must implement Start; the ones shown assign PowerType there.
    /// </summary>
    public abstract void Start();

    #region Commands

    /// <summary>
    /// requiresAuthority = false lets any player trigger this; the server then tells all clients to
    /// play the use sound.
    /// </summary>
    [Command(requiresAuthority = false)]
    public virtual void CmdUsePower(Mirror.NetworkIdentity identity)
    {
        CltOnUsePower();
    }

    [ClientRpc]
    public virtual void CltOnUsePower()
    {
        powerSound.clip = onUsePower_clip;
        powerSound.Play();
    }

    [Command(requiresAuthority = false)]
    public virtual void CmdGrab(Mirror.NetworkIdentity identity) 
    { 
        // Parenting, hiding and the grab sound reach clients as RPCs, and then the server spawns a
        // short-lived effect at the power's position for 0.75 s.
        CheckOwner(identity);
        CltFollowCommander(identity);
        CltDisable();
        CltOnGrabPower();

        InstantiateInteractionEffect(.75f);
    }

    [Server]
    public void InstantiateInteractionEffect(float duration)
    {
        // Spawned on the server so every client sees it, and destroyed there after duration
        // seconds.
        GameObject grabThrowEffectObject = Instantiate(grabThrowEffect, transform.position, Quaternion.identity);
        NetworkServer.Spawn(grabThrowEffectObject);
        Destroy(grabThrowEffectObject, duration);
    }

    [Command(requiresAuthority = false)]
    public void CheckOwner(Mirror.NetworkIdentity identity)
    {
        if(netIdentity.connectionToClient != null)
        {
            Debug.Log("has owner");
            return;
        }
    }

    [ClientRpc]
    public virtual void CltDisable()
    {
        gameObject.GetComponent<MeshRenderer>().enabled = false;
        var m_EmissionModule = powerEffect.GetComponent<ParticleSystem>().emission;
        m_EmissionModule.enabled = false;
        powerEffect.GetComponent<Light>().enabled = false;
    }

    [ClientRpc]
    public virtual void CltFollowCommander(NetworkIdentity identity)
    {
        transform.SetParent(identity.transform);
    }

    [ClientRpc]
    public void CltOnGrabPower()
    {
        isGrabbed = true;
        powerSound.clip = onGrabPower_clip;
        powerSound.Play();
        if (tooltipUI.activeSelf) { tooltipUI.SetActive(false); }
    }

    [Command(requiresAuthority = false)]
    public virtual void CmdThrow(Mirror.NetworkIdentity identity)
    {
        // The power reappears half a unit above the thrower's origin and is then unparented. For
        // example, a player at (2, 0, 5) drops it at (2, 0.5, 5).
        CltTEnableAt(identity.transform.position + new Vector3(0, .5f, 0));
        TellClientsThatThisUnFollowCommander();
        InstantiateInteractionEffect(.75f);
    }

    [ClientRpc]
    public virtual void CltTEnableAt(Vector3 position)
    {
        gameObject.GetComponent<MeshRenderer>().enabled = true;
        var m_EmissionModule = powerEffect.GetComponent<ParticleSystem>().emission;
        m_EmissionModule.enabled = true;
        powerEffect.GetComponent<Light>().enabled = true;
        gameObject.transform.position = position;
    }

    [ClientRpc]
    public virtual void TellClientsThatThisUnFollowCommander()
    {
        transform.SetParent(null);
        isGrabbed = false;
    }

    /// <summary>
    /// Unlike the other commands here, this one keeps Mirror's default authority requirement, so
    /// only an owning client can call it.
    /// </summary>
    [Command]
    public virtual void CmdAutoDestroy()
    {
        SrvDestroy();
    }

    [Server]
    public virtual void SrvDestroy()
    {
        PowerSpawner.Instance.RemoveFromListAndDelete(this);
    }
    #endregion

    /// <summary>
    /// Life drains only while the power lies loose; each call subtracts one frame's Time.deltaTime.
    /// </summary>
    public virtual void UpdateLife()
    {
        if (!isGrabbed) { remaining_life_time -= Time.deltaTime; }
    }

    #region methods
    private void OnTriggerEnter(Collider other)
    {
        // Any collider entering the trigger shows the tooltip unless the power is held; leaving
        // hides it in either case.
        if (!isGrabbed) { tooltipUI.SetActive(true); }
    }

    private void OnTriggerExit(Collider other)
    {
        tooltipUI.SetActive(false);
    }
    #endregion

    public void SetAssociatedSlot(Slot powerSlot)
    {
        associatedSlot = powerSlot;
    }

    public Slot GetAssociatedSlot()
    {
        if (associatedSlot != null) { return associatedSlot; }
        return null;
    }
}
