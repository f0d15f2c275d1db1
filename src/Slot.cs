/*
 * Wraps one power slot of the player UI, linking the Highlight, Fill and Label found among its
 * children in Awake with the Power that occupies it. MyPlayerUI treats a fill of zero as a free
 * slot and asks for the owner only when the slot is highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//Power Slot class 
//Has methods to manage UI elements in the MyPlayerUI
public class Slot : MonoBehaviour
{
    Highlight highlight;
    Fill fill;
    Label label;
    Power owner;

    void Awake() {
        highlight = GetComponentInChildren<Highlight>();
        fill = GetComponentInChildren<Fill>();
        label = GetComponentInChildren<Label>();
    }

    public bool HasOwner => owner != null;

    public void SetOwner(Power newOwner) {
        owner = newOwner;
    }

    public Power GetOwner() {
        return owner;
    }

    public void ClearOwner() {
        owner = null;
    }

    public bool IsHighlighted => highlight.isHighlightImageActive();

    public void RemoveHighlight() {
        highlight.DeHighlight();
    }

    public void AddHighlight() {
        highlight.ReHighlight();
    }

    public float FillAmount => fill.GetFillAmount();

    public void SetFillAmount(float newFillAmount) {
        fill.SetFillAmount(newFillAmount);
    }

    public void SetLabel(string newLabel) {
        // Looks up the text component on the label's object on each call.
        label.GetComponent<TMP_Text>().text = newLabel;
    }
}
