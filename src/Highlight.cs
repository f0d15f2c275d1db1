/*
 * Treats an Image as a highlight that is on whenever its colour is not clear; hiding sets it clear
 * and showing restores the colour read in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Highlight : MonoBehaviour
{
    Image image;
    Color initialColor;
    void Awake()
    {
        image = GetComponent<Image>();
        initialColor = image.color;
    }

    public bool isHighlightImageActive() {
        if(image.color != Color.clear) {
            return true;
        }
        return false;
    }

    public void DeHighlight() {
        image.color = Color.clear;
    }

    public void ReHighlight() {
        image.color = initialColor;
    }
}
