using UnityEngine;
using DG.Tweening;

/// <summary>
/// Demos basic tween usage
/// </summary>
public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOMoveY(2, 1));                              // Move up
        sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));          // Rotate while moving
        sequence.Append(target.DOScaleY(0.2f, 1));                          // Scale down
        // Duration is 2 seconds here (move and rotate 1, then scale 1), so the horizontal move
        // spans the whole sequence.
        sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative()); // Add simultaneous horizontal move
        // With Yoyo the four loops run forward, back, forward, back.
        sequence.SetLoops(4, LoopType.Yoyo); // Loop the whole sequence 4 times
    }
}
