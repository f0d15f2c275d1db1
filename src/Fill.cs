using UnityEngine;
using UnityEngine.UI;

// Fill level of a Power in the MyPlayerUI.
public class Fill : MonoBehaviour {
    Image image;
    void Awake() {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Reads the Image fill (0 to 1); MyPlayerUI treats exactly 0 as a free slot.
    /// </summary>
    public float GetFillAmount() {
        return image.fillAmount;
    }

    public void SetFillAmount(float newFillAmount) {
        image.fillAmount = newFillAmount;
    }
}
