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
        // The persistent entry (Instance, or the first one found when none is set yet) survives, and
        // the other entries are destroyed, so GameFlow is initialized through this path once per scene load.
        MainEntry[] entries = FindObjectsOfType<MainEntry>();
        if(entries.Length > 1)
        {
            if(Instance == null) Instance = entries[0];
            for(int i = 0; i<entries.Length; i++)
            {
                if(entries[i] != Instance) Destroy(entries[i].gameObject);
            }

            Debug.Log("Multiple entries deleted");
        }
        else
        {
            // With no other entry, this one is the persistent entry.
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
