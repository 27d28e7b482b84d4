/*
 * Sizes and positions the deck editor's widgets from the magnified screen dimensions of
 * The.One.mainCamera. InitLayout stacks three bands: the library panel pinned to the top edge, the
 * deck panel pinned to the bottom edge, and the glass pane filling the gap between them. The glass
 * pane's size then drives the sort button, the Save, Load, Exit and number editor buttons, the
 * stats panel and the glare strips. Later steps read sizes and positions written by earlier ones,
 * so the order of its sections matters.
 */
using UnityEngine;

public class DeckEditorLayout : MonoBehaviour
{
	//###
	//### CONSTANTS ###
	//###
	public const float cardListMinHeight 								= 95.0f;
	
	//###
	//### PUBLIC STUFF ###
	//###
	public GameObject				 									LibraryAnchorGO;	//1
	public BTButton 													LibraryBackground;	//2
	public BTButton 													LibraryBorder; 		//3
	/// <summary>
	/// Side strips of the library border: InitLayout makes them 20 shorter than the border and sets
	/// them 10 below its top.
	/// </summary>
	public PackedSprite													LibraryBorderLeft;
	public PackedSprite													LibraryBorderRight;	
	public BTButton 													LibraryHeader;		//4
	public SpriteText													LibraryLoadingLabel;//5
	public UIScrollList 												LibraryScrollList;	//6
	public UIScrollList                                                 NumeralLibraryScrollList;
	public UISlider 													LibrarySlider; 		//7
	public BTButton 													LibrarySliderBackground;
	public GameObject													GlassAnchorGO;
	public BTButton														GlassBorder;
	public PackedSprite													GlassPane;
	public GameObject													GlareTemplateGO;
	public BTButton														SortButton;
	public SpriteText													SortButtonLabel;
	public SpriteText													SortButtonLabelMini;
	public PackedSprite													SortArrowUp;
	public PackedSprite													SortArrowDown;
	public SpriteText													DutySortLabel;
	public SpriteText													DutySortLabelMini;
	public SpriteText													TypeSortLabel;
	public SpriteText													TypeSortLabelMini;
	public SpriteText													AbcSortLabel;
	public SpriteText													AbcSortLabelMini;
	public SpriteText													CostSortLabel;
	public SpriteText													CostSortLabelMini;
	public SpriteText													HelpLabel;
	public SpriteText													NumberEditorHelpLabel;
	public GameObject													MainButtonsAnchor;
	public BTButton														SaveButton;
	public BTButton														LoadButton;
	public BTButton														ExitButton;
	public BTButton														NumberEditorButton;
    public BTButton                                                     BackToDeckEditorButton;
	public PackedSprite													StatsPanel;
	public PackedSprite													StatsPanelHighlight;
    public PackedSprite                                                 StatsIcons;
	public GameObject													DeckAnchorGO; 		//8
	public BTButton 													Deck1Background; 	//9
	public BTButton 													Deck2Background; 	//10
	public BTButton 													Deck3Background; 	//11
	public BTButton 													DeckBorder; 		//12
	public PackedSprite													DeckBorderLeft;
	public PackedSprite													DeckBorderRight;
	public BTButton 													DeckHeader; 		//13
	public SpriteText													DeckLoadingLabel;	//14
	public UIScrollList 												DeckScrollList;		//15
	public UIScrollList                                                 NumeralDeckScrollList;
	public SpriteText 													DeckNameLabel; 		//16
	public SpriteText													DeckNameLabelMini;	//16a
	public SpriteText 													DeckNameLabelShadow; 
	public SpriteText													DeckNameLabelShadowMini;
	public UISlider 													DeckSlider; 		//17
	public BTButton 													DeckSliderBackground;

    /// <summary>
    /// InitLayout hides the locked sprite, while the two templates stay active and are passed to
    /// Util.MoveOffScreen.
    /// </summary>
    public PackedSprite                                                 lockedNumbersSprite;
    public GameObject                                                   numeralScrollListItemTemplateGO;
    public GameObject                                                   numeralCardTemplateGO;
    
	public UIButton 													overviewOverlay; 	//18
	public UIButton 													popupOverlay; 		//20
		
