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
            // The duplicate goes with its GameObject, so only the first instance's music plays.
            Destroy(gameObject);
        }
    }
    
    void Update()
    {
        
    }
}
