/*
 * Runs one networked player character. Input System callbacks fill the move, look and jump fields,
 * and the owning client's Update and FixedUpdate turn them into movement, jumping, crouching,
 * climbing, sprinting, flashlight use, line-of-sight attacks and power handling. Copies the player
 * does not own skip all of that and instead apply what the server has synced: spine angle,
 * flashlight, landing flag and visibility. Each change goes from the client to a Command, which
 * sets a SyncVar or SyncList or sends an Rpc back out to the clients. Start reads the camera that
 * Awake finds, and the original shake gains it saves are what CoolDownCamera restores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Cinemachine;
using TMPro;

public class PlayerController : NetworkBehaviour
{
    private Animator animator;
    private Rigidbody rb;

    private bool readyToJump;
    private bool onGround = true;
    public bool isClimbing = false;
    public bool isDescending = false;

    [HideInInspector]
    public bool isUsingPower = false;
    [HideInInspector]
    public bool isCrouching = false;

    private const float groundAccel = 20.0f;
    private const float groundDecel = 70.0f;
    private const float FOUND_ANGLE = 60.0f;

    [HideInInspector]
    public CinemachineFreeLook cinemachineFreeLookCamera;
    [HideInInspector]
    public SkinnedMeshRenderer[] skinnedMeshRenderers;

    [SerializeField] public readonly SyncList<bool> isWinner = new SyncList<bool>() { false };
    public Image overHeadLifeBar;
    const float AMPLITUDE_SHAKE = 4.0f;
    const float FREQUENCY_SHAKE = 10.0f;
    const float CAMERA_COOLDOWN = 3f;
    /// <summary>
    /// One slot per Cinemachine FreeLook rig (top, middle, bottom). Start fills the slots, and
    /// CoolDownCamera writes them back after a shake.
    /// </summary>
    float[] INITIAL_AMPLITUDE_SHAKE = new float[3];
    float[] INITIAL_FREQUENCY_SHAKE = new float[3];


    /// <summary>
    /// The hook runs on clients whenever the server changes the name, so the overhead label always
    /// shows the synced value.
    /// </summary>
    [SyncVar(hook = nameof(HandleDisplayNameUpdated))][SerializeField] private string displayName = "Missing Name";
    [SerializeField] private TMP_Text displayNameText = null;

    [SyncVar][SerializeField] private Vector3 spineLocalAngleToPass = Vector3.zero;
    [SyncVar][SerializeField] private bool flashlightPressed = false;
    private Color initialOverHeadLifeBarColor;
    private string initialName;

    /// <summary>
    /// Written only on the server through SetOpponentsTransform. GetOpponentTransform reads index 1
    /// on the host and index 0 elsewhere.
    /// </summary>
    [SyncVar][SerializeField] private List<Transform> allPlayersTransforms = new List<Transform>();


    void HandleDisplayNameUpdated(string oldName, string newName)
    {
        displayNameText.text = newName;
    }

    [Server]
    public void SetDisplayName(string newDisplayName)
    {
        displayName = newDisplayName;
    }

    /// <summary>
    /// requiresAuthority is false because Update and TargetShowInfo call SetName on the opponent's
    /// object, which this client does not own.
    /// </summary>
    [Command(requiresAuthority = false)]
    void CmdSetDisplayName(string newDisplayName)
    {
        SetDisplayName(newDisplayName);
    }

    void SetName(string name)
    {
        CmdSetDisplayName(name);
    }

    [Server]
    public void SetSpineLocalAngle(Vector3 newAngle)
    {
        spineLocalAngleToPass = newAngle;
    }


    [Command]
    void CmdSetSpineLocalAngle(Vector3 newAngle)
    {
        SetSpineLocalAngle(newAngle);
    }

    /// <summary>
    /// Adds each frame's look delta, scaled by 0.25, to the stored Euler angles and clamps both
    /// axes to ±70 degrees. For example, a look input of (4, -8) adds (2, 1): vertical input drives
    /// pitch and horizontal input drives yaw.
    /// </summary>
    void HandleSpineRotation(Vector2 lookDirection)
    {
        lastLookDirection += new Vector3(-lookDirection.y * sensitivityY, lookDirection.x * sensitivityX);
        lastLookDirection.x = Mathf.Clamp(lastLookDirection.x, -70, 70);
        lastLookDirection.y = Mathf.Clamp(lastLookDirection.y, -70, 70);
        spine.transform.forward = (spine.transform.position - cinemachineFreeLookCamera.transform.forward).normalized;
        // This assignment runs last, so the clamped angles set the spine's final local rotation.
        spine.localEulerAngles = lastLookDirection;
    }

    [Server]
    // server side
    public void SetFlashightState(bool newState)
    {
        flashlightPressed = newState;
    }

    [Command]
    void CmdSetFlashLightState(bool newState) // client side
    {
        SetFlashightState(newState);
    }

    public void UseFlashlight()
    {
        flashLight.TurnOn();
        CmdSetFlashLightState(true);
    }

    public void DisableFlashlight()
    {
        flashLight.TurnOff();
        CmdSetFlashLightState(false);
    }

    [Server]
    public void SetOpponentsTransform(List<Transform> newAllPlayersTransforms)
    {
        allPlayersTransforms = newAllPlayersTransforms;
    }

    /// <summary>
    /// True only once the list holds at least two entries and the second one exists. Until then
    /// VisionCheck does nothing.
    /// </summary>
    bool allPlayersAreReady { get => allPlayersTransforms.Count > 1 && allPlayersTransforms[1] != null; }

    /// <summary>
    /// Falls back to this player's own transform before both players are registered. On the host,
    /// isServer is true for every spawned object, so every instance there reads index 1.
    /// </summary>
    public Transform GetOpponentTransform()
    {
        if (allPlayersAreReady)
        {
            if (isServer)
            {
                return allPlayersTransforms[1];
            }
            return allPlayersTransforms[0];
        }
        return transform;
    }
    [SyncVar][SerializeField] public float lifeValueToPass = 1;

    /// <summary>
    /// Worked example: with life at 0.50, a requested 0.30 becomes 0.45, and a requested 1 stays
    /// 0.50. With life at 0, a requested 1 brings it back to 1.
    /// </summary>
    [Command(requiresAuthority = false)] // 1. client -> 2. server -> 3. all clients
    void CmdSetLifeValue(float damage)
    {
        // One call takes off at most one hit, and raises the life only to reset it after death.
        lifeValueToPass = Mathf.Clamp(damage, lifeValueToPass - DAMAGE_RATE, lifeValueToPass > 0 ? lifeValueToPass : 1);
    }

    const float DAMAGE_RATE = 0.05f;
    /// <summary>
    /// Runs on the attacker's client against the opponent's PlayerController, which is why each
    /// Command it sends does not require authority. The local fill changes first, and the server
    /// then clamps the synced value.
    /// </summary>
    public void TakeDamage() // 1. client function 
    {

        // Damage taken
        overHeadLifeBar.fillAmount -= DAMAGE_RATE;

        // Set value on server -> send to all clients
        CmdSetLifeValue(overHeadLifeBar.fillAmount);

        // Screen shake
        CmdShakeCamera();

        // alert :
        CmdAlertPlayer();
    }

    [Server]
    public void SrvShakeCamera()
    {
        TargetShakeCamera();
    }

    [Command(requiresAuthority = false)]
    public void CmdShakeCamera()
    {
        // alert player
        SrvShakeCamera();
    }

    /// <summary>
    /// Without a connection argument, a TargetRpc reaches only the client that owns this object, so
    /// only the damaged player's camera shakes. Each hit starts its own coroutine, and the first
    /// one to finish restores the gains.
    /// </summary>
    [TargetRpc]
    public void TargetShakeCamera()
    {
        for (int i = 0; i < 3; i++)
        {
            cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = AMPLITUDE_SHAKE;
            cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain = FREQUENCY_SHAKE;
        }
        StartCoroutine(CoolDownCamera());
    }

    [Server]
    public void SrvAlertPlayer()
    {
        TargetAlertPlayer();
    }

    [Command(requiresAuthority = false)]
    public void CmdAlertPlayer()
    {
        // alert player
        SrvAlertPlayer();
    }

    [TargetRpc]
    public void TargetAlertPlayer()
    {
        uiSound.PlayAlertSound();
    }
    IEnumerator CoolDownCamera()
    {
        yield return new WaitForSeconds(CAMERA_COOLDOWN);
        for (int i = 0; i < 3; i++)
        {
            cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = INITIAL_AMPLITUDE_SHAKE[i];
            cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain = INITIAL_FREQUENCY_SHAKE[i];
        }
    }

    /// <summary>
    /// Goes to the server, then to every client. Each client sets its bar to 1 and asks the server
    /// for 1. The server's clamp allows that raise only once life has reached 0.
    /// </summary>
    [Command]
    public void ResetLife()
    {
        CltResetLife();
    }

    [ClientRpc]
    public void CltResetLife()
    {
        overHeadLifeBar.fillAmount = 1;
        CmdSetLifeValue(overHeadLifeBar.fillAmount);
    }

    /// <summary>
    /// A player counts as immune while the synced renderer flag is false, which is the same state
    /// in which Update hides their skin and flashlight.
    /// </summary>
    bool IsImmune { get => skinnedMeshRendererState[0] ? false : true; }

    [Server]
    public void SrvUpdateFootStep()
    {
        TargetUpdateFootStep();
    }

    // The states come from the calling client: the server's copy of them is not synced.
    [Command(requiresAuthority = false)]
    private void CmdUpdateFootstep(bool onGround, bool isClimbing, bool isCrouching)
    {
        // Footsteps are counted only when the player is grounded, upright and not on a ladder.
        if (!onGround || isClimbing || isCrouching) return;

        // IsMoving is the server's copy from SetMoveState. When the player stands still, the
        // accumulated distance is reset so the next step starts from zero.
        if (IsMoving[0])
            SrvUpdateFootStep();
        else
            playerFootSteps.accumulated_Distance = 0.0f;
    }

    [ClientRpc]
    public void TargetUpdateFootStep()
    {
        playerFootSteps.UpdateFootStep();
    }

    [Server]
    public void SrvChangeFootstepVarToRunning()
    {
        TargetChangeFootstepVarToRunning();
    }

    [Server]
    public void SrvChangeFootstepVarToNormal()
    {
        TargetChangeFootstepVarToNormal();
    }

    [Command(requiresAuthority = false)]
    private void CmdSetPlayerFootstepRunning(bool isRunning)
    {
        if (isRunning)
            SrvChangeFootstepVarToRunning();
        else
            SrvChangeFootstepVarToNormal();
    }

    [ClientRpc]
    public void TargetChangeFootstepVarToNormal()
    {
        // Walking plays steps at volume 0.1 to 0.2 every 0.3 units. Running uses a fixed 0.3
        // volume every 0.125 units, about 2.4 times as often.
        playerFootSteps.volume_Min = walk_Volume_Min;
        playerFootSteps.volume_Max = walk_Volume_Max;
        playerFootSteps.step_Distance = walk_Step_Distance;
    }

    [ClientRpc]
    public void TargetChangeFootstepVarToRunning()
    {
        playerFootSteps.step_Distance = run_Step_Distance;
        playerFootSteps.volume_Min = run_Volume;
        playerFootSteps.volume_Max = run_Volume;
    }

    PlayerFootSteps playerFootSteps;

    float run_Volume = 0.3f;
    float walk_Volume_Min = 0.1f, walk_Volume_Max = 0.2f;
    float walk_Step_Distance = 0.3f;
    float run_Step_Distance = 0.125f;


    public GameObject flashLightObject;
    FlashLight flashLight;
    ScoreUI scoreUI;
    UISound uiSound;

    [HideInInspector]
    public MyPlayerUI playerUI;

    /// <summary>
    /// Update calls this on the host's player and CmdSetScore2 on the remote client's player, so
    /// each score shows in its own slot.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdSetScore1()
    {
        Clt1SetScore();
    }
    [Command(requiresAuthority = false)]
    public void CmdSetScore2()
    {
        Clt2SetScore();
    }

    /// <summary>
    /// Shows the scoreToPass value this client has for this object.
    /// </summary>
    [ClientRpc]
    public void Clt1SetScore()
    {
        scoreUI.p1_score.text = scoreToPass.ToString();
    }
    [ClientRpc]
    public void Clt2SetScore()
    {
        scoreUI.p2_score.text = scoreToPass.ToString();
    }

    [SyncVar][SerializeField] public int scoreToPass = 0;

    [Server]
    public void SetScore(int newScore)
    {
        scoreToPass = newScore;
    }

    [Server]
    public void SrvShowPopup(string message)
    {
        TargetShowPopup(message);
    }

    [TargetRpc]
    public void TargetShowPopup(string message)
    {
        // The flag follows the receiving client: it is true only when the popup shows on the host.
        bool win = false;
        if (isServer)
        {
            win = true;
        }
        playerUI.ShowPopUp(message, win);
    }

    [ClientRpc]
    public void PauseGame()
    {
        // Stopping time also blocks the flashlight, since FixedUpdate checks that timeScale is
        // exactly 1.
        Time.timeScale = 0;
    }
    [ClientRpc]
    public void UnPauseGame()
    {
        Time.timeScale = 1;
    }

    public void OnWaitingForOpponent()
    {
        scoreUI.OnLoadingScreen();
    }

    public void OnNotWaitingForOpponent()
    {
        scoreUI.OnNotLoadingScreen();
    }

    [HideInInspector]
    public bool IsMoveInput
    {
        get
        {
            // floating point sum of all input axis
            // if this approx equals zero then not moving
            return !Mathf.Approximately(moveDirection.sqrMagnitude, 0f);
        }
    }

    [Command(requiresAuthority = false)]
    public void SetMoveState(bool state)
    {
        // server-authoritative movement state
        IsMoving[0] = state;
    }

    void SyncMoveInput()
    {
        if (IsMoveInput)
        {
            SetMoveState(true);
        }
        else
        {
            SetMoveState(false);
        }
    }
    public GameObject POV;

    /// <summary>
    /// Single-element SyncLists act as synced booleans. Only the server changes element 0, and
    /// clients read it.
    /// </summary>
    [SerializeField] public readonly SyncList<bool> skinnedMeshRendererState = new SyncList<bool>() { true };
    [SerializeField] public readonly SyncList<bool> IsMoving = new SyncList<bool>() { false };
    [SerializeField] public readonly SyncList<bool> readyToLandStateToPass = new SyncList<bool> { false };

    [Command(requiresAuthority = false)]
    public void CmdReadyToLand(bool state)
    {
        readyToLandStateToPass[0] = state;
    }

    #region Power Action

    #region Power Using

    /// <summary>
    /// Server-owned list of held powers. GrabPower keeps it at MAX_POWER_COUNT (3) or fewer by
    /// checking before it asks the server to add.
    /// </summary>
    [SerializeField] public readonly SyncList<Power> powerSyncList = new SyncList<Power>();

    #endregion

    #endregion

    #region Animation's Action

    [Command]
    public void AssignAuhtorityAndAddToList(Power grabbedPower)
    {
        // A Command runs on the server, so this check passes and the calling client's connection
        // gets authority over the power before it is listed.
        if (isServer)
            grabbedPower.GetComponent<NetworkIdentity>().AssignClientAuthority(connectionToClient);

        powerSyncList.Add(grabbedPower);
    }

    [Command]
    public void RemoveAuhtorityAndRemoveFromList(Power powerToRemove)
    {
        powerToRemove.GetComponent<NetworkIdentity>().RemoveClientAuthority();
        powerSyncList.Remove(powerToRemove);
    }

    [Command]
    public void RemoveFromList(Power powerToRemove)
    {
        powerSyncList.Remove(powerToRemove);
    }

    #endregion

    /// <summary>
    /// Saves the lifebar's original color here so TargetShowInfo can restore it after Update has
    /// cleared it.
    /// </summary>
    private void Awake()
    {
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        flashLight = flashLightObject.GetComponent<FlashLight>();
        cinemachineFreeLookCamera = FindObjectOfType<CinemachineFreeLook>();
        skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        playerFootSteps = GetComponentInChildren<PlayerFootSteps>();
        initialOverHeadLifeBarColor = overHeadLifeBar.color;
        scoreUI = FindObjectOfType<ScoreUI>();
        uiSound = GetComponent<UISound>();
    }

    private void Start()
    {
        // Only the local player binds the shared camera and finds the UI. On other copies playerUI
        // stays null, but they return in Update before they use it.
        if (isLocalPlayer)
        {
            cinemachineFreeLookCamera.LookAt = transform;
            cinemachineFreeLookCamera.Follow = transform;
            playerUI = FindObjectOfType<MyPlayerUI>();
        }
        // Every copy reads the rig noise gains from the same scene camera before any shake changes
        // them.
        for (int i = 0; i < 3; i++)
        {
            INITIAL_AMPLITUDE_SHAKE[i] = cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;
            INITIAL_FREQUENCY_SHAKE[i] = cinemachineFreeLookCamera.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>().m_FrequencyGain;
        }
        CmdSetPlayerFootstepRunning(false);
        // Saves the name as it is at Start, to restore in TargetShowInfo after Update blanks it.
        initialName = displayName;

    }

    #region Updates

    [ClientCallback]
    public void Update()
    {
        if (!NetworkClient.active) return;

        // Copies this client does not own only mirror synced state and hide their overhead info
        // every frame, and then stop.
        if (!hasAuthority) // control
        {
            if (readyToLandStateToPass[0] == true)
            {
                animator.SetBool("ReadyLand", true);
            }
            else if (readyToLandStateToPass[0] == false)
            {
                animator.SetBool("ReadyLand", false);
            }

            if (IsImmune)
            {
                ShowSkin(false);
                flashLight.Show(false);
            }
            else if (!IsImmune)
            {
                ShowSkin(true);
                flashLight.Show(true);
            }

            overHeadLifeBar.color = Color.clear;
            SetName("");

            return;
        }

        if (!NetworkClient.active) { return; }
        if (!NetworkClient.ready) return;
        SyncMoveInput();
        CmdSetSpineLocalAngle(spine.localEulerAngles);
        // Pulls the synced score into the local counter each frame.
        score = scoreToPass;
        if (isServer)
        {
            CmdSetScore1();
        }
        if (!isServer)
        {
            CmdSetScore2();

        }

        // sync lifebar fill to all player instances


        overHeadLifeBar.fillAmount = lifeValueToPass;

        // update playerUI
        playerUI.LifeValue = overHeadLifeBar.fillAmount;

        // Truncates rather than rounds: a fill of 0.949 shows "94/100".
        playerUI.lifeBarText.text = ((int)(overHeadLifeBar.fillAmount * 100)).ToString() + "/100";
        lifeUI = playerUI.LifeValue;

        // dead ?
        if (playerUI.LifeValue <= 0)
        {
            // On death the owning client moves itself to a NetworkManager start position and then
            // asks for a life reset.
            Transform startPosition = NetworkManager.singleton.GetStartPosition();
            transform.position = startPosition.position;

            ResetLife();
        }

        Move(moveDirection);
        Jump(jumpDirection);

        // The ray starts groundRayDistance above the pivot and ends at the pivot, so ground is
        // found only when a collider lies within that span.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up * groundRayDistance, -Vector3.up), out RaycastHit hit, groundRayDistance))
        {
            onGround = true;
            animator.SetBool("ReadyLand", true);
            CmdReadyToLand(true);
        }
        else
        {
            onGround = false;
        }

        // Sends the client's own state values, because the server has no synced copy of them.
        CmdUpdateFootstep(onGround, isClimbing, isCrouching);
        Crouch();
        VisionCheck();
        SelectPower();
        ThrowPower();
        UsePower();
    }

    /// <summary>
    /// Runs only locally. It clears the opponent's bar color and sends a command that blanks their
    /// name.
    /// </summary>
    private void CmdDoNotShowInfo(PlayerController opponent)
    {
        opponent.overHeadLifeBar.color = Color.clear;
        opponent.SetName("");
    }


    [Server]
    private void SrvShowInfo(PlayerController opponent)
    {
        TargetShowInfo(opponent);
    }

    /// <summary>
    /// Goes to the server and back through a TargetRpc to this client, which then shows the
    /// opponent's bar and name again.
    /// </summary>
    [Command]
    private void CmdShowInfo(PlayerController opponent)
    {

        SrvShowInfo(opponent);
    }

    [TargetRpc]
    private void TargetShowInfo(PlayerController opponent)
    {
        opponent.overHeadLifeBar.color = opponent.initialOverHeadLifeBarColor;
        opponent.SetName(opponent.initialName);
    }

    [ClientCallback]
    public void FixedUpdate()
    {

        // Physics-step loop: copies without ownership apply the synced spine angle and flashlight
        // state, and the owner reads LeftShift.
        if (!NetworkClient.active) return;
        // just set transform of second player to this spineLocalAngleToPass
        if (!hasAuthority)
        {
            spine.localEulerAngles = spineLocalAngleToPass;
            if (flashlightPressed)
            {
                flashLight.TurnOn();
            }
            else if (!flashlightPressed)
            {
                flashLight.TurnOff();
            }
            return;
        }
        if (!NetworkClient.ready) return;

        // Holding LeftShift while the game runs keeps the lamp pose, sends the flashlight state
        // every step and steers the spine from look input.
        if (Input.GetKey(KeyCode.LeftShift) && Time.timeScale == 1)
        {

            animator.SetBool("LampIdle", true);
            UseFlashlight(); // active to server

            HandleSpineRotation(lookDirection);
        }
        else
        {

            cinemachineFreeLookCamera.enabled = true;
            animator.SetBool("LampIdle", false);
            DisableFlashlight();

        }
    }
    #endregion

    #region Score Action 

    public int score;

    public void IncrementScore(PlayerController opponent)
    {// player controller of down object called
        CmdIncrementScore(opponent);
    }

    [Command]
    public void CmdIncrementScore(PlayerController opponent)
    {
        // Runs on the server. A point counts only if the opponent's server-side life is already at
        // or below 0 when this command arrives.
        if (opponent.lifeValueToPass <= 0)
        {
            Debug.Log("----------SCORE ++-------------");
            score++;
            SetScore(score);
            TargetPlayScoreSound();
            CmdPlayRespawnSound();
        }

    }

    [Server]
    public void SrvPlayRespawnSound()
    {
        TargetPlayRespawnSound();
    }

    [Command(requiresAuthority = false)]
    public void CmdPlayRespawnSound()
    {
        // alert player
        SrvPlayRespawnSound();
    }
    /// <summary>
    /// A ClientRpc, so the respawn sound plays on every client.
    /// </summary>
    [ClientRpc]
    public void TargetPlayRespawnSound()
    {
        uiSound.PlayRespawnSound();
    }

    [TargetRpc]
    public void TargetPlayScoreSound()
    {
        uiSound.PlayScoreSound();
    }

    [Server]
    public void SrvPlayWinSound()
    {
        TargetPlayWinSound();
    }

    [TargetRpc]
    public void TargetPlayWinSound()
    {
        uiSound.PlayWinSound();
    }

    [Server]
    public void SrvPlayLoseSound()
    {
        TargetPlayLoseSound();
    }

    [TargetRpc]
    public void TargetPlayLoseSound()
    {
        uiSound.PlayLoseSound();
    }

    #endregion
    #region Collision Detection

    public float goDownThreshold;
    public bool flReachOpponent;

    /// <summary>
    /// Climbing stops only when the player leaves the ladder trigger and the top checker is outside
    /// its bounds.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (!hasAuthority) return;
        if (other.CompareTag("Climbable"))
        {
            if (!other.bounds.Contains(ladderCheckerTop.transform.position))
            {
                animator.SetBool("Climbing", false);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // No authority check here: touching Ground ends climbing and descending on every copy.
        if (collision.gameObject.CompareTag("Ground"))
        {
            animator.SetBool("Descending", false);
            isClimbing = false;
            isDescending = false;
        }
    }

    [ClientCallback]
    void OnTriggerStay(Collider other)
    {
        if (!NetworkClient.active) return;
        if (!hasAuthority) return;


        if (other.CompareTag("Power") && Input.GetKey(KeyCode.I))
        {
            Power grabbedPower = other.gameObject.GetComponent<Power>();
            GrabPower(grabbedPower);
        }

        else if (other.CompareTag("Climbable"))
        {
            // When descending, the player faces the ladder's up axis once the bottom-back checker
            // enters it. When not descending, the top checker entering it starts the climb.
            if (other.bounds.Contains(ladderCheckerBottomBack.transform.position) && isDescending)
            {
                transform.forward = other.gameObject.transform.up;
                isClimbing = true;
            }
            if (other.bounds.Contains(ladderCheckerTop.transform.position) && !isDescending)
            {
                animator.SetBool("Climbing", true);
                isClimbing = true;
            }
        }
        else if (other.CompareTag("LadderBack"))
        {
            if (other.bounds.Contains(ladderCheckerBottomBack.transform.position))
            {
                StartCoroutine(WaitBeforeDescendingFromBack(0f, other));
            }
        }
    }

    IEnumerator WaitBeforeDescendingFromBack(float sec, Collider other)
    {
        yield return new WaitForSeconds(sec);

        // Descent starts only if the player is within goDownThreshold of the ladder-back object's
        // origin.
        if (Vector3.Distance(transform.position, other.gameObject.transform.position) < goDownThreshold)
        {
            animator.SetBool("Descending", true);
            isDescending = true;
        }
    }

    #endregion

    #region Movement Functions

    /// <summary>
    /// The parameter hides the field, so normalizing it leaves the stored input unchanged. Turning
    /// uses the raw x taken before normalizing.
    /// </summary>
    void Move(Vector2 moveDirection)
    {
        float horizontalSpeed = moveDirection.x;
        float verticalSpeed = moveDirection.y;

        if (moveDirection.sqrMagnitude > 1.0f)
            moveDirection.Normalize();

        // Example: input (1, 1) has squared length 2, so it is normalized to length 1 and the
        // target is 25. Mathf.Sign(0) returns 1, so pure sideways input (1, 0) also targets 25
        // forward.
        desiredSpeed = moveDirection.magnitude * maxForwardSpeed * Mathf.Sign(verticalSpeed);
        float acceleration = IsMoveInput ? groundAccel : groundDecel;
        // The speed moves 20 units per second toward the target while there is input and 70 when
        // stopping. Reaching 25 from rest takes 1.25 s, and stopping takes about 0.36 s.
        forwardSpeed = Mathf.MoveTowards(forwardSpeed, desiredSpeed, acceleration * Time.deltaTime);

        transform.Rotate(0, horizontalSpeed * turnSpeed * Time.deltaTime, 0);
        animator.SetFloat("ForwardSpeed", forwardSpeed);

        // Walking is requested every frame, and the sprint branch then asks for running in the
        // same frame.
        CmdSetPlayerFootstepRunning(false);

        // Sprinting with A works only while run ability is above 0. The recovery constant is one
        // twentieth of the drain constant.
        if (Input.GetKey(KeyCode.A) && (playerUI.RunAbilityValue > 0))
        {
            playerUI.DecreaseRunAbilityValue(RUN_ABILITY_DROP_RATE, Time.deltaTime);
            playerUI.runAbilityBarText.text = ((int)(playerUI.RunAbilityValue * 100)).ToString() + "/100";
            animator.SetBool("FastRun", true);
            CmdSetPlayerFootstepRunning(true);
        }
        else
        {
            playerUI.IncreaseRunAbilityValue(RUN_ABILITY_RECOVERY_RATE, Time.deltaTime);
            playerUI.runAbilityBarText.text = ((int)(playerUI.RunAbilityValue * 100)).ToString() + "/100";
            animator.SetBool("FastRun", false);
        }

    }

    /// <summary>
    /// A two-phase jump. Holding jump on the ground arms ReadyJump. The first frame it is no longer
    /// armed-and-held starts JumpBody, and the JumpBody animation event then applies the force.
    /// </summary>
    void Jump(float jumpDirection)
    {

        if (jumpDirection > 0 && onGround)
        {
            animator.SetBool("ReadyJump", true);
            readyToJump = true;
        }

        else if (readyToJump)
        {

            animator.SetBool("JumpBody", true);
            readyToJump = false;
            animator.SetBool("ReadyJump", false);
            onGround = false;
        }
    }

    void Crouch()
    {
        // GetKeyDown fires once per press, so each press of C flips the crouch state.
        if (!isCrouching && Input.GetKeyDown(KeyCode.C))
        {
            isCrouching = true;
            animator.SetBool("Crouching", true);
        }
        else if (isCrouching && Input.GetKeyDown(KeyCode.C))
        {
            isCrouching = false;
            animator.SetBool("Crouching", false);
        }
    }

    #endregion

    void ShowSkin(bool state)
    {
        // Writes only renderers whose state differs, so repeated calls each frame cost nothing
        // extra.
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            if (skinnedMeshRenderer.enabled != state) skinnedMeshRenderer.enabled = state;
        }
    }

    private void SelectPower()
    {
        if (Input.GetMouseButtonDown(1))
        {
            playerUI.ChangeSelection();
        }
    }

    /// <summary>
    /// Every frame the discovery prompt is hidden first and shown only if the opponent is visible,
    /// within FOUND_ANGLE of forward, and not behind a Wall. For example, 45 degrees off forward
    /// with a clear line shows it, and 70 degrees hides it.
    /// </summary>
    private void VisionCheck()
    {
        if (allPlayersAreReady)
        {

            bool flAlreadyHit = false;
            discoveryText.SetActive(false);
            PlayerController opponent = GetOpponentTransform().GetComponent<PlayerController>();
            // A hidden opponent (renderer flag false) cannot be seen or hit.
            if (opponent == null || opponent.skinnedMeshRendererState[0] == false) return;

            Debug.DrawRay(POV.transform.position, opponent.POV.transform.position - POV.transform.position, Color.red);
            Vector3 direction = opponent.POV.transform.position - POV.transform.position;
            float angle = Vector3.Angle(direction, transform.forward);
            // The ray stops at the opponent's POV, so walls beyond them do not block the view.
            RaycastHit[] hits = Physics.RaycastAll(POV.transform.position, direction.normalized, direction.magnitude);

            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.gameObject.CompareTag("Wall"))
                {
                    flAlreadyHit = true;
                    discoveryText.SetActive(false);
                }
            }
            if (angle < FOUND_ANGLE && !flAlreadyHit)
            {
                discoveryText.SetActive(true);
                if (Input.GetMouseButtonDown(0))
                {
                    // A left click while the opponent is in view and not immune plays feedback,
                    // damages them and asks the server for a score.
                    if (!opponent.IsImmune)
                    {
                        uiSound.PlayValidationSound();
                        opponent.TakeDamage();
                        IncrementScore(opponent);
                    }
                }
            }
            else discoveryText.SetActive(false);

        }

    }

    private void ThrowPower()
    {
        // T throws the power highlighted in the UI. It is ignored while a power is in use or none
        // is held.
        if (!isUsingPower && Input.GetKeyDown(KeyCode.T))
        {
            if (powerSyncList.Count > 0)
            {
                Power selectedPower = playerUI.GetHighlighted();
                if (selectedPower != null)
                {
                    CmdGrabAnim();
                    selectedPower.CmdThrow(netIdentity);
                    playerUI.OnThrowPower(selectedPower);
                    // assign authority to the server
                    RemoveAuhtorityAndRemoveFromList(selectedPower);
                }
            }

        }
    }

    [Command]
    public void CmdGrabAnim()
    {
        RpcGrabAnim();
    }

    [ClientRpc]
    public void RpcGrabAnim()
    {
        animator.SetTrigger("Grab");
    }

    [Command]
    public void CmdThrowbAnim()
    {
        RpcThrowAnim();
    }

    [ClientRpc]
    public void RpcThrowAnim()
    {
        animator.SetTrigger("Throw");
    }
    const float RUN_ABILITY_DROP_RATE = 0.75f;
    const float RUN_ABILITY_RECOVERY_RATE = 0.0375f;
    const int MAX_POWER_COUNT = 3;

    /// <summary>
    /// Once set here, isUsingPower blocks both ThrowPower and UsePower for as long as it stays
    /// true.
    /// </summary>
    private void UsePower()
    {
        if (!isUsingPower && Input.GetKeyDown(KeyCode.U) && powerSyncList.Count > 0)
        {
            Power selectedPower = playerUI.GetHighlighted();
            if (selectedPower != null)
            {
                selectedPower.CmdUsePower(netIdentity);
                isUsingPower = true;
            }
        }
    }


    private void GrabPower(Power grabbedPower)
    {
        // A power can be grabbed only if nobody holds it, it is active, it is not already listed,
        // and fewer than 3 are held.
        if ((grabbedPower.isGrabbed == false) && (grabbedPower.gameObject.activeSelf == true))
        {
            if (!powerSyncList.Contains(grabbedPower) && (powerSyncList.Count < MAX_POWER_COUNT))
            {
                CmdThrowbAnim();
                grabbedPower.CmdGrab(netIdentity);

                AssignAuhtorityAndAddToList(grabbedPower);
                playerUI.OnGrabPower(grabbedPower);
                // Parents the power to the player locally, so it follows their transform on this
                // client.
                grabbedPower.transform.SetParent(gameObject.transform);
            }
        }
    }

    #region InputSystem

    Vector2 moveDirection;
    public void OnMove(InputAction.CallbackContext context)
    {
        moveDirection = context.ReadValue<Vector2>();
    }

    Vector2 lookDirection;
    Vector3 lastLookDirection;
    Vector3 spineRotation;

    float jumpDirection;
    public void OnJump(InputAction.CallbackContext context)
    {
        jumpDirection = context.ReadValue<float>();
    }

    public void OnLook(InputAction.CallbackContext context)
    {
        lookDirection = context.ReadValue<Vector2>();
    }


    #endregion

    #region Climb booleans

    #endregion

    #region Animation Events
    float sensitivityX = 0.25f;
    float sensitivityY = 0.25f;

    public float groundRayDistance = 2;
    float jumpForce = 2750;
    public float lifeUI;
    public float maxForwardSpeed = 25;

    public float turnSpeed = 350;

    float desiredSpeed;
    float forwardSpeed;

    public GameObject discoveryText;
    public GameObject ladderCheckerTop;
    public GameObject ladderCheckerBottomBack;
    public Transform spine;

    public void JumpBody()
    {
        // Called as an animation event. It applies an upward force of 2750 and turns off root
        // motion so physics carries the jump until Land turns it back on.
        rb.AddForce(0, jumpForce, 0);
        animator.SetBool("JumpBody", false);
        animator.applyRootMotion = false;
    }

    public void Land()
    {
        // Clears the landing flag both locally and on the server, so other clients stop the
        // landing pose too.
        animator.SetBool("ReadyLand", false);
        CmdReadyToLand(false);
        animator.SetBool("JumpBody", false);
        animator.applyRootMotion = true;
    }

    #endregion
}