	//###
	//### METHODS ###
	//###
	public void InitLayout()
	{
		// Both overlays are switched on for the whole layout pass and off again at its end, so
		// they finish hidden whatever their scene state was.
		overviewOverlay.gameObject.SetActive(true);	//20
		popupOverlay.gameObject.SetActive(true);	//20

		//###
		//### Library BACKGROUND ###
		//###
		LibraryBorder.width = The.One.mainCamera.screenWidthMagnified;
		// Each panel takes this fixed fraction of the magnified screen height, rounded: a height
		// of 640 gives 253.33, which rounds to 253.
		LibraryBorder.height = Mathf.Round(0.39583334f * The.One.mainCamera.screenHeightMagnified);
		// Making the strips 20 shorter and starting them 10 down leaves 10 free at each end. The
		// right strip sits at the full screen width from the anchor.
		LibraryBorderLeft.height = LibraryBorder.height - 20.0f;
		LibraryBorderLeft.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
		LibraryBorderRight.height = LibraryBorder.height - 20.0f;
		LibraryBorderRight.transform.localPosition = new Vector3(The.One.mainCamera.screenWidthMagnified, -10.0f, 0.0f);
	    // The screen is centred on the origin, so this puts the anchor 4 in from the top-left
	    // corner: with a half height of 320 it lands at y 316.
	    LibraryAnchorGO.transform.position = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified + 4,
	                                                      The.One.mainCamera.screenHalfHeightMagnified - 4,
	                                                      LibraryAnchorGO.transform.position.z);

		// The header leaves 4 on each side, matching the anchor inset, and both slider pieces are
		// 51 narrower than the header.
		LibraryHeader.width = The.One.mainCamera.screenWidthMagnified - 8.0f;
		LibrarySlider.width = LibraryHeader.width - 51.0f;
		LibrarySliderBackground.width = LibraryHeader.width - 51.0f;
		LibraryBackground.width = LibraryHeader.width;
		// The background fills the border height left under the header, less 8.
		LibraryBackground.height = LibraryBorder.height - LibraryHeader.height - 8.0f;
		LibraryScrollList.viewableArea = new Vector2(LibraryBackground.width, The.One.mainCamera.cardHeight + 8f);
		// The list goes to the background's position moved right by half its width and down by
		// half its height, each rounded up. Its viewable area is one card height plus 8 tall.
		LibraryScrollList.transform.position = new Vector3(LibraryBackground.transform.position.x + Mathf.Ceil(LibraryBackground.width / 2f), LibraryBackground.transform.position.y - Mathf.Ceil(LibraryBackground.height / 2f), LibraryScrollList.transform.position.z);
		//###
		//### Loaded Deck / Deck 2 / Deck 3 BACKGROUND ###
		//### Deck Background 2, 3 is not supported
		//###
		DeckBorder.width = The.One.mainCamera.screenWidthMagnified;
		DeckBorder.height = Mathf.Round(0.39583334f * The.One.mainCamera.screenHeightMagnified);
		DeckBorderLeft.height = DeckBorder.height - 20.0f;
		DeckBorderLeft.transform.localPosition = new Vector3(0.0f, -10.0f, 0.0f);
		DeckBorderRight.height = DeckBorder.height - 20.0f;
		DeckBorderRight.transform.localPosition = new Vector3(The.One.mainCamera.screenWidthMagnified, -10.0f, 0.0f);
		// The y is the bottom edge minus 4 plus the border height: with half height 320 and a
		// border of 253, that is -320 - 4 + 253 = -71.
		DeckAnchorGO.transform.position = new Vector3(	-The.One.mainCamera.screenHalfWidthMagnified + 4,
														-The.One.mainCamera.screenHalfHeightMagnified - 4 + DeckBorder.height,
														DeckAnchorGO.transform.position.z);
		
		DeckHeader.width = The.One.mainCamera.screenWidthMagnified - 8.0f;
		DeckSlider.width = DeckHeader.width - 51.0f;
		DeckSliderBackground.width = DeckHeader.width - 51.0f;
		Deck1Background.width = DeckHeader.width;
		Deck1Background.height = DeckBorder.height - DeckHeader.height - 8.0f;
		Deck2Background.width = DeckHeader.width;
		Deck2Background.height = DeckBorder.height - DeckHeader.height - 8.0f;
		Deck3Background.width = DeckHeader.width;
		Deck3Background.height = DeckBorder.height - DeckHeader.height - 8.0f;
		DeckScrollList.viewableArea = new Vector2(Deck1Background.width, The.One.mainCamera.cardHeight + 8f);
		// The deck list is centred on Deck1Background only.
		DeckScrollList.transform.position = new Vector3(Deck1Background.transform.position.x + Mathf.Ceil(Deck1Background.width / 2f), Deck1Background.transform.position.y - Mathf.Ceil(Deck1Background.height / 2f), DeckScrollList.transform.position.z);
		
		
		//###
		//### GLASS BACKGROUND ###
		//###
		GlassAnchorGO.transform.position = new Vector3(	-The.One.mainCamera.screenHalfWidthMagnified + 3,
														LibraryAnchorGO.transform.position.y + 2 - LibraryBorder.height,
														GlassAnchorGO.transform.position.z);
		
