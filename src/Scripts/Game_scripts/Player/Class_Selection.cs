/*
 * Lets the player cycle through the player classes, wrapping around at both ends, and shows the
 * selected class name whenever the settings report a class change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Class_Selection : MonoBehaviour
{

    [SerializeField] private TMP_Text classNameText;

    void Start()
    {
        UserSettings.singleton.OnPlayerClassChange += () =>
        {
            classNameText.text = System.Enum.GetName(typeof(Classes), UserSettings.playerClass);
        };

        UserSettings.singleton.ChangePlayerClass((int)UserSettings.playerClass);
    }

    public void ChangeClass(bool Right)
    {
        int newClass = (int)UserSettings.playerClass;
        if (Right)
        {
            // With three classes, for example, index 2 going right wraps to 0, and index 0 going
            // left wraps to 2.
            if(newClass < System.Enum.GetNames(typeof(Classes)).Length - 1)
            { 
                UserSettings.singleton.ChangePlayerClass(newClass + 1);
               return; 
            }
            UserSettings.singleton.ChangePlayerClass(0);
        }
        else
        {
            if(newClass > 0)
            {
                UserSettings.singleton.ChangePlayerClass(newClass - 1);
                return;
            }
            UserSettings.singleton.ChangePlayerClass(System.Enum.GetNames(typeof(Classes)).Length - 1);
        }
    }

    public void ReturnToMainMenu()
    {
        // Loads the scene named MainMenu synchronously, not through the level controller.
        SceneManager.LoadScene("MainMenu");
    }
}
