using UnityEngine;

/*Makes a game object to look always at the camera
*/
public class UILookAt : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Main camera is looked up every frame; it needs an object tagged MainCamera.
        transform.LookAt(Camera.main.transform, Vector3.up);
    }
}