		GlassBorder.width = The.One.mainCamera.screenWidthMagnified;
		// The glass anchor sits 2 above the library border's bottom, and the glass spans down to
		// the deck anchor. With the numbers above, that is 316 + 2 - 253 = 65, and 65 - (-71) =
		// 136.
		GlassBorder.height = GlassAnchorGO.transform.position.y - DeckAnchorGO.transform.position.y;
		// The pane is inset 3 on every side, so a border 136 high gives a pane 130 high.
		GlassPane.width = GlassBorder.width - 6.0f;
		GlassPane.height = GlassBorder.height - 6.0f;
        
        // The height is negated so the rect extends downward from the pane's position.
        The.One.starfield.spaceWindowRect = new Rect(GlassPane.transform.position.x, 
                                                     GlassPane.transform.position.y, 
                                                     GlassPane.width, 
                                                     GlassPane.height * -1);
		
		//###
		//### SortButton stuff ###
		//### adjust SortButton height to fit size of GlassPane
		//### arrows follow GlassPane height
		//###
		
		SortButton.transform.localPosition = new Vector3(SortButton.transform.localPosition.x, -Mathf.Ceil(GlassPane.height / 2f), SortButton.transform.localPosition.z);
		// The arrows sit 5 inside the pane's top and bottom edges, and the button fills the gap
		// between them minus 8. A pane 130 high puts them 120 apart, giving a height of 112.
		SortArrowUp.transform.position = new Vector3(SortArrowUp.transform.position.x, GlassPane.transform.position.y - 5f, SortArrowUp.transform.position.z);
		SortArrowDown.transform.position = new Vector3(SortArrowDown.transform.position.x, GlassPane.transform.position.y - GlassPane.height + 5f, SortArrowDown.transform.position.z);
		SortButton.height = SortArrowUp.transform.position.y - SortArrowDown.transform.position.y - 8f;
		
		//###
		//### Buttons ###
		//###
		//### Save, Load, Exit are stacked; half sizes round up and half sizes round down
		//### Numbers is packed by itself against the top edge
		//###
		
		float halfSize = Mathf.Ceil((GlassPane.height - 8f) / 2f);
		
		// halfSize is half the pane height less 8, rounded up, so 130 gives 61. All four main
		// buttons share it.
		SaveButton.height = halfSize;
		LoadButton.height = halfSize;
		ExitButton.height = halfSize;
		NumberEditorButton.height = halfSize;
		
		// Only an even halfSize resets the y and z of each button offset to zero, keeping x. An
		// odd value such as 61 leaves the offsets as set in the scene.
		if (halfSize % 2 == 0)
		{
			SaveButton.offset = new Vector3(SaveButton.offset.x, 0, 0);
			LoadButton.offset = new Vector3(LoadButton.offset.x, 0, 0);
			ExitButton.offset = new Vector3(ExitButton.offset.x, 0, 0);
			NumberEditorButton.offset = new Vector3(NumberEditorButton.offset.x, 0, 0);
		}
		
		// With halfSize 61, saveY is 2 + 31 = 33 above the pane's bottom edge, and Save, Load and
		// Exit all share this y.
		float saveY = GlassPane.UnclippedBottomRight.y + 2f + Mathf.Ceil(halfSize / 2f);
		
		SaveButton.transform.localPosition = new Vector3(SaveButton.transform.localPosition.x, saveY,		SaveButton.transform.localPosition.z);
		LoadButton.transform.localPosition = new Vector3(LoadButton.transform.localPosition.x, saveY,		LoadButton.transform.localPosition.z);
		ExitButton.transform.localPosition = new Vector3(ExitButton.transform.localPosition.x, saveY, 		ExitButton.transform.localPosition.z);
		// The number editor button mirrors this from the pane's top edge: 2 plus half its height,
		// rounded up, below it.
		NumberEditorButton.transform.localPosition = new Vector3(NumberEditorButton.transform.localPosition.x, GlassPane.UnclippedTopLeft.y - 2f - Mathf.Ceil(halfSize / 2f), NumberEditorButton.transform.localPosition.z);

        // The number editor's help label, lock sprite and back button all start hidden here.
        NumberEditorHelpLabel.gameObject.SetActive(false);
        lockedNumbersSprite.gameObject.SetActive(false);
        BackToDeckEditorButton.gameObject.SetActive(false);

        Util.MoveOffScreen(numeralCardTemplateGO);
        Util.MoveOffScreen(numeralScrollListItemTemplateGO);

		//###
		//### Stats Panel ###
		//###
		StatsPanel.height = GlassPane.height;
		StatsPanelHighlight.height = GlassPane.height;
		// Right-aligns the stats panel inside the pane by putting its x at the pane width minus
		// its own width.
		StatsPanel.transform.localPosition = new Vector3(GlassPane.width - StatsPanel.width, StatsPanel.transform.localPosition.y, StatsPanel.transform.localPosition.z);
		
