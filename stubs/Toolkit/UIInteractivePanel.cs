// Stand-in for the GUI toolkit's draggable UIInteractivePanel: a drag moves its local position within the drag boundary.
using UnityEngine;

public class UIInteractivePanel : UIControl {
   public Vector3 dragBoundaryMin;
   public Vector3 dragBoundaryMax;

   internal void DragBy(Vector3 d) {
      Vector3 p = transform.localPosition + d;
      transform.localPosition = new Vector3(Mathf.Clamp(p.x, dragBoundaryMin.x, dragBoundaryMax.x), Mathf.Clamp(p.y, dragBoundaryMin.y, dragBoundaryMax.y), p.z);
   }
}
