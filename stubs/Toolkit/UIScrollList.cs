// Stand-in for the GUI toolkit's UIScrollList and UIListItemContainer: the viewable area and a container's child controls are kept.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour {
   public Vector2 viewableArea;
}

public class UIListItemContainer : MonoBehaviour {
   public List<GameObject> children = new List<GameObject>();

   public void AddChild(GameObject go) { children.Add(go); }
   public void RemoveChild(GameObject go) { children.Remove(go); }
}
