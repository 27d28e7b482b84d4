/*
 * Lays out the bottom dashboard strip from the camera's magnified screen size, places its border
 * on the top edge, then has the blue card hand, number hand and lanes lay themselves out in that
 * order.
 */
using UnityEngine;

public class DashboardBottom : MonoBehaviour 
{
	#region Member Variables
	
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;
	public CardHandBlue cardHandBlue;
	public CardHandNumbers cardHandNumbers;
	public BattleLanes lanes;
	
	#endregion
	
	#region Properties

	#endregion 

	#region Behaviors 

	// Use this for initialization
	public void InitLayout() {
        float cardHeight = The.One.mainCamera.cardHeight;
		const float borderHeight = 1;
		
		gameObject.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified, -The.One.mainCamera.screenHalfHeightMagnified, -1);
		packedSprite.width = The.One.mainCamera.screenWidthMagnified;
        // The height is two card rows plus three 1-unit borders, so a card height of 40 gives 83.
        packedSprite.height = cardHeight * 2 + borderHeight * 3;
		
		borderSprite.transform.localPosition = new Vector3(0, packedSprite.height, 1);
		
		// Set the size and position of the card hands
        cardHandBlue.InitLayout();
        cardHandNumbers.InitLayout();

        lanes.InitLayout();
    }

	#endregion
}
