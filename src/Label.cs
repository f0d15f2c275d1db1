using UnityEngine;
using UnityEngine.UI;

//Label of a Power in the MyPLayerUI.
public class Label : MonoBehaviour
{
    void Start()
    {
    
    }

    void Update()
    {
        
    }
}
