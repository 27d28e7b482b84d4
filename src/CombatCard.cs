/*
 * Builds and drives one on-screen combat card: it lays out the card's sprites and labels from a
 * Card and reacts to taps on the card's button. Configure picks the size, works out the surplus XP
 * value, adds the card to the shared gameMgr.allCombatCards list and then calls Redraw. Redraw
 * first hides every optional part and destroys the old cost digits and portrait, then turns back
 * on only the parts for the card's role or surplus state, using narrower or shorter variants on
 * small cards. InputDelegate, which Awake registers on the button, handles press, tap and
 * long-press input in deck-editor mode and in battle. Recycle hands the object back to the combat
 * card pool, and the skull blink methods borrow a skull sprite from its own pool and later return
 * it.
 */
using UnityEngine;
using System.Collections;

public class CombatCard : MonoBehaviour
{
	public const float minWidth = 61;
	public const float minHeight = 65;
	/// <summary>
	/// Longest gap in seconds, measured with ptr.activeTime, between two presses for the second
	/// press to open the expanded card.
	/// </summary>
	private const float DOUBLE_TAP_THRESHOLD = 0.5f;
	/// <summary>
	/// In deck-editor mode, a TAP that comes sooner than this after the last press goes to the deck
	/// editor, and a pointer held this long or longer opens the card detail view.
	/// </summary>
	private const float LONG_TAP_THRESHOLD = 0.7f;

	/// <summary>
	/// Sets the card's input area; Redraw resizes it to width and height, and Awake routes its
	/// input to InputDelegate.
	/// </summary>
	public UIButton button;
	public PackedSprite portraitSprite;
	public PackedSprite nameBorderSprite;
	public PackedSprite nameFieldSprite;
	public PackedSprite statsBorderSprite;
	public PackedSprite statsFieldSprite;
	public BTButton offensiveCostFieldSprite;
	public BTButton offensiveBackgroundSprite;
	public BTButton structureCostFieldSprite;
	public BTButton structureBackgroundSprite;
	/// <summary>
	/// Parent for the digit sprites made from the cost; Redraw destroys all its children before it
	/// builds new ones and moves the anchor so the digits sit centred in the cost field.
	/// </summary>
	public GameObject costAnchorGO;
	public BTButton pushCostFieldSprite;
	public BTButton pushBackgroundSprite;
	public BTButton tacticCostFieldSprite;
	/// <summary>
	/// These two strips are shown only on tactic cards that are squished or short.
	/// </summary>
	public PackedSprite tacticCostPixelBlack;
	public PackedSprite tacticCostPixelPurple;
	public BTButton tacticBackgroundSprite;
	public PackedSprite tacticDescriptionFieldSprite;
	public BTButton surplusXpFieldSprite;
	public BTButton surplusBackgroundSprite;
	public PackedSprite surplusNameFieldSprite;
	public PackedSprite hpLabelSprite;
	public PackedSprite abilityIconSprite1;
	public PackedSprite abilityIconSprite2;
	/// <summary>
	/// Most labels come in pairs, and Redraw turns on the Squished one for small cards and the
	/// plain one otherwise.
	/// </summary>
	public SpriteText surplusXpLabel;
	public SpriteText cardNameLabel;
	public SpriteText tacticDescriptionLabel;
	public SpriteText apValueLabel;
	public SpriteText hpValueLabel;
	public SpriteText surplusXpLabelSquished;
	public SpriteText cardNameLabelSquished;
	public SpriteText tacticDescriptionLabelSquished;
	public SpriteText apValueLabelSquished;
	public SpriteText hpValueLabelSquished;

	private bool _tapEnabled;
	private bool _doubleTapEnabled;
	/// <summary>
	/// Holds the activeTime of the last battle-mode PRESS, whether or not that press did anything.
	/// </summary>
	private float _lastClickTime;
	/// <summary>
	/// Holds the Time.time of the last press or sideways drag in deck-editor mode and is the start
	/// of the long-press timer.
	/// </summary>
	private float _mouseDownTime;

	public float width{get;set;}
	public float height{get;set;}
	public Card card{get;set;}
	/// <summary>
	/// Holds the skull borrowed from cardSkullPool while it blinks, and is null otherwise.
	/// </summary>
	public GameObject skullGO{get;set;}
	public bool isAnimating{get;set;}
	public bool tapEnabled
	{
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}
	public bool doubleTapEnabled
	{
		get { return _doubleTapEnabled; }
		set { _doubleTapEnabled = value; }
	}
	/// <summary>
	/// Configure resets this to false; when it is true, InputDelegate uses deck-editor handling in
	/// place of battle handling.
	/// </summary>
	public bool deckEditor{get;set;}
	public bool isSurplus{get;set;}
	/// <summary>
	/// XP shown on a surplus card; Configure sets it from the card's rarity and sets it to 0 for
	/// normal cards.
	/// </summary>
	public int surplusValue{get;set;}


