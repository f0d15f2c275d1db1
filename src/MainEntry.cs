using UnityEngine;

public class MainEntry : MonoBehaviour
{
    private static MainEntry instance;

    private MainEntry() { }
    public static MainEntry Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public void Awake()
    {
        // Only the first entry found survives, and later duplicates are destroyed, so GameFlow is
        // initialized through this path once per scene load.
        MainEntry[] entries = FindObjectsOfType<MainEntry>();
        if(entries.Length > 1)
        {
            for(int i = 1; i<entries.Length; i++)
            {
                Destroy(entries[i].gameObject);
            }

            Debug.Log("Multiple entries deleted");
        }
        else
        {
            // Instance is set only when this is the sole entry.
            Instance = this;
        }
        DontDestroyOnLoad(gameObject);
        // Runs even on a duplicate that is about to be destroyed.
        GameFlow.Instance.Initialize();
    }


    // Start is called before the first frame update
    void Start()
    {
        GameFlow.Instance.PostInitialize();
    }

    // Update is called once per frame
    void Update()
    {
        GameFlow.Instance.Refresh();
    }

    void FixedUpdate()
    {
        GameFlow.Instance.PhysicsRefresh();
    }
}
