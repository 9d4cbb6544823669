/*
 * Keeps the list of menus and tracks which one is current. It raises OnMenuChanged whenever the
 * current menu changes by index, by name, or through the Back keybind stepping to the previous
 * menu. The camera and colour scripts follow it through that event or through the currentMenu
 * field. Only one instance is kept, and later copies destroy themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class MainMenu_Controller : MonoBehaviour
{
    [HideInInspector] public InputActions input;

    public static MainMenu_Controller singleton;

    [HideInInspector] public Menu currentMenu;
    public event EventHandler<OnMenuChange_EventArgs> OnMenuChanged;
    public class OnMenuChange_EventArgs : EventArgs
    {
        public Menu currentM;
        public OnMenuChange_EventArgs(Menu m)
        {
            currentM = m;
        }
    }

    [SerializeField] private List<Menu> menus;

    void Awake()
    {
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }
        singleton = this;
        // The first list entry is the starting menu, so the list must not be empty.
        currentMenu = menus[0];
    }

    void Start()
    {
        input = UserSettings.input;

        StartCoroutine(Initialize_Routine());
        input.MenuKeybinds.Back.performed += (context) => { ReturnToPrevMenu(); };

        input.MenuKeybinds.Enable();
    }

    private IEnumerator Initialize_Routine()
    {
        // Waiting one frame lets other components subscribe in their own Start before the first
        // menu is announced.
        yield return null;
        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void SimpleChangeScene(string sceneName)
    {
        Level_Controller.singleton.LoadScene(sceneName);
    }

    void ReturnToPrevMenu()
    {
        // A prevMenuID of -1 marks a menu with no parent, so Back does nothing there.
        if (currentMenu.prevMenuID != -1) 
        {  
            ChangeMenu(currentMenu.prevMenuID);
        }
    }

    public void ChangeMenu(int i)
    {
        // An out-of-range index is ignored: the current menu stays the same and no event is
        // raised.
        if (i > menus.Count - 1 || i < 0) { return; }
        currentMenu = menus[i];
        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));
    }

    public void ChangeMenu(string menuName)
    {
        // Name matching is exact and case-sensitive, and the first match wins; if nothing matches,
        // everything stays unchanged.
        foreach (var newMenu in menus)
        {
            if(menuName == newMenu.name)
            {
                currentMenu = newMenu;
                OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(newMenu));
                return;
            }
        }

    }
}
public class MenuNameIComparer : IComparer<Menu>
{
    public int Compare(Menu x, Menu y)
    {
        // Orders menus by name using ordinal character comparison that ignores case.
        return String.Compare(x.name, y.name, StringComparison.OrdinalIgnoreCase);
    }
}
