/*
 * Pins the two avatar frames to the top corners of the magnified screen.
 */
using UnityEngine;

public class DashboardTop : MonoBehaviour
{
    public GameObject avatarFrameBlueGO;
    public GameObject avatarFrameYellowGO;
    public DashboardRight dashboardRight;

    public void InitLayout()
    {
        avatarFrameBlueGO.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified, The.One.mainCamera.screenHalfHeightMagnified, avatarFrameBlueGO.transform.localPosition.z);
        // Moves the frame left by the right dashboard's sprite width, so it sits inside the right
        // edge.
        avatarFrameYellowGO.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified - dashboardRight.packedSprite.width, The.One.mainCamera.screenHalfHeightMagnified, avatarFrameYellowGO.transform.localPosition.z);
    }
}
