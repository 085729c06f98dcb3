/*
 * Eases a shared background material's color toward the current menu's color each frame, read
 * through the menu controller singleton.
 */
using UnityEngine;

public class MainMenu_ColorController : MonoBehaviour
{
    [SerializeField] private Material backgroundMat;
    [SerializeField] private float lerpSpeed = 3;
    private MainMenu_Controller mmc;

    private void Start()
    {
        mmc = MainMenu_Controller.singleton;
    }
    // Update is called once per frame
    void Update()
    {
        // Blending as Vector4 moves all four channels toward the target, alpha included.
        backgroundMat.color = Vector4.Lerp(backgroundMat.color, mmc.currentMenu.color, Time.deltaTime * lerpSpeed);
    }
}
