using UnityEngine;

/*Descend State Class*/
public class EndDescend : StateMachineBehaviour {
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Gravity returns as soon as descending starts, and the body moves 0.2 units along +x.
        animator.GetComponent<Rigidbody>().useGravity = true;
        animator.GetComponent<Rigidbody>().position += Vector3.right * 0.2f;
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.GetComponent<PlayerController>().isDescending = false;
        // The isDescending flag is cleared only here, when the state exits.
        animator.GetComponent<Rigidbody>().useGravity = true;
    }
}
