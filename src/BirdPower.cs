/*
 * Gives the using player a temporary raised camera. On use it saves the three free-look orbit
 * heights and sets all of them to 35. A coroutine then counts the power duration down and reports
 * progress to the player UI. Afterwards it restores the heights, releases the slot and player,
 * plays the consumed sound and destroys the power once that clip ends.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BirdPower : Power
{
    /// <summary>
    /// Saved at use so the coroutine can restore them; each use overwrites them.
    /// </summary>
    private float topCameraRigInitialHeight;
    private float midCameraRigInitialHeight;
    private float bottomCameraRigInitialHeight;

    private const float BIRD_HEIGHT = 35;

    public override void Awake()
    {
        base.Awake();
        // Set after base.Awake has found the audio source; both remaining timers start equal to
        // their totals.
        LIFE_TIME = 10;
        POWER_DURATION = 5;
        remaining_life_time = LIFE_TIME;
        remaining_power_duration = POWER_DURATION;
    }

    public override void Start()
    {
        PowerType = PowerType.Bird;
    }

    public override void CmdUsePower(Mirror.NetworkIdentity identity)
    {
        base.CmdUsePower(identity);
        CinemachineFreeLook camera = identity.GetComponent<PlayerController>().cinemachineFreeLookCamera;
        // Heights must be read before they are overwritten below, or the restore would put back
        // 35.
        topCameraRigInitialHeight = camera.m_Orbits[0].m_Height;
        midCameraRigInitialHeight = camera.m_Orbits[1].m_Height;
        bottomCameraRigInitialHeight = camera.m_Orbits[2].m_Height;

        camera.m_Orbits[0].m_Height = BIRD_HEIGHT;
        camera.m_Orbits[1].m_Height = BIRD_HEIGHT;
        camera.m_Orbits[2].m_Height = BIRD_HEIGHT;

        MyPlayerUI playerUI = identity.GetComponent<PlayerController>().playerUI;

        PlayerController playerController = identity.GetComponent<PlayerController>();
        StartCoroutine(RevertCameraToNormal(camera, playerUI, playerController));
    }

    IEnumerator RevertCameraToNormal(CinemachineFreeLook camera, MyPlayerUI playerUI, PlayerController playerController)
    {
        while (remaining_power_duration > 0)
        {
            // The decrement happens before the division, so the fraction falls from just under 1
            // to 0 or slightly below. For example, with a 5 s duration and 0.02 s frames, the
            // first value is 0.996.
            playerUI.OnUsePower(this, (remaining_power_duration -= Time.deltaTime) / POWER_DURATION);
            yield return null;
        }
        camera.m_Orbits[0].m_Height = topCameraRigInitialHeight;
        camera.m_Orbits[1].m_Height = midCameraRigInitialHeight;
        camera.m_Orbits[2].m_Height = bottomCameraRigInitialHeight;
        Debug.Log(PowerType.ToString() + " consumed");
        SetAssociatedSlot(null);
        playerController.isUsingPower = false;
        playerController.RemoveFromList(this);
        powerSound.clip = onConsumedPower_clip;
        powerSound.Play();

        // Waiting for the clip keeps the object alive until the consumed sound finishes, because
        // destroying it would cut the audio.
        while (powerSound.isPlaying)
        {
            yield return null;
        }
        CmdAutoDestroy();
    }
}
