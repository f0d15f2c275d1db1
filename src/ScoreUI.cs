/*
 * Holds the two players' score texts and shows or hides a loading screen object on request.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScoreUI : MonoBehaviour
{
    public TMP_Text p1_score;
    public TMP_Text p2_score;
    public GameObject loadingScreen;

    public void OnLoadingScreen() {
        loadingScreen.SetActive(true);
    }

    public void OnNotLoadingScreen() {
        loadingScreen.SetActive(false);
    }

}