		//###
		//### Button Offsets ###
		//###
		//### Most buttons besides Save, Load, Exit, Numbers, Add Card, and Ability Help
		//### are centered in the panel explictly w/o reference to where the text label is
		//### That means the MainButtonsAnchor is centered before any buttons are centered
		//### To realign the text, we need to offset MainButtonsAnchor, and adjust symbols on the
		//### buttons accordingly
		//###
		float offset = -Mathf.Ceil(StatsPanel.width / 2f) - 1f; // not sure why I am oversizing it to the left by 1
		
		// Adds the right edge of whichever COST label is active in the hierarchy, full or mini:
		// its x plus the rendered width of COST, rounded up. With stats width 100, label x 20 and
		// text width 40, the offset is -51 + 60 = 9.
		if (CostSortLabel.gameObject.activeInHierarchy)
		{
			offset += Mathf.Ceil(CostSortLabel.transform.localPosition.x + CostSortLabel.GetWidth("COST"));
		}
		else
		{
			offset += Mathf.Ceil(CostSortLabelMini.transform.localPosition.x + CostSortLabelMini.GetWidth("COST"));
		}
		
		// The anchor lands at half the pane width, rounded up, plus that offset, so a pane 300
		// wide gives 150 + 9 = 159.
		MainButtonsAnchor.transform.localPosition = new Vector3(Mathf.Ceil(GlassPane.width / 2f) + offset, MainButtonsAnchor.transform.localPosition.y, MainButtonsAnchor.transform.localPosition.z);

		//###
		//### OVERLAYS ###
		//###
		//### Overlay1 extends over the whole screen
		overviewOverlay.width  = The.One.mainCamera.screenWidthMagnified + 20.0f;
		// Together with the width above, each overlay exceeds the magnified screen by 20 on both
		// axes.
		overviewOverlay.height = The.One.mainCamera.screenHeightMagnified + 20.0f;
		
		//###
		//### Overlay2 matches Overlay1 initial size
		//### 
		popupOverlay.width  = The.One.mainCamera.screenWidthMagnified + 20.0f;
		popupOverlay.height = The.One.mainCamera.screenHeightMagnified + 20.0f;
        
        // UpdateCamera runs only after the sizes above are final, and only on the elements listed.
        // The side strips, sliders, glass pane and stats panel do not get it.
        LibraryBorder.UpdateCamera();
        LibraryHeader.UpdateCamera();
        LibrarySliderBackground.UpdateCamera();
        LibraryBackground.UpdateCamera();
        GlassBorder.UpdateCamera();
        SortButton.UpdateCamera();
        SaveButton.UpdateCamera();
        LoadButton.UpdateCamera();
        ExitButton.UpdateCamera();
        NumberEditorButton.UpdateCamera();
        StatsPanelHighlight.UpdateCamera();
		DeckBorder.UpdateCamera();
		DeckHeader.UpdateCamera();
		DeckSliderBackground.UpdateCamera();
		Deck1Background.UpdateCamera();
		Deck2Background.UpdateCamera();
		Deck3Background.UpdateCamera();
        overviewOverlay.UpdateCamera();
		popupOverlay.UpdateCamera();

		//###
		//### Glare ###
		//###
		//### full width, and height = width of GlassPane
		for (int i = 0; i < GlassPane.height; ++i)
		{
			// One glare clone is made per unit of pane height, so a pane 130 high gives clones for
			// i from 0 to 129. They are cloned while the template is still active, so they stay
			// active after it is switched off.
			GameObject glareGO = Instantiate(GlareTemplateGO) as GameObject;
			glareGO.transform.parent = GlareTemplateGO.transform.parent;
			// World x steps one unit right per clone, starting at minus half the height (rounded
			// up) minus a fifth of the width (rounded). With a 130 by 300 pane the first clone is
			// at -65 - 60 = -125.
			glareGO.transform.position = new Vector3(i - Mathf.Ceil(GlassPane.height / 2f) - Mathf.Round(GlassPane.width / 5f), GlareTemplateGO.transform.position.y, GlareTemplateGO.transform.position.z);
			// Local y then steps one unit down per clone while keeping the x just set, so the
			// clones form a diagonal band.
			glareGO.transform.localPosition = new Vector3(glareGO.transform.localPosition.x, 0 - i, glareGO.transform.localPosition.z);
		}

		GlareTemplateGO.SetActive(false);
		popupOverlay.gameObject.SetActive(false);
		overviewOverlay.gameObject.SetActive(false);
	}
}
