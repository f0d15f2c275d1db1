/*
 * Hides the using player's first skinned mesh for the power's duration by clearing its renderer
 * state flag through a command. A coroutine counts the duration down and reports progress to the
 * player UI. It then sets the flag again, releases the slot and player, plays the consumed sound
 * and destroys the power once that clip ends.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostPower : Power
{
    public override void Awake()
    {
        base.Awake();
        LIFE_TIME = 10;
        POWER_DURATION = 5;
        remaining_life_time = LIFE_TIME;
        remaining_power_duration = POWER_DURATION;
    }

    public override void Start()
    {
        PowerType = PowerType.Ghost;
    }

    public override void CmdUsePower(Mirror.NetworkIdentity identity)
    {
        base.CmdUsePower(identity);

        MyPlayerUI playerUI = identity.GetComponent<PlayerController>().playerUI;
        PlayerController playerController = identity.GetComponent<PlayerController>();

        CmdDisableSkinnedMesh(playerController);

        StartCoroutine(ShowPlayer(playerUI, playerController));
    }

    IEnumerator ShowPlayer(MyPlayerUI playerUI, PlayerController playerController)
    {
        while (remaining_power_duration > 0)
        {
            // The fraction passed to OnUsePower falls from just under 1 to 0 or slightly below,
            // because the decrement comes first.
            playerUI.OnUsePower(this, (remaining_power_duration -= Time.deltaTime) / POWER_DURATION);
            yield return null;
        }

        CmdEnableSkinnedMesh(playerController);

        Debug.Log(PowerType.ToString() + "consumed");
        SetAssociatedSlot(null);
        playerController.isUsingPower = false;
        playerController.RemoveFromList(this);
        powerSound.clip = onConsumedPower_clip;
        powerSound.Play();

        while (powerSound.isPlaying)
        {
            yield return null;
        }
        CmdAutoDestroy();
    }

    [Command(requiresAuthority = false)]
    public void CmdDisableSkinnedMesh(PlayerController playerController)
    {
        // Only index 0 of the state array is changed; requiresAuthority = false lets a client call
        // this on a power it does not own.
        playerController.skinnedMeshRendererState[0] = false;
    }

    [Command(requiresAuthority = false)]
    public void CmdEnableSkinnedMesh(PlayerController playerController)
    {
        playerController.skinnedMeshRendererState[0] = true;
    }


}
