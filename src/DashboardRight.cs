/*
 * Lays out the right-hand dashboard column of buttons. Layout is anchored at the screen's
 * top-right corner, so all child positions are negative offsets from there. Awake sets the click
 * or toggle mode of each button and Start routes the clear button to calculatorLogic. InitLayout
 * stacks the operator buttons up from the bottom and hangs the options button and score box from
 * the top. It sizes clear and fight to fill the gap between them, then starts the button
 * animations and lays out the bottom and top dashboards.
 */
using UnityEngine;

public class DashboardRight : MonoBehaviour 
{
	#region UI
	
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;
	public DashboardBottom dashboardBottom;
    public DashboardTop dashboardTop;
	public CalculatorLogic calculatorLogic;
	
	public DashboardButton optionButton;
    public UIButton scoreBox;
    public UIButton scoreBoxMini;
	public DashboardButton fightButton;
	public DashboardButton clearButton;
	
	public DashboardButton addButton;
	public DashboardButton subtractButton;
	public DashboardButton multiplyButton;
	
	#endregion
	
	#region Behaviors

	public void Awake() {
		// Option, fight and clear act once per tap. The three operator buttons toggle, which is
		// why only they have a uiButtonSelected that receives offsets later.
		optionButton.mode = DashboardButton.Mode.Click;
		fightButton.mode = DashboardButton.Mode.Click;
		clearButton.mode = DashboardButton.Mode.Click;
		
		addButton.mode = DashboardButton.Mode.Toggle;
		subtractButton.mode = DashboardButton.Mode.Toggle;
		multiplyButton.mode = DashboardButton.Mode.Toggle;
	}
	
	public void Start() {
		// This wiring runs in Start, after every Awake, so the clear button's tap reaches
		// calculatorLogic.ClearTapped.
		clearButton.uiButton.scriptWithMethodToInvoke = calculatorLogic;
		clearButton.uiButton.methodToInvoke = "ClearTapped";
	}
	
	public void InitLayout() {
		const float dashboardWidthPercentageOfScreenWidth = 0.127f;
		// Example: a magnified width of 480 gives 60.96, rounded to 61. Buttons then get 61 - 2*2
		// = 57, which is odd and triggers the half-pixel offsets below.
		float dashboardWidth = Mathf.Round(The.One.mainCamera.screenWidthMagnified * dashboardWidthPercentageOfScreenWidth);
		
		gameObject.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified, The.One.mainCamera.screenHalfHeightMagnified, -10);
		packedSprite.width = dashboardWidth;
		packedSprite.height = The.One.mainCamera.screenHeightMagnified;
		
		borderSprite.transform.localPosition = new Vector3(packedSprite.width * -1, 0, 10);
		
		// Margin/Padding between everything
		const float marginTopBottom = 2f;
		
		// Available space for each of the buttons on the right and in-between each of them
		float buttonsWidth = dashboardWidth - marginTopBottom * 2;

        // Operator buttons
		float operatorButtonsHeight = The.One.mainCamera.isSquished ? 41 : 51;

        // Places the lowest button's centre 3 units above the bottom edge plus half its height. A
        // magnified height of 320 with 51-unit buttons gives -320 + 3 + 25 = -292.
        float operatorButtonsBottom = -The.One.mainCamera.screenHeightMagnified + 3 + Mathf.Floor(operatorButtonsHeight / 2.0f);

		multiplyButton.width = subtractButton.width = addButton.width = clearButton.width = fightButton.width = optionButton.width = buttonsWidth;

		// If the scene / dashboard is of an odd width, then move by a half pixel,
		// so the buttons and text will fit perfectly on the 1px 50% grids
		if (buttonsWidth % 2 != 0) {
			optionButton.uiButton.offset = new Vector3(0.5f, optionButton.uiButton.offset.y, 0);
			fightButton.uiButton.offset = new Vector3(0.5f, fightButton.uiButton.offset.y, 0);
			clearButton.uiButton.offset = new Vector3(0.5f, clearButton.uiButton.offset.y, 0);
			
			addButton.uiButton.offset = new Vector3(0.5f, addButton.uiButton.offset.y, 0);
			addButton.uiButtonSelected.offset = new Vector3(0.5f, addButton.uiButtonSelected.offset.y, 0);
			subtractButton.uiButton.offset = new Vector3(0.5f, subtractButton.uiButton.offset.y, 0);
			subtractButton.uiButtonSelected.offset = new Vector3(0.5f, subtractButton.uiButtonSelected.offset.y, 0);
			multiplyButton.uiButton.offset = new Vector3(0.5f, multiplyButton.uiButton.offset.y, 0);
			multiplyButton.uiButtonSelected.offset = new Vector3(0.5f, multiplyButton.uiButtonSelected.offset.y, 0);
		}

