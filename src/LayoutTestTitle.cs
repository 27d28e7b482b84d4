/*
 * On start, lays out the title screen and runs its animation.
 */
using UnityEngine;

public class LayoutTestTitle : MonoBehaviour
{
	public void Start()
	{
		The.One.title.InitLayout();
		The.One.title.StartCoroutine(The.One.title.PlayAnim());
	}
}
