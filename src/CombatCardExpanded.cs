/*
 * Shows an enlarged, read-only view of one card over a dimmed full-screen overlay, with its role,
 * rarity, source, troop type and abilities. Show borrows a combat card and one ability panel per
 * ability from shared pools and parents them under positioner. Hide gives back only the ability
 * panels; the combat card is kept and reused on the next Show. The overlay, background, card and
 * ability buttons all send presses to InputDelegate, which closes the view unless tapEnabled is
 * off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CombatCardExpanded : MonoBehaviour
{
	public GameObject positioner;
	public UIButton overlayButton;
	public UIButton backgroundButton;
	public PackedSprite backgroundSprite;
	public SpriteText typeLabel;
	public SpriteText rarityLabel;
	public SpriteText ownerLabel;

	private GameObject _combatCardGO;
	private CombatCard _combatCard;
	private bool _isVisible;
	/// <summary>
	/// Ability panels popped from the pool during Show. Hide gives them back and empties the list,
	/// so Hide has to run before the next Show or the panels pile up.
	/// </summary>
	private List<GameObject> _abilityGOs = new List<GameObject>();

	public bool tapEnabled { get; set; }
	public bool aiDeploy { get; set; }

	public bool isVisible
	{
		get { return _isVisible; }
		set { _isVisible = value; }
	}

	public void Awake()
	{
		tapEnabled = true;
		aiDeploy = false;

		overlayButton.SetInputDelegate(this.InputDelegate);
		backgroundButton.SetInputDelegate(this.InputDelegate);
	}

	public void Start()
	{
		EnsureCombatCard();
	}

	private void EnsureCombatCard()
	{
		// A held card that has been moved away from positioner is treated as gone, and a new one
		// is popped from the pool instead of pulling the old one back.
		if (_combatCardGO == null || _combatCardGO.transform.parent != positioner.transform)
		{
			_combatCardGO = The.One.combatCardPool.Pop();
			_combatCardGO.transform.parent = positioner.transform;
			_combatCardGO.transform.localPosition = new Vector3(-80f, 0f, -1f);
			_combatCard = _combatCardGO.GetComponent<CombatCard>();
			_combatCard.button.SetInputDelegate(this.InputDelegate);
			// The card and its labels are moved to the expanded-card layers, then UpdateZ is
			// broadcast so the children that handle it pick up the new layers.
			_combatCardGO.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.ExpandedCardBackground;
			_combatCard.cardNameLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.tacticDescriptionLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.apValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.hpValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.gameObject.BroadcastMessage("UpdateZ");
		}
	}

	public void Show(Card card, bool showOverlay, bool deploying = false)
	{
		EnsureCombatCard();

		// The overlay is 20 units larger than the magnified screen in each dimension, so it still
		// covers the edges once centred.
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20f;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20f;
		overlayButton.UpdateCamera();
		overlayButton.SetColor(new Color(0f, 0f, 0f, 0.65f));

		_combatCard.Configure(card, false, MainCamera.cardWidthMax, MainCamera.cardHeightMax);
		// Right after Configure, the expanded copy is removed from the game manager's list of
		// combat cards, so it is kept apart from the cards that list tracks.
		The.One.gameMgr.allCombatCards.Remove(_combatCard);

		gameObject.CenterOnScreen();

		overlayButton.Hide(!showOverlay);

		backgroundSprite.PlayAnim(card.role.ToString());
		rarityLabel.Text = "RARITY:\n" + card.rarity.ToString().ToUpper();
		ownerLabel.Text = "SOURCE:\n" + card.owner.ToString().ToUpper();
		typeLabel.Text = "TYPE:\n";
		// Two troop types get display names; every other type shows its enum name in upper case.
		if (card.troopType == Troop.Type.TargetLane)
		{
			typeLabel.Text += "LANE";
		}
		else if (card.troopType == Troop.Type.AllLanes)
		{
			typeLabel.Text += "INSTANT";
		}
		else
		{
			typeLabel.Text += card.troopType.ToString().ToUpper();
		}

		int abilityCount = 0;
		// Tactic cards get a single panel whose text comes from the tactic table's "big_card"
		// entry for this card name.
		if (card.role == CardRole.Tactic)
		{
			GameObject abilityGO = The.One.cardAbilityPool.Pop();
			CombatCardAbility cardAbility = abilityGO.GetComponent<CombatCardAbility>();
			cardAbility.RedrawTactic(The.One.csvMgr.tacticDict[card.cardName]["big_card"]);
			cardAbility.transform.parent = positioner.transform;
			cardAbility.transform.localPosition = new Vector3(0f, -102f, -1f);
			cardAbility.button.SetInputDelegate(this.InputDelegate);
			cardAbility.abilityText.transform.localPosition = new Vector3(0f, -1f, -1f);
			cardAbility.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
			_abilityGOs.Add(abilityGO);
			abilityCount++;
		}
		else
		{
			foreach (string abilityKey in card.abilityValues.Keys)
			{
				GameObject abilityGO = The.One.cardAbilityPool.Pop();
				CombatCardAbility cardAbility = abilityGO.GetComponent<CombatCardAbility>();
				cardAbility.Redraw(card.role, abilityKey, card.abilityValues[abilityKey]);
				cardAbility.transform.parent = positioner.transform;
				cardAbility.transform.localPosition = new Vector3(0f, -102f - (abilityCount * 46f), -1f);
				cardAbility.button.SetInputDelegate(this.InputDelegate);
				cardAbility.abilityText.transform.localPosition = new Vector3(4f, -1f, -1f);
				cardAbility.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
				_abilityGOs.Add(abilityGO);
				abilityCount++;
				// The check comes after the increment, so at most six panels are placed, stacked
				// 46 units apart from -102 down to -332.
				if (abilityCount > 5)
				{
					break;
				}
			}
		}
		// yPos keeps at least 76 units between the positioner and the top of the half-screen. For
		// example, a magnified half-height of 120 gives 120 - 62 = 58, which is under 76, so yPos
		// becomes 44.
		float yPos = 62f;
		if (The.One.mainCamera.screenHalfHeightMagnified - yPos < 76f)
		{
			yPos = The.One.mainCamera.screenHalfHeightMagnified - 76f;
		}
		if (deploying)
		{
			// While deploying, taps cannot close the view during the blue team's turn, and the
			// lane selector is placed 2 units below yPos in world space, keeping its current local
			// z.
			if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				tapEnabled = false;
			}
			else
			{
				tapEnabled = true;
			}

			The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.position = new Vector3(0f, yPos - 2f, The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.localPosition.z);
		}
		else
		{
			tapEnabled = true;
			// Outside deployment the height comes from the number of abilities. The sum is always
			// even, so integer division loses nothing; three abilities give (80 + 138) / 2 = 109.
			yPos = (80 + (abilityCount * 46)) / 2;
		}
		positioner.transform.localPosition = new Vector3(0f, yPos, 0f);
		positioner.BroadcastMessage("UpdateZ");

		_isVisible = true;
	}

	public void Hide()
	{
		gameObject.MoveOffScreen();
		_isVisible = false;

		// Only an AI-driven display clears the card pile's selected card on close, and the flag is
		// reset each time.
		if (aiDeploy)
		{
			The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		}
		aiDeploy = false;
		foreach (GameObject cardAbilityGO in _abilityGOs)
		{
			The.One.cardAbilityPool.Add(cardAbilityGO);
		}
		_abilityGOs.Clear();
	}

	/// <summary>
	/// Only PRESS events close the view. Other events, and every event while tapEnabled is false,
	/// are ignored.
	/// </summary>
	public void InputDelegate(ref POINTER_INFO ptr)
	{
		if (tapEnabled == false)
		{
			// do nothing
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			Hide();
		}
	}
}
