using UnityEngine;
using System.Collections;

/// <summary>
/// The main scene's starting script: once the tables are loaded it resumes a won battle's debrief
/// or a battle in progress, else lays out and plays the title and starts the main theme.
/// </summary>
public class Startup : MonoBehaviour
{
	public IEnumerator Start()
	{
		while (!The.One.csvMgr.isReady)
			yield return null;

		if (The.One.persistenceMgr.ValidVictorySaveExists)
		{
			The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoSavedVictory());
		}
		else if (The.One.persistenceMgr.ValidAutoSaveExists)
		{
			The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoSavedBattle());
		}
		else
		{
			The.One.title.InitLayout();
			The.One.title.StartCoroutine(The.One.title.PlayAnim());
			The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
		}
	}
}
