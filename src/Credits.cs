using UnityEngine;
using System.Collections;

/// <summary>
/// The ending and the credits roll, over a full-screen overlay; a tap ends the sequence early. The
/// ending marks the credits as seen and, after a win, goes on to the victory debrief; otherwise
/// the main menu comes back.
/// </summary>
public class Credits : MonoBehaviour
{
   public UIButton overlayButton;
   public GameObject endingGO;
   public GameObject creditsGO;

   public bool isVictory { get; set; }

   float _endingTime = 8f;
   float _creditsTime = 20f;
   bool _tapped;

   public void Reset() {
      StopAllCoroutines();
      _tapped = false;
      Util.MoveOffScreen(gameObject);
   }

   public void InitLayout() {
      overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
      overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
      endingGO.SetActive(false);
      creditsGO.SetActive(false);
      Util.CenterOnScreen(gameObject);
   }

   public void PlayEnding() {
      StartCoroutine(PlayLoop(true));
   }

   public void PlayOnlyCredits() {
      StartCoroutine(PlayLoop(false));
   }

   public void CreditsTapped() {
      _tapped = true;
   }

   IEnumerator PlayLoop(bool ending) {
      InitLayout();
      if( ending ) {
         yield return StartCoroutine(PlayPart(endingGO, _endingTime, 0));
      }
      // The roll rises from below the screen to above it.
      yield return StartCoroutine(PlayPart(creditsGO, _creditsTime, The.One.mainCamera.screenHeightMagnified));
      Util.MoveOffScreen(gameObject);

      if( ending ) {
         The.One.persistenceMgr.credits = true;
         The.One.persistenceMgr.SavePrefs();
      }
      if( ending && isVictory ) {
         The.One.debrief.StartCoroutine(The.One.debrief.Victory());
      } else {
         The.One.mainMenu.Show();
      }
   }

   IEnumerator PlayPart(GameObject part, float seconds, float rise) {
      part.SetActive(true);
      for( float t = 0; t < seconds && !_tapped; t += Time.deltaTime ) {
         part.transform.localPosition = new Vector3(0, Mathf.Lerp(-rise, rise, t / seconds), part.transform.localPosition.z);
         yield return null;
      }
      part.SetActive(false);
   }
}
