/*
 * Shows the main menu as soon as this component starts.
 */
using UnityEngine;

public class LayoutTestMainMenu : MonoBehaviour
{
	public void Start()
	{
		The.One.mainMenu.Show();
	}
}
