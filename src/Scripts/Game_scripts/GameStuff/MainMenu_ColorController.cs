/*
 * Each frame blends the background material's colour part of the way toward the current menu's
 * colour, which it reads from the menu controller singleton.
 */
using UnityEngine;

public class MainMenu_ColorController : MonoBehaviour
{
    [SerializeField] private float lerpSpeed = 3;

    [SerializeField] private Material backgroundMat;


    private MainMenu_Controller mmc;
    // Start is called before the first frame update
    void Start()
    {
        mmc = MainMenu_Controller.singleton;
    }

    private void Update()
    {

        backgroundMat.color = Vector4.Lerp(backgroundMat.color, mmc.currentMenu.color, (Time.deltaTime * lerpSpeed));
    }
}
