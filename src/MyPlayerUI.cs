using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;

// Player' User Interface class
/*Updates only in the local player player
* Manges the running ability energy of respective player
* Synchronizes UI's life bar with PlayerController
* Manges the collected power slots in local player's UI 
*/
public class MyPlayerUI : NetworkBehaviour {
    public List<Slot> powerSlotsInScene; //To set the slots in the UI  
    private Dictionary<int, Slot> powerSlots; // To access the slots of the powers
    public Image lifeBar;
    public Image runAbilityBar;
    
    [HideInInspector]
    public TMP_Text lifeBarText;
    
    [HideInInspector]
    public TMP_Text runAbilityBarText;
    
    AudioSource uiSound;
    public AudioClip onChangeSelection_clip;
    
    //End Game Panel
    public GameObject popUpPanel;
    public TMP_Text popUpMessage;
    public Button mainMenuButton;

    //Run ability: represents player's energy
    public float RunAbilityValue => runAbilityBar.fillAmount;

    //Set and Get a player's life
    public float LifeValue {
        get {
            return lifeBar.fillAmount;
        }
        set
        {
            lifeBar.fillAmount = value;
        }
    }

    //Modify the player's energy
    public void DecreaseRunAbilityValue(float dropRate, float deltaTime) {
        if (RunAbilityValue > 0) {
            runAbilityBar.fillAmount -= dropRate * deltaTime;
            Mathf.Clamp(runAbilityBar.fillAmount, 0, 1);
        }
    }

    public void IncreaseRunAbilityValue(float recoveryRate, float deltaTime) {
        if (RunAbilityValue < 1) {
            runAbilityBar.fillAmount += recoveryRate * deltaTime;
            Mathf.Clamp(runAbilityBar.fillAmount, 0, 1);
        }
    }

    void Awake() {
        lifeBarText = lifeBar.GetComponentInChildren<TMP_Text>();
        runAbilityBarText = runAbilityBar.GetComponentInChildren<TMP_Text>();
        uiSound = GetComponent<AudioSource>();
    }

    void Start() {
        // Keys 1 to 3 map to the first three scene slots; powerSlotsInScene needs at least three
        // entries.
        powerSlots = new Dictionary<int, Slot>();
        powerSlots.Add(1, powerSlotsInScene[0]);
        powerSlots.Add(2, powerSlotsInScene[1]);
        powerSlots.Add(3, powerSlotsInScene[2]);

        // Only slot 1 starts highlighted; ChangeSelection relies on exactly one highlighted slot.
        powerSlots[2].RemoveHighlight();
        powerSlots[3].RemoveHighlight();

        // The end-game button stops the host through the Mirror singleton manager.
        mainMenuButton.onClick.AddListener(NetworkManager.singleton.StopHost);
    }

    //Add collected power to the local player's UI
    public void OnGrabPower(Power power) {
        Debug.Log(power.gameObject.name + "grabbed");
        // When all three slots hold a nonzero fill, the power is not shown in any slot.
        Slot freeSlot = GetFreePowerSlot();
        if ( freeSlot != null) {
            power.SetAssociatedSlot(freeSlot);
            freeSlot.SetOwner(power);
            freeSlot.SetFillAmount(1);
            // Fill 1 marks the slot as taken for GetFreePowerSlot.
            freeSlot.SetLabel(power.PowerType.ToString());
        }
    }

    //Removes a thrown power from the local player's UI
    public void OnThrowPower(Power power) {
        if(power != null) {
            Debug.Log(power.gameObject.name + "thrown");
            // Fill 0 frees the slot for the next grab, and the owner is cleared so GetHighlighted
            // no longer hands back the thrown power.
            power.GetAssociatedSlot().SetFillAmount(0);
            power.GetAssociatedSlot().SetLabel("");
            power.GetAssociatedSlot().ClearOwner();
            power.SetAssociatedSlot(null);
        }
        else {
            Debug.Log("No Power to throw");
        }
    }

    //Updates the remaining life time of a power
    public void OnUsePower(Power power, float currentFillAmount) {
        if(power != null) {
            power.GetAssociatedSlot().SetFillAmount(currentFillAmount);
            if(currentFillAmount > 0) {
                // Shows the fill as a whole percentage, e.g. 0.456 gives "45/100".
                power.GetAssociatedSlot().SetLabel(((int)(currentFillAmount * 100)).ToString() + "/" + 100);
            }
            else {
                power.GetAssociatedSlot().SetLabel("");
            }
        }
        else {
            Debug.Log("No Power to use");
        }
    }

    //Returns highlighted power in the local player's UI
    public Power GetHighlighted() {
        if (powerSlots[1] != null && powerSlots[1].IsHighlighted && powerSlots[1].HasOwner) {
            return powerSlots[1].GetOwner();
        }
        if (powerSlots[2] != null && powerSlots[2].IsHighlighted && powerSlots[2].HasOwner) {
            return powerSlots[2].GetOwner();
        }
        if (powerSlots[3] != null && powerSlots[3].IsHighlighted && powerSlots[3].HasOwner) {
            return powerSlots[3].GetOwner();
        }

        return null;
    }

    //Returns a free local player's UI slot where a power can be added
    private Slot GetFreePowerSlot() {
        if (powerSlots[1].FillAmount == 0f) {
            return powerSlots[1];
        }
        else if (powerSlots[2].FillAmount == 0f) {
            return powerSlots[2];
        }
        else if (powerSlots[3].FillAmount == 0f) {
            return powerSlots[3];
        }

        return null;
    }

    /// <summary>
    /// Moves the single highlight forward one slot, wrapping from 3 back to 1; with no highlight
    /// nothing happens.
    /// </summary>
    public void ChangeSelection() {
        //Change and remove highlight to next power in circular way
        for (int i = 1; i <= powerSlots.Count; i++) {
            if (powerSlots[i].IsHighlighted) {
                uiSound.clip = onChangeSelection_clip;
                uiSound.Play();
                powerSlots[i].RemoveHighlight();
                if (i == powerSlots.Count) {
                    powerSlots[1].AddHighlight();
                }
                else {
                    powerSlots[i + 1].AddHighlight();
                }
                break;
            }
        }
    }

    //Enable/disable endgame panel
    public void ShowPopUp(string message, bool activatePopUpButtons) {
        popUpPanel.SetActive(true);
        popUpMessage.text = message;
        ActivatePopUpButtons(activatePopUpButtons); 
    }

    public void ActivatePopUpButtons(bool activate) {
        if (activate) {
            mainMenuButton.interactable = true;
        }
        if (!activate) {
            mainMenuButton.interactable = false;
        }
    }
}
