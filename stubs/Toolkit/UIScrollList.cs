// Stand-in for the GUI toolkit's UIScrollList and UIListItemContainer: the viewable area is kept.
using UnityEngine;

public class UIScrollList : MonoBehaviour {
   public Vector2 viewableArea;
}

public class UIListItemContainer : MonoBehaviour {
   public void AddChild(GameObject go) { }
   public void RemoveChild(GameObject go) { }
}
