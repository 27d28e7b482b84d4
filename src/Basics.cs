using UnityEngine;
using DG.Tweening;

/// <summary>
/// Demos basic tween usage
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    /// <summary>
    /// SetRelative makes the target an offset from the start position; -1 loops forever, going back
    /// and forth.
    /// </summary>
    void Start()
    {
        // Common DOTween options
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        // Simple tween
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        // Simple tween made manually using To()
        DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1)
			.SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
