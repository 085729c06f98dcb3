using UnityEngine;

/// <summary>
/// Holds no behaviour yet; both callbacks are empty.
/// </summary>
public class PortraitParallax : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
