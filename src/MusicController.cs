using UnityEngine;

/// <summary>
/// Keeps the first instance alive across scene loads so the music continues.
/// </summary>
public class MusicController : MonoBehaviour
{

    private static MusicController Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }  else {
            // Destroy(this) removes only the component, so a duplicate's GameObject stays in the
            // scene.
            Destroy(this);
        }
    }
    
    void Update()
    {
        
    }
}