	/// <summary>
	/// Runs when the object is created, so a fresh card accepts single taps and double taps before
	/// it has been configured.
	/// </summary>
	public void Awake()
	{
		tapEnabled = true;
		doubleTapEnabled = true;
		button.SetInputDelegate(InputDelegate);
	}


	/// <summary>
	/// Looks up the Card by name through csvMgr.GetCard and forwards it and the other arguments to
	/// the Card overload.
	/// </summary>
	public void Configure(string cardName, bool isSurplus = false, float overrideWidth = 0, float overrideHeight = 0)
	{
		Configure(The.One.csvMgr.GetCard(cardName), isSurplus, overrideWidth, overrideHeight);
	}

	public void Configure(Card inCard, bool isSurplus = false, float overrideWidth = 0, float overrideHeight = 0)
	{
		// A zero override means the camera's default card size is used; for example, overrideWidth
		// 0 takes mainCamera.cardWidth.
		width		= overrideWidth		!= 0 ? overrideWidth	: The.One.mainCamera.cardWidth;
		height		= overrideHeight	!= 0 ? overrideHeight	: The.One.mainCamera.cardHeight;
		deckEditor	= false;
		card		= inCard;
		this.isSurplus = isSurplus;

		if(this.isSurplus)
		{
			// Common gives 100 XP, Rare 500 and SuperRare 5000; any other rarity leaves
			// surplusValue as it was.
			switch(card.rarity)
			{
			case CardRarity.Common:
				surplusValue = 100;
				break;
			case CardRarity.Rare:
				surplusValue = 500;
				break;
			case CardRarity.SuperRare:
				surplusValue = 5000;
				break;
			default:
				break;
			}
		}
		else
		{
			surplusValue = 0;
		}

		// Recycle removes the card from this shared list.
		The.One.gameMgr.allCombatCards.Add(this);
		
		Redraw();
	}

