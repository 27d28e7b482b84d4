/*
 * Fills the space right of the blue hand: InitLayout sizes the border to the leftover screen width
 * and the parent sprite's height, lays nine projectors out in a 3x3 grid with a numeral placed on
 * each, and stacks both calculord bonus buttons at the centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHandNumbers : MonoBehaviour
{
	public BTButton borderButton;
	public DashboardRight dashboardRight;
	public BTButton cardHandBlueButton;
	public UIButton calculordBonusButton;
	public UIButton doubleCalculordBonusButton;
	public List<BTButton> projectors;
	public List<Numeral> numerals;
	
	public void InitLayout(){
		float edgeMargin = 1f;
		float pad = 2f;

		// position and resize border
		borderButton.width = The.One.mainCamera.screenWidthMagnified - cardHandBlueButton.width - dashboardRight.packedSprite.width - edgeMargin*2f;
		borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2f;
		this.transform.localPosition = new Vector3(cardHandBlueButton.transform.localPosition.x + cardHandBlueButton.width + edgeMargin, edgeMargin, -10f);
		
		// position buttons inside border
		float numeralHeight = Mathf.Round((borderButton.height - pad * 2f - 4f) / 3f);
		float numeralWidth = Mathf.Round((borderButton.width - pad * 2f - 4f) / 3f);
		float projectorWidth = 20f;
		float projectorHeight = 20f;
		float cx = Mathf.Round(borderButton.width / 2f);
		float cy = Mathf.Round(borderButton.height / 2f);
		float px = numeralWidth + pad;
		float py = numeralHeight + pad;
		int nIdx = 0;
		for(int j=1; j>=-1; j--){
			for(int i=-1; i<=1; i++){
				BTButton projector = projectors[nIdx];
				projector.width = projectorWidth;
				projector.height = projectorHeight;
				projector.UpdateCamera();
				projector.transform.localPosition = new Vector3(cx + px*i, cy + py*j, -10f);
				Numeral numeral = numerals[nIdx];
				numeral.width = numeralWidth;
				numeral.height = numeralHeight;
				numeral.transform.localPosition = projector.transform.localPosition;
				nIdx++;
			}
		}

		// position calculordBonusButton
		calculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2f), Mathf.Floor(borderButton.height / 2f), -20f);
		doubleCalculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2f), Mathf.Floor(borderButton.height / 2f), -20f);
	}
}