        // Subtract, Multiply, Add
        multiplyButton.height = subtractButton.height = addButton.height = operatorButtonsHeight;
        int operatorRow = 0;
        // Each row rises by one button height plus the margin. With the numbers above, multiply
        // sits at -292, subtract at -239 and add at -186, and x = -2 - ceil(57/2) = -31 centres
        // them in the column.
        multiplyButton.transform.localPosition = new Vector3(-marginTopBottom - Mathf.Ceil(buttonsWidth / 2), operatorButtonsBottom + marginTopBottom * operatorRow + operatorButtonsHeight * operatorRow, -20);
        operatorRow++;
        subtractButton.transform.localPosition = new Vector3(-marginTopBottom - Mathf.Ceil(buttonsWidth / 2), operatorButtonsBottom + marginTopBottom * operatorRow + operatorButtonsHeight * operatorRow, -20);
        operatorRow++;
        addButton.transform.localPosition = new Vector3(-marginTopBottom - Mathf.Ceil(buttonsWidth / 2), operatorButtonsBottom + marginTopBottom * operatorRow + operatorButtonsHeight * operatorRow, -20);

        // Options button
        optionButton.transform.localPosition = new Vector3(-marginTopBottom - Mathf.Ceil(buttonsWidth / 2), -marginTopBottom - Mathf.Floor(optionButton.height / 2), -10);
        // A squished screen swaps in the mini score box and places it 22 units below the options
        // button.
        if (The.One.mainCamera.isSquished) {
            scoreBox.gameObject.SetActive(false);
            scoreBoxMini.gameObject.SetActive(true);
            scoreBoxMini.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, optionButton.transform.localPosition.y - 22.0f, scoreBoxMini.transform.localPosition.z);
        }
        else {
            scoreBoxMini.gameObject.SetActive(false);
            scoreBox.gameObject.SetActive(true);
        }


        // Calculate clear & fight buttons stacked in the middle between score and operator buttons.

        float availableSpaceTop = scoreBoxMini.transform.position.y - (scoreBoxMini.height + 1f)/2.0f - marginTopBottom;
        float availableSpaceBot = addButton.transform.position.y + (addButton.height + 1f)/2.0f + marginTopBottom;
        // The free span is split between the two buttons after a 2-unit gap. For example, a span
        // of 100 gives ceil(98/2) = 49 each.
        float fightOrClearHeight = Mathf.Ceil((availableSpaceTop - availableSpaceBot - 2) / 2);

		// Fight and Clear buttons
        clearButton.height = fightOrClearHeight;
        // Clear is stacked directly above add and fight directly above clear, each separated by
        // the margin. Both take their z from fightButton's existing position.
        clearButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, Mathf.Ceil(addButton.transform.localPosition.y + (addButton.height / 2) + marginTopBottom + (clearButton.height / 2)), fightButton.transform.localPosition.z);
        
        fightButton.height = fightOrClearHeight;
        fightButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, Mathf.Ceil(clearButton.transform.localPosition.y + (clearButton.height / 2) + marginTopBottom + (fightButton.height / 2)), fightButton.transform.localPosition.z);

		// This is the vertical counterpart of the earlier half-pixel shift. It keeps offset.x, so
		// a horizontal 0.5 set earlier survives.
		if (fightButton.height % 2 != 0) {
			fightButton.uiButton.offset = new Vector2(fightButton.uiButton.offset.x, 0.5f);
		}
		if (clearButton.height % 2 != 0) {
			clearButton.uiButton.offset = new Vector2(clearButton.uiButton.offset.x, 0.5f);
		}

		// Show the buttons
		optionButton.AnimateAppear ();
		fightButton.AnimateAppear ();
		clearButton.AnimateAppear ();
		
		addButton.AnimateAppear ();
		subtractButton.AnimateAppear ();
		multiplyButton.AnimateAppear ();
		
		// The bottom and top dashboards are laid out from here, after this column, so calling
		// InitLayout on this component lays out all three.
		dashboardBottom.InitLayout ();
		
		dashboardTop.InitLayout ();
	}
	#endregion
}
