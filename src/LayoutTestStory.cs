/*
 * On start, lays out the story screen and runs its animation.
 */
using UnityEngine;

public class LayoutTestStory : MonoBehaviour
{
    public void Start()
    {
        The.One.story.InitLayout();
        The.One.story.StartCoroutine(The.One.story.PlayAnim());
    }
}
