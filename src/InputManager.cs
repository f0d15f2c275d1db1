/*
 * Keeps one input package per player slot and overwrites the local player's slot every frame. Look
 * input arrives through the OnLook callback from Unity's Input System. The flashlight key is
 * polled each frame. Other code reads a slot through GetInput.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    InputPkg[] inputs;
    int localPID;

    const int PLAYERS_MAX = 6;

    static InputManager instance;
    public static InputManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Falls back to searching the scene when Instance is read before Awake has run.
                instance = FindObjectOfType<InputManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        // All six slots are filled in advance, so GetInput returns a package for ids 0 to 5 and
        // throws for other ids.
        inputs = new InputPkg[PLAYERS_MAX];
        for(int i = 0; i< PLAYERS_MAX; i++)
        {
            inputs[i] = new InputPkg();
        }
        
    }

    void Start()
    {

        
    }


    void Update()
    {
        inputs[localPID] = GetLocalInput();
    }

    InputPkg GetLocalInput()
    {
        // Only look direction and the flashlight flag are filled in. Move, jump and fast-run keep
        // their default values.
        InputPkg input = new InputPkg();

        input.lookDirection = lookDirectionReadFromSystem;

        input.flashLightPressed = Input.GetKey(KeyCode.LeftShift);

        return input;
    }


    Vector2 moveDirectionReadFromSystem;
    float jumpDirectionReadFromSystem;
    Vector2 lookDirectionReadFromSystem;

    public void OnLook(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Stores the latest value, which Update then copies into the local slot on the next frame.
        lookDirectionReadFromSystem = context.ReadValue<Vector2>();
    }


    public InputPkg GetInput(int pid)
    {
        return inputs[pid];
    }
}

public class InputPkg
{
    public Vector2 moveDirection;
    public Vector2 lookDirection;
    public float jumpDirection;
    public bool flashLightPressed;
    public bool fastRunPressed;
}
