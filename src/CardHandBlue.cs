/*
 * Sizes the blue hand's border from the camera's card width and the parent sprite's height, then
 * lays six projector buttons out around its centre and pins the bonus button at a fixed local
 * spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHandBlue : MonoBehaviour
{
	public BTButton borderButton;
	public List<BTButton> projectors;
	public UIButton starNerdBonusButton;
	
	public void InitLayout(){
		// resize border
		borderButton.width = ( The.One.mainCamera.cardWidth * 3f ) + 2f;
		borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2f;
		
		// position buttons inside border
		float projectorWidth = 33f;
		float projectorHeight = 33f;
		float cx = Mathf.Round(borderButton.width / 2f);
		float cy = Mathf.Round(borderButton.height / 2f);
		float px = The.One.mainCamera.cardWidth + 1f;
		float py = Mathf.Round(The.One.mainCamera.cardHeight / 2f);
		int pIdx = 0;
		// j runs 1 then -1, skipping 0, and i runs -1 to 1, so pIdx 0-2 form the upper row and 3-5
		// the lower; projectors needs six entries.
		for(int j=1; j>=-1; j--){
			if(j==0) continue;
			for(int i=-1; i<=1; i++){
				BTButton projector = projectors[pIdx];
				projector.width = projectorWidth;
				// With 33 both tests pass, so the x and y offsets both become 0.5.
				if(projector.width % 2 != 0) projector.offset = new Vector2(0.5f, projector.offset.y);
				projector.height = projectorHeight;
				if(projector.height % 2 != 0) projector.offset = new Vector2(projector.offset.x, 0.5f);
				projector.UpdateCamera();
				projector.transform.parent = transform;
				projector.transform.localPosition = new Vector3(cx + px*i, cy + py*j, -10f);
				pIdx++;
			}
		}

		// position starNerdBonusButton
		starNerdBonusButton.transform.localPosition = new Vector3(9f, 4f, -20f);
	}
}
