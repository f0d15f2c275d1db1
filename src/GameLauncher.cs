/*
 * Holds references to the launcher's menu screens and text fields and switches which screens are
 * visible. On start it shows only the loading screen with a connecting message. CloseAllMenu hides
 * every screen, and the main-menu helpers toggle just the menu screen.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLauncher : MonoBehaviour
{
    public GameObject loadingScreen, menuScreen, roomScreen, errorScreen, roomBrowserScreen;
    public TMP_Text loadingText, errorText;
    public InputField createRoomInput, joinRoomInput;
    public Text roomNameText, playerNameLabel;
    public GameObject nameInputScreen;
    public Text nameInput;
    /// <summary>
    /// Static, so the value is shared by every launcher and outlives any single instance.
    /// </summary>
    public static int NumOfPlayers = 1;
    private bool hasSetNickname;
    public string levelToPlay;
    public GameObject startButton, roomTestButton;
    public static GameLauncher instance;
    List<Text> allPlayerNames = new List<Text>();

    void Awake()
    {
        // Each launcher that wakes overwrites this, so the last one awakened is the one
        // referenced.
        instance = this;
    }

    void Start()
    {
        loadingScreen.SetActive(true);
        loadingText.text = "Connecting to network...";
    }

    /// <summary>
    /// Hides all six screens, so a caller can then enable exactly one.
    /// </summary>
    void CloseAllMenu()
    {
        menuScreen.SetActive(false);
        errorScreen.SetActive(false);
        loadingScreen.SetActive(false);
        roomScreen.SetActive(false);
        roomBrowserScreen.SetActive(false);
        nameInputScreen.SetActive(false);
    }

    void EnableMainMenu()
    {
        menuScreen.SetActive(true);

    }

    void DisableMainMenu()
    {
        menuScreen.SetActive(false);
    }
}
