/*
 * Rotates its object by 90 degrees about Z every 0.18 seconds in discrete steps. Resetting the
 * timer to zero drops any overshoot past the keyframe length.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {
    private float elapsedTime;
    private float keyframeLength = 0.18f;

    public void Update() {
        elapsedTime += Time.deltaTime;

        if (elapsedTime >= keyframeLength) {
            gameObject.transform.Rotate(new Vector3(0f, 0f, 90f));
            elapsedTime = 0;
        }
    }
}
