using UnityEngine;
using System.Collections;

/// <summary>
/// The story intro: its art rises into place, then a tap anywhere unloads the panel.
/// </summary>
public class Story : MonoBehaviour
{
   public UIButton overlayButton;
   public GameObject artGO;

   float _animTime = 2f;

   public void InitLayout() {
      Util.CenterOnScreen(gameObject);
      overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
      overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
      // The overlay takes taps only once the intro has played.
      overlayButton.gameObject.SetActive(false);
      artGO.transform.localPosition = new Vector3(0, -The.One.mainCamera.screenHeightMagnified, artGO.transform.localPosition.z);
   }

   public IEnumerator PlayAnim() {
      float startY = artGO.transform.localPosition.y;
      for( float t = 0; t < _animTime; t += Time.deltaTime ) {
         artGO.transform.localPosition = new Vector3(0, Mathf.Lerp(startY, 0, t / _animTime), artGO.transform.localPosition.z);
         yield return null;
      }
      artGO.transform.localPosition = new Vector3(0, 0, artGO.transform.localPosition.z);
      overlayButton.gameObject.SetActive(true);
   }

   public void StoryTapped() {
      The.One.UnloadStory();
   }
}
