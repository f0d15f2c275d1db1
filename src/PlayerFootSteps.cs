using UnityEngine;

// Plays the player's footsteps: PlayerController sets the volume range and the time between steps
// for walking or running, and calls UpdateFootStep each frame while the player moves on the ground.
public class PlayerFootSteps : MonoBehaviour
{
    private AudioSource footstep_Sound;

    [SerializeField]
    private AudioClip[] footstep_Clip;

    [HideInInspector]
    public float volume_Min, volume_Max;

    [HideInInspector]
    public float step_Distance;

    [HideInInspector]
    public float accumulated_Distance;

    void Awake()
    {
        footstep_Sound = GetComponent<AudioSource>();
    }

    public void UpdateFootStep()
    {
        accumulated_Distance += Time.deltaTime;

        if (accumulated_Distance > step_Distance)
        {
            footstep_Sound.volume = Random.Range(volume_Min, volume_Max);
            footstep_Sound.clip = footstep_Clip[Random.Range(0, footstep_Clip.Length)];
            footstep_Sound.Play();

            accumulated_Distance = 0f;
        }
    }
}
