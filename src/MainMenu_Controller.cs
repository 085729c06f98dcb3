/*
 * Tracks the current menu from a list and raises OnMenuChanged on every switch, so camera, color
 * and other listeners can follow. Switching goes by list index, by menu name, or through the Back
 * input, which moves to the menu's prevMenuID. The first event waits one frame after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.InputSystem;


public class MainMenu_Controller : MonoBehaviour
{
    [HideInInspector] public InputActions input;
    public static MainMenu_Controller singleton;
    [HideInInspector] public Menu currentMenu;
    [SerializeField] private List<Menu> menus;
    public event EventHandler<OnMenuChange_EventArgs> OnMenuChanged;
    public class OnMenuChange_EventArgs : EventArgs { public Menu currentM; public OnMenuChange_EventArgs(Menu m) => currentM = m; } 

    private void Awake()
    {
        // A second controller destroys its own object and leaves the first in place.
        if (singleton != null) { Destroy(gameObject); return; }
        else singleton = this;

        // Needs at least one menu; the first entry is the starting menu.
        currentMenu = menus[0];
    }

    // Start is called before the first frame update
    void Start()
    {
        input = UserSettings.input;

        StartCoroutine(Initialize_Routine());

        input.MenuKeybinds.Back.performed += ctx => ReturnToPrevMenu();
        input.MenuKeybinds.Enable();
    }

    IEnumerator Initialize_Routine()
    {
        // Waiting a frame lets listeners that subscribe in their own Start catch the first event.
        yield return null;
        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private void ReturnToPrevMenu()
    {
        if (currentMenu.prevMenuID == -1) return;                                           // If there is no prev, return.
        ChangeMenu(currentMenu.prevMenuID);
    }

    public void ChangeMenu(int i)
    {
        // An out-of-range index, such as 5 with five menus, is ignored and raises no event.
        if (i > menus.Count - 1 || i < 0) return;

        currentMenu = menus[i];
        OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(currentMenu));
    }

    /// <summary>
    /// Takes the first menu whose name matches exactly, case included. With no match the current
    /// menu stays the same.
    /// </summary>
    public void ChangeMenu(string i)
    {
        foreach (Menu m in menus)
        {
            if (i == m.name)
            {
                currentMenu = m;
                OnMenuChanged?.Invoke(this, new OnMenuChange_EventArgs(m));
                break;
            }
        }
    }
}

public class MenuNameIComparer : IComparer<Menu>                                            // Comparer that compares the name of each menu object.
{
    public int Compare(Menu x, Menu y)          
    {
        // Ordinal ignore-case: "options" sorts before "Play" because case is folded before the
        // characters are compared.
        return string.Compare(x.name, y.name, StringComparison.OrdinalIgnoreCase);
    }
}
