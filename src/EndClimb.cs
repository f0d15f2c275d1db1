using UnityEngine;

/*Climb State Class*/
public class EndClimb : StateMachineBehaviour {
    //OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {        
        // Gravity is off while climbing so the rigidbody can follow the animation.
        animator.GetComponent<Rigidbody>().useGravity = false;
        animator.GetComponent<PlayerController>().isClimbing = true;
    }

    //OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Shifts the body half a unit along -x on exit, before gravity is restored.
        animator.GetComponent<Rigidbody>().position += Vector3.right * -0.5f; 
        animator.GetComponent<Rigidbody>().useGravity = true;
        animator.GetComponent<PlayerController>().isClimbing = false;
    }
}
