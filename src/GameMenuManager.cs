/*
 * Shows one Menu at a time: ChangeMenu disables the current menu before enabling the new one,
 * starting with defaultMenu.
 */
using UnityEngine;

public class GameMenuManager : MonoBehaviour {
	public Menu defaultMenu;
	private Menu currentMenu;

	void Start () {
		ChangeMenu (defaultMenu);
	}

	public void ChangeMenu(Menu menu)
	{
		if (currentMenu) 
		{
			currentMenu.Disable ();
		}
		currentMenu = menu;
		currentMenu.Enable ();
	}
	public void DisableGamePlayMenu()
	{
		defaultMenu.Disable ();
	}
	public void EnableGamePlayMenu()
	{
		defaultMenu.Enable ();
	}

	void Update () {
	
	}
}