	/// <summary>
	/// When card is null, no layout is done, but UpdateZ is still broadcast at the end.
	/// </summary>
	public void Redraw()
	{
		if(card != null)
		{
			button.width = width;
			button.height = height;
			button.UpdateCamera();

			// Example: a 61 by 65 card, the minWidth and minHeight constants, is both squished (61
			// < 75) and short (65 < 78).
			bool squished	= width < 75;
			bool isShort	= height < 78;

			// Everything is hidden first so that a card redrawn with a new role or surplus state
			// keeps no parts from its last layout.
			nameBorderSprite.gameObject.SetActive(false);
			nameFieldSprite.gameObject.SetActive(false);
			cardNameLabel.gameObject.SetActive(false);
			cardNameLabelSquished.gameObject.SetActive(false);
			statsBorderSprite.gameObject.SetActive(false);
			statsFieldSprite.gameObject.SetActive(false);
			apValueLabel.gameObject.SetActive(false);
			apValueLabelSquished.gameObject.SetActive(false);
			hpValueLabel.gameObject.SetActive(false);
			hpValueLabelSquished.gameObject.SetActive(false);
			abilityIconSprite1.gameObject.SetActive(false);
			abilityIconSprite2.gameObject.SetActive(false);
			offensiveBackgroundSprite.gameObject.SetActive(false);
			offensiveCostFieldSprite.gameObject.SetActive(false);
			structureBackgroundSprite.gameObject.SetActive(false);
			structureCostFieldSprite.gameObject.SetActive(false);
			pushBackgroundSprite.gameObject.SetActive(false);
			pushCostFieldSprite.gameObject.SetActive(false);
			tacticBackgroundSprite.gameObject.SetActive(false);
			tacticCostFieldSprite.gameObject.SetActive(false);
			tacticCostPixelBlack.gameObject.SetActive(false);
			tacticCostPixelPurple.gameObject.SetActive(false);
			tacticDescriptionFieldSprite.gameObject.SetActive(false);
			tacticDescriptionLabel.gameObject.SetActive(false);
			tacticDescriptionLabelSquished.gameObject.SetActive(false);
			surplusBackgroundSprite.gameObject.SetActive(false);
			surplusXpFieldSprite.gameObject.SetActive(false);
			surplusNameFieldSprite.gameObject.SetActive(false);
			surplusXpLabel.gameObject.SetActive(false);
			surplusXpLabelSquished.gameObject.SetActive(false);

			// The loop runs from the last child down, so each index it reads still points to a
			// child while it destroys them.
			for(int childIndex = costAnchorGO.transform.childCount - 1; childIndex >= 0; childIndex--)
			{
				Destroy(costAnchorGO.transform.GetChild(childIndex).gameObject);
			}

			if(!isSurplus)
			{
				// Picks the cost field whose colour matches the card's role.
				BTButton costFieldSprite = null;
				switch(card.role)
				{
				case CardRole.Offensive:
					costFieldSprite = offensiveCostFieldSprite;
					break;
				case CardRole.Push:
					costFieldSprite = pushCostFieldSprite;
					break;
				case CardRole.Tactic:
					costFieldSprite = tacticCostFieldSprite;
					break;
				case CardRole.Structure:
					costFieldSprite = structureCostFieldSprite;
					break;
				default:
					break;
				}
				costFieldSprite.gameObject.SetActive(true);
				// Example: a width of 80 gives a 41-wide field for a tactic card and a 40-wide
				// field for the other roles.
				costFieldSprite.width = card.role == CardRole.Tactic ? width - 39 : width - 40;
				costFieldSprite.height = isShort ? (card.role == CardRole.Tactic ? 36 : 37) : 41;
				costFieldSprite.UpdateCamera();

				string costString = card.cost.ToString();
				float xOffset = 0;
				// Makes one sprite for each character of the cost, using a number prefab in the
				// role's colour folder and taking characters off the front of the string one at a
				// time.
				while(costString.Length > 0)
				{
					string path = "Prefabs/Fonts/Numbers/";
					switch(card.role)
					{
					case CardRole.Offensive:
						path += "Red/";
						break;
					case CardRole.Push:
						path += "Green/";
						break;
					case CardRole.Tactic:
						path += "Purple/";
						break;
					case CardRole.Structure:
						path += "Cyan/";
						break;
					default:
						break;
					}
					string digit = costString.Substring(0, 1);
					// A minus sign has its own prefab named "neg".
					if(digit == "-")
					{
						digit = "neg";
					}
					// Example: an Offensive card with cost 12 loads "Prefabs/Fonts/Numbers/Red/1"
					// and then ".../Red/2".
					GameObject digitGO = (GameObject)Instantiate(Resources.Load(path + digit));
					digitGO.transform.parent = costAnchorGO.transform;
					// The neg sprite sits 8 units lower than the digits.
					float yOffset = digit == "neg" ? -8 : 0;
					digitGO.transform.localPosition = new Vector3(xOffset, yOffset, 0);
					// Moves the next digit along by this sprite's width plus a 1-unit gap.
					xOffset += 1 + digitGO.GetComponent<PackedSprite>().width;
					if(costString.Length > 1)
					{
						costString = costString.Substring(1);
					}
					else
					{
						costString = string.Empty;
					}
				}

				// Takes off the trailing gap. Example: two digits 7 wide give xOffset 16, so
				// costWidth is 15. In a 40-wide field 34 units are free, so the digits are centred
				// at Mathf.Round(20 - 7.5) = 12, since Mathf.Round sends .5 to the even number. If
				// the digits don't fit, they start at x 4 instead.
				float costWidth = xOffset - 1;
				float availableWidth = costFieldSprite.width - 6;
				if(availableWidth - costWidth < 0)
				{
					costAnchorGO.transform.localPosition = new Vector3(4, -10, -5);
				}
				else
				{
					costAnchorGO.transform.localPosition = new Vector3(Mathf.Round(costFieldSprite.width/2 - costWidth/2), -10, -5);
				}
			}

			if(portraitSprite != null)
			{
				// The field is cleared before Destroy so that portraitSprite never points to the
				// portrait being removed.
				GameObject oldPortraitGO = portraitSprite.gameObject;
				portraitSprite = null;
				Destroy(oldPortraitGO);
			}

			string portraitName = card.cardName;
			if(card.role == CardRole.Tactic)
			{
				// Tactic portraits live under "Tactics/", and "!" and "'" are taken out of the
				// name; for example, "Go!" becomes "Tactics/Go".
				portraitName = "Tactics/" + portraitName.Replace("!", string.Empty).Replace("'", string.Empty);
			}
			Object portraitResource = Resources.Load("Prefabs/CardPortraits/" + portraitName);
			// If no prefab is found, a warning is logged and portraitSprite stays null.
			if(portraitResource != null)
			{
				GameObject portraitGO = (GameObject)Instantiate(portraitResource);
				portraitGO.transform.parent = transform;
				// The x offset matches the cost field width for that layout: width - 39 for tactic
				// and surplus cards, width - 40 for the others.
				if(isSurplus || card.role == CardRole.Tactic)
				{
					portraitGO.transform.localPosition = new Vector3(width - 39, -36, -2);
				}
				else
				{
					portraitGO.transform.localPosition = new Vector3(width - 40, -36, -2);
				}
				portraitSprite = portraitGO.GetComponent<PackedSprite>();
			}
			else
			{
				Debug.LogWarning("portrait resource not found for " + portraitName);
			}

			if(!isSurplus)
			{
				// Unit-type roles get a name bar under the portrait and a stats bar at the bottom,
				// each with a border 2 units larger that sits 1 unit up and 1 unit left of its
				// field.
				if(card.role == CardRole.Offensive || card.role == CardRole.Push || card.role == CardRole.Structure)
				{
					nameFieldSprite.gameObject.SetActive(true);
					nameFieldSprite.width = width-2;
					nameFieldSprite.height = isShort ? 13 : 17;
					nameFieldSprite.UpdateCamera();
					float nameFieldY = isShort ? -37 : -44;
					nameFieldSprite.transform.localPosition = new Vector3(1, nameFieldY, -3);

					nameBorderSprite.gameObject.SetActive(true);
					nameBorderSprite.width = width;
					nameBorderSprite.height = nameFieldSprite.height + 2;
					nameBorderSprite.UpdateCamera();
					nameBorderSprite.transform.localPosition = new Vector3(0, nameFieldSprite.transform.localPosition.y+1, -2);

					statsFieldSprite.gameObject.SetActive(true);
					statsFieldSprite.width = width - 2;
					statsFieldSprite.height = 11;
					statsFieldSprite.UpdateCamera();
					// This is measured up from the card's bottom edge; for example, a height of 80
					// puts the stats field at y -65, and a short card 70 high puts it at -56.
					float statsFieldY = isShort ? -height + 14 : -height + 15;
					statsFieldSprite.transform.localPosition = new Vector3(1, statsFieldY, -3);
					
					statsBorderSprite.gameObject.SetActive(true);
					statsBorderSprite.width = width;
					statsBorderSprite.height = statsFieldSprite.height + 2;
					statsBorderSprite.UpdateCamera();
					statsBorderSprite.transform.localPosition = new Vector3(0, statsFieldSprite.transform.localPosition.y+1, -2);

					float hpLabelX = squished ? 19 : 27;
					hpLabelSprite.transform.localPosition = new Vector3(hpLabelX, 0, -1);

					// The AP and HP labels depend only on width, while the name label below also
					// shrinks on short cards.
					if(squished)
					{
						apValueLabelSquished.gameObject.SetActive(true);
						apValueLabelSquished.Text = card.attackPoints.ToString();
						hpValueLabelSquished.gameObject.SetActive(true);
						hpValueLabelSquished.Text = card.healthPoints.ToString();
					}
					else
					{
						apValueLabel.gameObject.SetActive(true);
						apValueLabel.Text = card.attackPoints.ToString();
						hpValueLabel.gameObject.SetActive(true);
						hpValueLabel.Text = card.healthPoints.ToString();
					}

					if(squished || isShort) 
					{
						cardNameLabelSquished.gameObject.SetActive(true);
						cardNameLabelSquished.SetMaxWidth(nameFieldSprite.width - 2);
						cardNameLabelSquished.Text = card.cardName;
						// The label is placed at the centre of the name field and then moved down
						// by an amount set by how many lines it wraps to.
						cardNameLabelSquished.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width/2), 
																					nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height/2), 
																					-4);																  
						if(cardNameLabelSquished.GetDisplayLineCount() == 1)
						{
							cardNameLabelSquished.transform.Translate(new Vector3(0, -3, 0));
						}
						else if(cardNameLabelSquished.GetDisplayLineCount() == 2)
						{
							cardNameLabelSquished.transform.Translate(new Vector3(0, -6, 0));
						}
					}
					else
					{
						cardNameLabel.gameObject.SetActive(true);
						cardNameLabel.SetMaxWidth(nameFieldSprite.width - 2);
						cardNameLabel.Text = card.cardName;
						cardNameLabel.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width/2), 
																			nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height/2), 
																			-4);	
						if(cardNameLabel.GetDisplayLineCount() == 1)
						{
							cardNameLabel.transform.Translate(new Vector3(0, -4, 0));
						}
						else if(cardNameLabel.GetDisplayLineCount() == 2)
						{
							cardNameLabel.transform.Translate(new Vector3(0, -8, 0));
						}
					}
				}
			}

			if(!isSurplus)
			{
				if(card.role == CardRole.Offensive || card.role == CardRole.Push || card.role == CardRole.Structure)
				{
					// The first two abilities are shown as icon animations. ARMOR, SQUAD and
					// TACTICIAN add their stored value to the animation name, as in "ARMOR 2". A
					// missing animation is logged and the icon stays visible.
					if(card.abilityValues.Count >= 1)
					{
						abilityIconSprite1.gameObject.SetActive(true);
						string animName = card.GetAbilityNameAtIndex(0);
						if(animName == "ARMOR" || animName == "SQUAD" || animName == "TACTICIAN")
						{
							animName += " " + card.abilityValues[animName];
						}
						if(abilityIconSprite1.GetAnim(animName) != null)
						{
							abilityIconSprite1.PlayAnim(animName);
						}
						else
						{
							Debug.LogWarning("missing animation for " + animName);
						}
					}

					if(card.abilityValues.Count >= 2)
					{
						abilityIconSprite2.gameObject.SetActive(true);
						string animName = card.GetAbilityNameAtIndex(1);
						if(animName == "ARMOR" || animName == "SQUAD" || animName == "TACTICIAN")
						{
							animName += " " + card.abilityValues[animName];
						}
						if(abilityIconSprite2.GetAnim(animName) != null)
						{
							abilityIconSprite2.PlayAnim(animName);
						}
						else
						{
							Debug.LogWarning("missing animation for " + animName);
						}
					}

					// The icons line up from the right end of the stats field: two icons sit at
					// width - 20 and width - 10, and one icon sits at width - 10.
					if(card.abilityValues.Count == 2)
					{
						abilityIconSprite1.transform.localPosition = new Vector3(statsFieldSprite.width - 20, -1, -1);
						abilityIconSprite2.transform.localPosition = new Vector3(statsFieldSprite.width - 10, -1, -1); 
					}
					else if(card.abilityValues.Count == 1)
					{
						abilityIconSprite1.transform.localPosition = new Vector3(statsFieldSprite.width - 10, -1, -1);
					}
				}
			}

			if(!isSurplus && card.role == CardRole.Offensive)
			{
				offensiveBackgroundSprite.gameObject.SetActive(true);
				offensiveBackgroundSprite.width = width - 3;
				offensiveBackgroundSprite.height = height - 1;
			}

			if(!isSurplus && card.role == CardRole.Push)
			{
				pushBackgroundSprite.gameObject.SetActive(true);
				pushBackgroundSprite.width = width - 3;
				pushBackgroundSprite.height = height - 1;
			}

			if(!isSurplus && card.role == CardRole.Tactic)
			{
				tacticBackgroundSprite.gameObject.SetActive(true);
				tacticBackgroundSprite.width = width - 2;
				tacticBackgroundSprite.height = height - 1;

				nameFieldSprite.gameObject.SetActive(true);
				// The tactic name field starts just under the tactic cost field. Example: a short
				// card with a 36-high cost field puts it at y -36, and a taller card puts it one
				// unit lower.
				float nameFieldY = isShort ? -tacticCostFieldSprite.height : -tacticCostFieldSprite.height - 1;
				nameFieldSprite.transform.localPosition = new Vector3(4, nameFieldY, -2);
				nameFieldSprite.width = width - 6;
				nameFieldSprite.height = isShort ? 13 : 17;
				nameFieldSprite.UpdateCamera();

				tacticDescriptionFieldSprite.gameObject.SetActive(true);
				// The description field starts one unit below the bottom of the name field.
				tacticDescriptionFieldSprite.transform.localPosition = new Vector3(4, nameFieldSprite.transform.localPosition.y - nameFieldSprite.height - 1, -2);
				tacticDescriptionFieldSprite.width = width - 6;
				tacticDescriptionFieldSprite.height = isShort ? 13 : 17;

				if(squished || isShort)
				{
					tacticCostPixelBlack.gameObject.SetActive(true);
					tacticCostPixelPurple.gameObject.SetActive(true);
					tacticCostPixelBlack.width = 2;
					tacticCostPixelBlack.UpdateCamera();
					tacticCostPixelPurple.width = width - 4;
					tacticCostPixelPurple.UpdateCamera();
					// The strips sit at the left edge of the name field, at z 0.6 and 0.4.
					tacticCostPixelBlack.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x - 2, nameFieldSprite.transform.localPosition.y + 1, 0.6f);
					tacticCostPixelPurple.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x - 1, nameFieldSprite.transform.localPosition.y, 0.4f);

					cardNameLabelSquished.gameObject.SetActive(true);
					cardNameLabelSquished.SetMaxWidth(nameFieldSprite.width - 2);
					cardNameLabelSquished.Text = card.cardName;
					cardNameLabelSquished.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width/2), 
																				nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height/2), 
																				-4);
					if(cardNameLabelSquished.GetDisplayLineCount() == 1)
					{
						cardNameLabelSquished.transform.Translate(new Vector3(0, -3, 0));
					}
					else if(cardNameLabelSquished.GetDisplayLineCount() == 2)
					{
						cardNameLabelSquished.transform.Translate(new Vector3(0, -6, 0));
					}

					tacticDescriptionLabelSquished.gameObject.SetActive(true);
					tacticDescriptionLabelSquished.SetMaxWidth(tacticDescriptionFieldSprite.width - 2);
					// The description text comes from the "small_card" column of the card's
					// tacticDict row. Its position uses only the field's size, not the field's own
					// position.
					tacticDescriptionLabelSquished.Text = The.One.csvMgr.tacticDict[card.cardName]["small_card"];
					tacticDescriptionLabelSquished.transform.localPosition = new Vector3(Mathf.Floor(tacticDescriptionFieldSprite.width/2), 
																						 -Mathf.Floor(tacticDescriptionFieldSprite.height/2), 
																						 -4);
					if(tacticDescriptionLabelSquished.GetDisplayLineCount() == 1)
					{
						tacticDescriptionLabelSquished.transform.Translate(new Vector3(0, -3, 0));
					}
					else if(tacticDescriptionLabelSquished.GetDisplayLineCount() == 2)
					{
						tacticDescriptionLabelSquished.transform.Translate(new Vector3(0, -6, 0));
					}
				}
				else
				{
					cardNameLabel.gameObject.SetActive(true);
					cardNameLabel.SetMaxWidth(nameFieldSprite.width - 2);
					cardNameLabel.Text = card.cardName;
					cardNameLabel.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width/2), 
																		nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height/2), 
																		-4);
					if(cardNameLabel.GetDisplayLineCount() == 1)
					{
						cardNameLabel.transform.Translate(new Vector3(0, -4, 0));
					}
					else if(cardNameLabel.GetDisplayLineCount() == 2)
					{
						cardNameLabel.transform.Translate(new Vector3(0, -8, 0));
					}

					tacticDescriptionLabel.gameObject.SetActive(true);
					tacticDescriptionLabel.SetMaxWidth(tacticDescriptionFieldSprite.width - 2);
					tacticDescriptionLabel.Text = The.One.csvMgr.tacticDict[card.cardName]["small_card"];
					tacticDescriptionLabel.transform.localPosition = new Vector3(Mathf.Floor(tacticDescriptionFieldSprite.width/2), 
																				 -Mathf.Floor(tacticDescriptionFieldSprite.height/2), 
																				 -4);
					if(tacticDescriptionLabel.GetDisplayLineCount() == 1)
					{
						tacticDescriptionLabel.transform.Translate(new Vector3(0, -4, 0));
					}
					else if(tacticDescriptionLabel.GetDisplayLineCount() == 2)
					{
						tacticDescriptionLabel.transform.Translate(new Vector3(0, -8, 0));
					}
				}
			}

			if(!isSurplus && card.role == CardRole.Structure)
			{
				structureBackgroundSprite.gameObject.SetActive(true);
				structureBackgroundSprite.width = width - 3;
				structureBackgroundSprite.height = height - 1;
			}

			if(isSurplus)
			{
				surplusXpFieldSprite.gameObject.SetActive(true);
				// The XP field uses the same width - 39 as the surplus portrait offset; its height
				// comes from the sprite and is not set here.
				surplusXpFieldSprite.width = width - 39;
				surplusXpFieldSprite.UpdateCamera();

				surplusBackgroundSprite.gameObject.SetActive(true);
				surplusBackgroundSprite.width = width - 2;
				surplusBackgroundSprite.height = height - 1;

				surplusNameFieldSprite.gameObject.SetActive(true);
				surplusNameFieldSprite.width = width - 10;
				// The name field fills the height left under the XP field; for example, a card 80
				// high with a 30-high XP field gets 80 - 30 - 6 = 44.
				surplusNameFieldSprite.height = height - surplusXpFieldSprite.height - 6;
				surplusNameFieldSprite.UpdateCamera();
				surplusNameFieldSprite.transform.localPosition = new Vector3(5, -surplusXpFieldSprite.height - 2, -3);

				nameBorderSprite.gameObject.SetActive(true);
				nameBorderSprite.width = surplusNameFieldSprite.width + 2;
				nameBorderSprite.height = surplusNameFieldSprite.height + 2;
				nameBorderSprite.UpdateCamera();
				nameBorderSprite.transform.localPosition = new Vector3(4, surplusNameFieldSprite.transform.localPosition.y + 1, -2);

				if(squished || isShort)
				{
					surplusXpLabelSquished.gameObject.SetActive(true);
					// The text always holds a newline, as in "100\nXP", so it usually shows two
					// lines and gets the two-line shift.
					surplusXpLabelSquished.Text = surplusValue.ToString() + "\nXP";
					surplusXpLabelSquished.transform.localPosition = new Vector3(Mathf.Round(surplusXpFieldSprite.width/2), 
																				 -Mathf.Round(surplusXpFieldSprite.height/2), 
																				 -2);
					if(surplusXpLabelSquished.GetDisplayLineCount() == 1)
					{
						surplusXpLabelSquished.transform.Translate(new Vector3(0, -3, 0));
					}
					else if(surplusXpLabelSquished.GetDisplayLineCount() == 2)
					{
						surplusXpLabelSquished.transform.Translate(new Vector3(0, -5, 0));
					}

					cardNameLabelSquished.gameObject.SetActive(true);
					cardNameLabelSquished.Text = "MILITARY\nSURPLUS!";
					cardNameLabelSquished.transform.localPosition = new Vector3(surplusNameFieldSprite.transform.localPosition.x + Mathf.Floor(surplusNameFieldSprite.width/2), 
																				surplusNameFieldSprite.transform.localPosition.y - Mathf.Floor(surplusNameFieldSprite.height/2), 
																				-4);
					if(cardNameLabelSquished.GetDisplayLineCount() == 1)
					{
						cardNameLabelSquished.transform.Translate(new Vector3(0, -3, 0));
					}
					else if(cardNameLabelSquished.GetDisplayLineCount() == 2)
					{
						cardNameLabelSquished.transform.Translate(new Vector3(0, -5, 0));
					}
				}
				else
				{
					surplusXpLabel.gameObject.SetActive(true);
					surplusXpLabel.Text = surplusValue.ToString() + "\nXP";
					surplusXpLabel.transform.localPosition = new Vector3(Mathf.Round(surplusXpFieldSprite.width/2), 
																		 -Mathf.Round(surplusXpFieldSprite.height/2), 
																		 -2);
					if(surplusXpLabel.GetDisplayLineCount() == 1)
					{
						surplusXpLabel.transform.Translate(new Vector3(0, -4, 0));
					}
					else if(surplusXpLabel.GetDisplayLineCount() == 2)
					{
						surplusXpLabel.transform.Translate(new Vector3(0, -8, 0));
					}

					cardNameLabel.gameObject.SetActive(true);
					cardNameLabel.Text = "MILITARY\nSURPLUS!";
					cardNameLabel.transform.localPosition = new Vector3(surplusNameFieldSprite.transform.localPosition.x + Mathf.Floor(surplusNameFieldSprite.width/2), 
																		surplusNameFieldSprite.transform.localPosition.y - Mathf.Floor(surplusNameFieldSprite.height/2), 
																		-4);
					if(cardNameLabel.GetDisplayLineCount() == 1)
					{
						cardNameLabel.transform.Translate(new Vector3(0, -4, 0));
					}
					else if(cardNameLabel.GetDisplayLineCount() == 2)
					{
						cardNameLabel.transform.Translate(new Vector3(0, -8, 0));
					}
				}
			}
		}

		// Sent to every child, even when card is null; DontRequireReceiver means children without
		// UpdateZ are skipped without an error.
		gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
	}

	public void InputDelegate(ref POINTER_INFO ptr)
	{
		// When tapEnabled is false, all input is ignored, including double taps.
		if(tapEnabled)
		{
			if(deckEditor)
			{
				// A press, or a drag more than 5 units sideways from where the pointer started,
				// restarts the long-press timer. Example: a press at 0 and a tap at 0.4 go to the
				// deck editor; holding still until 0.7 opens the detail view.
				if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || Mathf.Abs(ptr.devicePos.x - ptr.origPos.x) > 5)
				{
					_mouseDownTime = Time.time;
				}
				else if(The.One.hasDeckEditor && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && Time.time - _mouseDownTime < LONG_TAP_THRESHOLD)
				{
					The.One.deckEditor.CombatCardDeckEditorTapEventHandler(this);
				}
				else if(!The.One.expandedCard.isVisible && ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE && Time.time - _mouseDownTime >= LONG_TAP_THRESHOLD)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
					The.One.expandedCard.Show(card, true, false);
					The.One.deckEditor.state = DeckEditor.State.CardDetail;
				}
			}
			else if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
				// Example: presses at 3.0 and 3.4 are 0.4 apart, which is no more than 0.5, so the
				// second press shows the expanded card and does not play the card.
				if(ptr.activeTime - _lastClickTime <= DOUBLE_TAP_THRESHOLD && doubleTapEnabled)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
					The.One.expandedCard.Show(card, true, false);
				}
				else if(The.One.battleMgrExists && The.One.battleMgr.calcLogic.selectedNumeral != null)
				{
					if(The.One.battleMgr.calcLogic.selectedNumeral.numeral == card.cost || The.One.persistenceMgr.payAnyNumeral)
					{
						The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
						if(The.One.gameMgr.isTutorial)
						{
							The.One.battleMgr.tutorialMgr.CombatCardSingleTapEventHandler(this);
						}
						// The selected card is recorded before any DiscardSelectedCard call below.
						The.One.battleMgr.cardPileMgr.selectedCardGO = gameObject;
						if(!The.One.gameMgr.isOnRailsTutorial)
						{
							// While the card is being played, everything except the options button
							// is locked. For a phalanx, DeployPhalanxLoop unlocks it again.
							The.One.battleMgr.dashboard.DisableAll();
							The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
							The.One.battleMgr.calcLogic.DisableAllNumerals();
							The.One.battleMgr.cardHand.DisableAllCards();
						}

						if(card.role == CardRole.Tactic)
						{
							// Instant and AllLanes tactics run at once with LaneID.LENGTH as the
							// lane and skip lane choice; other tactics wait for a lane button.
							if(card.troopType == Troop.Type.Instant || card.troopType == Troop.Type.AllLanes)
							{
								The.One.battleMgr.cardPileMgr.DiscardSelectedCard();
								StartCoroutine(The.One.battleMgr.tactics.Execute(card, LaneID.LENGTH));
								// Random.Range(0, 100) with ints gives 0 to 99, so 30 of the 100
								// values play the voice line, and never in turbo mode.
								if(!The.One.persistenceMgr.isTurboMode && Random.Range(0, 100) < 30)
								{
									StartCoroutine(The.One.speechMgr.SpeakLoop(card.cardName, false, -1));
								}
							}
							else
							{
								The.One.battleMgr.deploymentMgr.nextCardToDeploy = card;
								The.One.battleMgr.deploymentMgr.ShowLaneButtons();
								The.One.expandedCard.Show(card, false, true);
							}
						}
						else if(card.HasAbility("PHALANX"))
						{
							The.One.battleMgr.cardPileMgr.DiscardSelectedCard();
							if(!The.One.persistenceMgr.isTurboMode && Random.Range(0, 100) < 30)
							{
								StartCoroutine(The.One.speechMgr.SpeakLoop(card.cardName, false, -1));
							}
							StartCoroutine(DeployPhalanxLoop());
						}
						else
						{
							The.One.battleMgr.deploymentMgr.nextCardToDeploy = card;
							The.One.battleMgr.deploymentMgr.ShowLaneButtons();
							The.One.expandedCard.Show(card, false, true);
						}
					}
				}
				// This updates on every battle PRESS, so a third quick press counts as a double
				// tap with the second press.
				_lastClickTime = ptr.activeTime;
			}
		}
	}

	/// <summary>
	/// Waits for the phalanx to finish deploying. It unlocks controls only if it is still the blue
	/// team's turn outside the on-rails tutorial, and it unlocks the dashboard and numerals only
	/// during the Deployment phase.
	/// </summary>
	public IEnumerator DeployPhalanxLoop()
	{
		yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(card));
		if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && !The.One.gameMgr.isOnRailsTutorial)
		{
			if(The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
			{
				The.One.battleMgr.dashboard.EnableAll();
				The.One.battleMgr.calcLogic.EnableAllNumerals();
			}
			The.One.battleMgr.cardHand.EnableAllCards();
		}
	}

	/// <summary>
	/// Only removes the card from the shared list and adds its object to the pool; it does not
	/// change the card's state or layout.
	/// </summary>
	public void Recycle()
	{
		The.One.gameMgr.allCombatCards.Remove(this);
		The.One.combatCardPool.Add(gameObject);
	}

	public void SkullStartBlinking()
	{
		// The coroutine is started by name because SkullStopBlinking stops it with StopCoroutine
		// by the same name, and Unity only stops coroutines started by name that way.
		StartCoroutine("SkullBlinking");
	}

	private IEnumerator SkullBlinking()
	{
		skullGO = The.One.cardSkullPool.Pop();
		skullGO.transform.parent = transform;
		skullGO.transform.localPosition = new Vector3(40, -40, 0);
		// The skull is placed at (40, -40) on this card, and its depth is updated after it is
		// parented.
		skullGO.GetComponent<FixedSpriteLayer>().UpdateZ();

		// 100 cycles of 0.25 s shown and 0.083 s hidden last about 33 seconds, and the loop ends
		// with the skull hidden.
		for(int i = 0; i < 100; i++)
		{
			if(skullGO != null) skullGO.GetComponent<Renderer>().enabled = true;
			yield return new WaitForSeconds(.25f);
			if(skullGO != null) skullGO.GetComponent<Renderer>().enabled = false;
			yield return new WaitForSeconds(.083f);
		}
	}

	public void SkullStopBlinking()
	{
		StopCoroutine("SkullBlinking");
		if(skullGO != null)
        {
			// The renderer is turned back on before the skull goes back to the pool, since the
			// loop may have stopped while it was hidden; if no skull was borrowed, only the field
			// is cleared.
			skullGO.GetComponent<Renderer>().enabled = true;
            The.One.cardSkullPool.Add(skullGO);
        }
        skullGO = null;
	}
}
