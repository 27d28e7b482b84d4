/*
 * Plays out the effect of a tactic card as a Unity coroutine. The effect can act on troops in the
 * battlefield lanes, on both commanders, on the card hands and on shared effect sprites. Execute
 * first scans one lane or all three and sorts the occupants into lists by team, type and ability.
 * It then switches on the card name, runs that card's effect against the fitting list and yields
 * until its animations end. Afterwards it logs the play and, on Blue's turn, notifies the scoring
 * and medal handlers, saves and re-enables input. CheckForCounterspy sets a flag that the
 * hand-attacking cases read, and Poof and PoofAll show a card that found no target.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

// Class: Tactics
// Implements tactic card effects.
public class Tactics : MonoBehaviour
{
	/// <summary>
	/// First-stage phaser beams for Blue, indexed by lane. Only slots 1 to 3 are ever touched here.
	/// QUANTUM OVERLOAD shows one beam chosen by (int)laneID, so it relies on the lane's value
	/// landing in that range. UNSTABLE PHASER shows all three. After a quarter second, each case
	/// hides stage 1 and shows the matching slot of phasersBlue2.
	/// </summary>
	public BTButton[] phasersBlue1;
	/// <summary>
	/// Second-stage Blue beams. They are shown once the first stage is hidden and stay up until
	/// deactivateAllPhasers runs at the end of the phaser case.
	/// </summary>
	public BTButton[] phasersBlue2;
	/// <summary>
	/// First-stage Yellow beams, used the same way as phasersBlue1 when Yellow is the playing team.
	/// </summary>
	public BTButton[] phasersYellow1;
	/// <summary>
	/// Second-stage Yellow beams, shown after phasersYellow1 is hidden and cleared by
	/// deactivateAllPhasers.
	/// </summary>
	public BTButton[] phasersYellow2;
	/// <summary>
	/// Runner that crosses the chosen lane from the playing team's tube zone to the enemy tube
	/// during GUERRILLA STRIKE!. Its AdjustedAnimLength sets the per-zone pacing of the hits, and
	/// its isAnimating flag is polled before the death checks.
	/// </summary>
	public LaneRunner guerrillaStrikeLaneRunner;
	/// <summary>
	/// Runner for STRAFING RUN!. It is driven like the guerrilla runner but is started with a
	/// larger third argument to StartRun.
	/// </summary>
	public LaneRunner strafingRunLaneRunner;
	/// <summary>
	/// Runner for MEDIC DISPATCH!. It paces the heals along the lane the same way the guerrilla
	/// runner paces damage.
	/// </summary>
	public LaneRunner medicDispatchLaneRunner;
	/// <summary>
	/// Sprite played over the chosen target of ORBITAL PHASER!. Reset and that case hide it again.
	/// </summary>
	public PackedSprite orbitalPhaserSprite;
	/// <summary>
	/// Together with phaserWidthMarkerYellow, this marker sets the phaser beam width: the
	/// horizontal distance between the two marker transforms.
	/// </summary>
	public GameObject phaserWidthMarkerBlue;
	public GameObject phaserWidthMarkerYellow;
	/// <summary>
	/// Set by CheckForCounterspy when the opponent answers a hand-attacking tactic with a
	/// COUNTERSPY card. It is read right after that check and cleared at the end of Execute and in
	/// Reset, so it never carries over to the next card.
	/// </summary>
	private bool _counterspyHappened = false;

	/// <summary>
	/// Runs Reset at startup so every beam and the orbital sprite begin hidden.
	/// </summary>
	public void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Stops every coroutine started on this component, including the effect routines Execute
	/// launches with StartCoroutine. It then hides all twelve used beam slots and the orbital
	/// sprite and clears the counterspy flag, so an interrupted tactic leaves nothing on screen.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		phasersBlue1[1].gameObject.SetActive(false);
		phasersBlue1[2].gameObject.SetActive(false);
		phasersBlue1[3].gameObject.SetActive(false);
		phasersBlue2[1].gameObject.SetActive(false);
		phasersBlue2[2].gameObject.SetActive(false);
		phasersBlue2[3].gameObject.SetActive(false);
		phasersYellow1[1].gameObject.SetActive(false);
		phasersYellow1[2].gameObject.SetActive(false);
		phasersYellow1[3].gameObject.SetActive(false);
		phasersYellow2[1].gameObject.SetActive(false);
		phasersYellow2[2].gameObject.SetActive(false);
		phasersYellow2[3].gameObject.SetActive(false);
		orbitalPhaserSprite.gameObject.SetActive(false);
		_counterspyHappened = false;
	}

    // Method: Execute(card, laneID)
    // Executes effect for given tactic card.
    //
    // Parameters:
    //     card - <Card> instance containing reference to tactic card
    //             to execute
    //     laneID - <LaneID> optional parameter containing lane to use
    //             if tactic card requires it
    //
    // Returns:
    //      Returns an IEnumerator if used as a coroutine.
	public IEnumerator Execute(Card card, LaneID laneID = LaneID.LENGTH)
	{
        // Any turn other than Yellow's, including a team value that is neither colour, treats
        // Yellow as the enemy.
        Team enemyTeam = Team.YellowTeam;

        if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
        {
            enemyTeam = Team.BlueTeam;
        }

        // The best-so-far trackers compare with a strict >. On a tie, the first occupant met while
        // enumerating the zone dictionary wins. A troop whose value is 0 or less is never picked,
        // and a tracker stays null when nothing qualifies.
        int highestHealth = 0;
        TroopSprite highestHealthEnemyTroopSpriteInLane = null;
        int highestCombined = 0;
        TroopSprite highestCombinedTroopSpriteInLane = null;
        // The lists fall into two groups. Lists without InLane in the name are filled only in the
        // all-lanes branch (laneID == LaneID.LENGTH), and the InLane lists only when a lane is
        // given. enemyTroopSprites is filled in both branches, so it holds just that lane's
        // enemies when a lane is passed. Each case sees targets only when played with the matching
        // kind of laneID; otherwise its list is empty and it takes its fail branch.
        List<TroopSprite> troopSprites = new List<TroopSprite>();
        List<TroopSprite> mutateTroopSprites = new List<TroopSprite>();
        List<TroopSprite> friendlyTroopSprites = new List<TroopSprite>();
        List<TroopSprite> friendlyPushTroopSprites = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSprites = new List<TroopSprite>();
        List<TroopSprite> troopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> mutateTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlySoldierTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyPushTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyMutateTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLaneNonFlying = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLaneFlying = new List<TroopSprite>();
        // Stays null when no lane is given or the lane holds no enemy in zones One through
        // NineTeen.
        TroopSprite closestEnemyTroopSprite = null;

        // The default argument LaneID.LENGTH acts as "no lane": the card then works on all three
        // lanes.
        if (laneID != LaneID.LENGTH)
        {
            // iterate through Zones in required Lane
            foreach(KeyValuePair<ZoneID, Zone> zoneKVP in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID])
            {
                if (zoneKVP.Value.Occupant != null)
                {
                    TroopSprite troopSprite = zoneKVP.Value.Occupant;

                    // A troop can be the occupant of more than one zone; REVERSE TIME below writes
                    // a size-2 troop into two neighbouring zones. Every list add is therefore
                    // guarded with Contains, so each troop is listed once.
                    if (!troopSpritesInLane.Contains(troopSprite))
                    {
                        troopSpritesInLane.Add(troopSprite);
                    }

                    // This tracker counts troops of either team. For GENERATE CLONE, a 3 AP / 4 HP
                    // troop scores 7 and beats a 2 AP / 4 HP troop at 6, even if the 3/4 is an
                    // enemy.
                    if (troopSprite.troop.healthPoints + troopSprite.troop.attackPoints > highestCombined)
                    {
                        highestCombined = troopSprite.troop.healthPoints + troopSprite.troop.attackPoints;
                        highestCombinedTroopSpriteInLane = troopSprite;
                    }

                    // Mutates of both teams go into this list; the friendly-only mutate list is
                    // filled further down.
                    if (troopSprite.card.troopType == Troop.Type.Mutate
                        && !mutateTroopSpritesInLane.Contains(troopSprite))
                    {
                        mutateTroopSpritesInLane.Add(troopSprite);
                    }

                    if (troopSprite.team == enemyTeam)
                    {
                        if (!enemyTroopSprites.Contains(troopSprite))
                        {
                            enemyTroopSprites.Add(troopSprite);
                        }

                        if (!enemyTroopSpritesInLane.Contains(troopSprite))
                        {
                            enemyTroopSpritesInLane.Add(troopSprite);
                        }

                        // Stealthed enemies are skipped when choosing the ORBITAL PHASER! target.
                        // With a visible enemy at HP 5 and a stealthed one at HP 8, the HP 5 troop
                        // is chosen.
                        if (troopSprite.troop.healthPoints > highestHealth && !troopSprite.card.HasAbility("STEALTH"))
                        {
                            highestHealth = troopSprite.troop.healthPoints;
                            highestHealthEnemyTroopSpriteInLane = troopSprite;
                        }
                        // Each enemy in the lane lands in exactly one of the two flying lists.
                        // ARTILLERY BARRAGE! reads the non-flying list and GRAVITY SMASH reads the
                        // flying one.
                        if (troopSprite.card.HasAbility("FLYING"))
                        {
                            if (!enemyTroopSpritesInLaneFlying.Contains(troopSprite))
                            {
                                enemyTroopSpritesInLaneFlying.Add(troopSprite);
                            }
                        }
                        else if (!enemyTroopSpritesInLaneNonFlying.Contains(troopSprite))
                        {
                            enemyTroopSpritesInLaneNonFlying.Add(troopSprite);
                        }
                    }
                    else
                    {
                        // Every occupant that is not on enemyTeam counts as friendly here,
                        // including any whose team is neither colour.
                        if (!friendlyTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlyTroopSpritesInLane.Add(troopSprite);
                        }

                        // Push-role friendlies are collected for ENTRENCH!, but that case reads
                        // the all-lanes list, not this one.
                        if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlyPushTroopSpritesInLane.Add(troopSprite);
                        }

                        // A friendly troop joins at most one of the mutate and soldier lists.
                        // KILL! KILL! reads the soldier list and FORM MUTATRO reads the mutate
                        // list.
                        if (troopSprite.card.troopType == Troop.Type.Mutate)
                        {
                            if (!friendlyMutateTroopSpritesInLane.Contains(troopSprite))
                            {
                                friendlyMutateTroopSpritesInLane.Add(troopSprite);
                            }
                        }
                        else if (troopSprite.card.troopType == Troop.Type.Soldier && !friendlySoldierTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlySoldierTroopSpritesInLane.Add(troopSprite);
                        }
                    }
                }
            }

            // Finds the enemy nearest the playing team's side. On Blue's turn zones are walked
            // from One upward, on Yellow's from NineTeen downward, and the first enemy occupant
            // ends the search. MIND CONTROL and SAUCER JACK act only on this troop, even when it
            // is stealthed or of the wrong type; they then fail instead of looking further.
            if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
            {
                for (int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++)
                {
                    TroopSprite checkTroop = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
                    if (checkTroop != null)
                    {
                        if (checkTroop.team == enemyTeam)
                        {
                            closestEnemyTroopSprite = checkTroop;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = (int)ZoneID.NineTeen; i >= (int)ZoneID.One; i--)
                {
                    TroopSprite checkTroop = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
                    if (checkTroop != null)
                    {
                        if (checkTroop.team == enemyTeam)
                        {
                            closestEnemyTroopSprite = checkTroop;
                            break;
                        }
                    }
                }
            }
        }
        else // All 3 lanes
        {
            // Walks lanes A to C. This branch fills only the all-lanes lists and
            // enemyTroopSprites. It never sets closestEnemyTroopSprite or the highest trackers, so
            // cases that read those need a lane.
            for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
            {
                // iterate through Zones in required LaneID
                foreach (KeyValuePair<ZoneID, Zone> zoneKVP in The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)i])
                {
                    if (zoneKVP.Value.Occupant != null)
                    {
                        TroopSprite troopSprite = zoneKVP.Value.Occupant;
                        if (!troopSprites.Contains(troopSprite))
                        {
                            troopSprites.Add(troopSprite);
                        }

                        if (troopSprite.card.troopType == Troop.Type.Mutate
                            && !mutateTroopSprites.Contains(troopSprite))
                        {
                            mutateTroopSprites.Add(troopSprite);
                        }

                        if (troopSprite.team == enemyTeam)
                        {
                            if (!enemyTroopSprites.Contains(troopSprite))
                            {
                                enemyTroopSprites.Add(troopSprite);
                            }
                        }
                        else
                        {
                            if (!friendlyTroopSprites.Contains(troopSprite))
                            {
                                friendlyTroopSprites.Add(troopSprite);
                            }

                            if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSprites.Contains(troopSprite))
                            {
                                friendlyPushTroopSprites.Add(troopSprite);
                            }
                        }
                    }
                }
            }
        }

        // Measured on every call, whatever the card, so the beams always span the current marker
        // positions. For example, markers at x -40 and x 60 give every beam a width of 100. Each
        // beam's UpdateCamera is called only after all widths are set.
        float phaserWidth = System.Math.Abs(phaserWidthMarkerBlue.transform.position.x
            - phaserWidthMarkerYellow.transform.position.x);
        phasersBlue1[1].width = phaserWidth;
        phasersBlue1[2].width = phaserWidth;
        phasersBlue1[3].width = phaserWidth;
        phasersBlue2[1].width = phaserWidth;
        phasersBlue2[2].width = phaserWidth;
        phasersBlue2[3].width = phaserWidth;
        phasersYellow1[1].width = phaserWidth;
        phasersYellow1[2].width = phaserWidth;
        phasersYellow1[3].width = phaserWidth;
        phasersYellow2[1].width = phaserWidth;
        phasersYellow2[2].width = phaserWidth;
        phasersYellow2[3].width = phaserWidth;
        phasersBlue1[1].UpdateCamera();
        phasersBlue1[2].UpdateCamera();
        phasersBlue1[3].UpdateCamera();
        phasersBlue2[1].UpdateCamera();
        phasersBlue2[2].UpdateCamera();
        phasersBlue2[3].UpdateCamera();
        phasersYellow1[1].UpdateCamera();
        phasersYellow1[2].UpdateCamera();
        phasersYellow1[3].UpdateCamera();
        phasersYellow2[1].UpdateCamera();
        phasersYellow2[2].UpdateCamera();
        phasersYellow2[3].UpdateCamera();

        // Card names not listed here skip the switch with no effect. The log line, the Blue-turn
        // handlers and the counterspy flag reset after the switch still run.
        switch(card.cardName)
		{
            case "AIRLOCK MISHAP":
                // The check is yielded on rather than just started, because the flag must be final
                // before it is read. If the opponent held a COUNTERSPY card, the hand effect below
                // is skipped entirely.
                yield return StartCoroutine(CheckForCounterspy());
                if (!_counterspyHappened)
                {
                    // Hand-attacking tactics hit the opponent. When Yellow plays, cardHand is
                    // used, which this class treats as Blue's hand (see RECON ADVANCE! and the
                    // re-enable step after the switch); when Blue plays, cardHandYellow is used.
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHand.AirlockMishap());
                    }
                    else
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHandYellow.AirlockMishap());
                    }
                }
                break;
            case "ARM GRENADES!":
                // Needs a lane. Each friendly troop in it gains one SPLASH level: a troop with
                // SPLASH 1 goes to 2, and one without gets SPLASH 1. The buff coroutines run
                // together, and the wait loop below checks each troop's effect sprite in turn, so
                // the case ends when the slowest one finishes.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        if (troopSprite.card.HasAbility("SPLASH"))
                        {
                            troopSprite.card.abilityValues["SPLASH"]++;
                        }
                        else
                        {
                            troopSprite.card.AddAbility("SPLASH", 1);
                        }
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "ARMOR COLUMN!":
                // The same card is deployed three times into the chosen lane. Each deploy is
                // yielded on, so the next one starts only after the previous one completes.
                Card armorColumnTankCard = The.One.csvMgr.GetCard("ARMOR COLUMN");
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
                break;
            case "ARMOR RESUPPLY!":
                // Needs a lane. StackAbility adds one ARMOR level to each friendly troop there,
                // using the same buff-and-wait pattern as ARM GRENADES!.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        troopSprite.card.StackAbility("ARMOR", 1);
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "ARTILLERY BARRAGE!":
                // The style must be set before StartSplode, which plays the bomb explosion along
                // the chosen lane while damage is applied.
                The.One.battleMgr.laneSploder.style = LaneSploder.Style.Bomb;
                The.One.battleMgr.laneSploder.StartSplode(laneID);

                // Only non-flying enemies in the lane are hit. A stealthed one shouts STEALTH and
                // takes nothing; every other one loses 3 health, all at once because the
                // coroutines are only started here.
                foreach(TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    if (troopSprite.card.HasAbility("STEALTH"))
                    {
                        troopSprite.ShoutAbility("STEALTH");
                    }
                    else
                    {
                        StartCoroutine(troopSprite.AdjustHealth(-3));
                    }
                }

                // Both conditions are polled for each troop, because a troop can still be in the
                // AnimatingEffect state after its effect sprite stops. The death checks start only
                // once every damaged troop is idle.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                        yield return null;
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                        yield return null;
                }

                // Death checks start one per frame and only after all damage has landed, so a
                // troop's death is not judged mid-animation. StopShouting clears any STEALTH shout
                // raised by the first loop.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    troopSprite.StopShouting();
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }

                // The case ends only when the explosion and every troop effect animation across
                // the field have finished.
                while (The.One.battleMgr.laneSploder.isAnimating)
                    yield return null;
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;
            case "ASTRO NINJAS!":
                Card astroNinjaUnitCard = The.One.csvMgr.GetCard("ASTRO NINJA");
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.A, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.B, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.C, Team.None));
                break;
            case "BIOAGENT HX":
                // Takes no lane. Every troop in all three lanes, friend or foe, loses 3 health
                // unless stealthed; AdjustHealth also gets true as its second argument. Otherwise
                // it follows the same wait-then-check-death order as ARTILLERY BARRAGE!.
                if (troopSprites.Count > 0)
                {
                    The.One.battleMgr.laneSploder.style = LaneSploder.Style.Generic;
                    // LaneID.None is passed to StartSplode here, unlike the single-lane bomb,
                    // which passes the chosen lane.
                    The.One.battleMgr.laneSploder.StartSplode(LaneID.None);

                    foreach (TroopSprite troopSprite in troopSprites)
                    {
                        if (troopSprite.card.HasAbility("STEALTH"))
                        {
                            troopSprite.ShoutAbility("STEALTH");
                        }
                        else
                        {
                            StartCoroutine(troopSprite.AdjustHealth(-3, true));
                        }
                    }

                    foreach (TroopSprite troopSprite in troopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                        while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                            yield return null;
                    }

                    foreach (TroopSprite troopSprite in troopSprites)
                    {
                        troopSprite.StopShouting();
                        StartCoroutine(troopSprite.CheckForDeath());
                        yield return null;
                    }

                    while (The.One.battleMgr.laneSploder.isAnimating)
                        yield return null;
                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
		    case "BLOK'S SHOUT!":
                // Same counterspy pattern as AIRLOCK MISHAP, with the opponent's hand running
                // BloksShout.
                yield return StartCoroutine(CheckForCounterspy());
                if (!_counterspyHappened)
                {
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHand.BloksShout());
                    }
                    else
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BloksShout());
                    }
                }
                break;
		    case "BRAIN BLAST!":
                // Same counterspy pattern, with the opponent's hand running BrainBlast.
                yield return StartCoroutine(CheckForCounterspy());
                if (!_counterspyHappened)
                {
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHand.BrainBlast());
                    }
                    else
                    {
                        yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BrainBlast());
                    }
                }
                break;
            case "DEPLOY SEMTEX!":
                // Takes no lane. C4 with value -1 is added only to friendly troops that lack it.
                // Troops that already carry C4 get no buff animation, and their effect sprite is
                // still polled in the wait loop.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        if (!troopSprite.card.HasAbility("C4"))
                        {
                            troopSprite.card.AddAbility("C4", -1);
                            StartCoroutine(troopSprite.AnimateBuff());
                            troopSprite.ShowBuffIcon();
                        }
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "ELECWAVE":
                // Strips abilities from enemies. With a lane passed this covers only that lane's
                // enemies, because enemyTroopSprites is filled in both scan branches; without a
                // lane it covers all three lanes.
                if (enemyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        bool didDebuff = false;
                        // Clone keys to avoid causing a cycle-related exception
                        // as the Dictionary's values are modified.
                        List<string> abilitiesForRemoval = new List<string>();
                        foreach (KeyValuePair<string, int> abilityKVP in troopSprite.card.abilityValues)
                        {
                            abilitiesForRemoval.Add(abilityKVP.Key);
                        }
                        foreach (string abilityForRemoval in abilitiesForRemoval)
                        {
                            // Abilities named in this list are kept; any other ability is removed
                            // and marks the troop as debuffed. For example, a troop holding only
                            // FLYING and SQUAD keeps both and shows no debuff icon unless its role
                            // changes below.
                            if (abilityForRemoval != "ABDUCT"
                                && abilityForRemoval != "FLYING"
                                && abilityForRemoval != "FRENZY"
                                && abilityForRemoval != "GENEPUMP"
                                && abilityForRemoval != "INSPIRE"
                                && abilityForRemoval != "PHALANX"
                                && abilityForRemoval != "PSYBLAST"
                                && abilityForRemoval != "RESUPPLY"
                                && abilityForRemoval != "SQUAD"
                                && abilityForRemoval != "STIMPACK"
                                && abilityForRemoval != "SUPPRESSION"
                                && abilityForRemoval != "SURPRISE"
                                && abilityForRemoval != "TACTICIAN"
                                && abilityForRemoval != "TINKER"
                                && abilityForRemoval != "UPGRADE"
                            )
                            {
                                troopSprite.card.RemoveAbility(abilityForRemoval);
                                didDebuff = true;
                            }
                        }

                        // A Push-role enemy is turned Offensive, and its stat badge switches from
                        // the green button to the red one. This alone also counts as a debuff.
                        if (troopSprite.card.role == CardRole.Push)
                        {
                            troopSprite.card.role = CardRole.Offensive;
                            troopSprite.aphpButtonGreen.gameObject.SetActive(false);
                            troopSprite.aphpButtonRed.gameObject.SetActive(true);
                            didDebuff = true;
                        }

                        if (didDebuff)
                        {
                            troopSprite.ShowDebuffIcon();
                            StartCoroutine(troopSprite.AnimateDebuff());
                        }
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }

                    // Effect sprites are hidden only after every enemy's animation has ended, so
                    // no troop's animation is cut short.
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(false);
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "ENTRENCH!":
                // Takes no lane. Friendly Push-role troops in all lanes gain +1 attack and +2
                // health. Both the live troop stats and the card stats are raised, so the two stay
                // in step.
                if (friendlyPushTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
                    {
                        troopSprite.troop.attackPoints++;
                        troopSprite.troop.healthPoints += 2;
                        troopSprite.card.attackPoints++;
                        troopSprite.card.healthPoints += 2;

                        // Max health is raised only when the new health exceeds it. For example, a
                        // card at 4 of 5 health goes to 6 and max becomes 6, while a card at 2 of
                        // 5 goes to 4 and max stays 5.
                        if (troopSprite.card.healthPoints > troopSprite.card.maxHealthPoints)
                        {
                            troopSprite.card.maxHealthPoints = troopSprite.card.healthPoints;
                        }

                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
	            break;
            case "FIRE AT WILL!":
                // Needs a lane. Spreads at most 5 points of damage over the visible enemies in it.
                // The first pass sets each non-stealthed enemy's pending damage to its full
                // health, which would kill it, and sums those values; stealthed ones shout and are
                // left out.
                if (enemyTroopSpritesInLane.Count > 0)
                {
                    int totalHP = 0;
                    Dictionary<TroopSprite, int> pendingDamage = new Dictionary<TroopSprite, int>();
                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        // Stealthed troops must not count toward the total
                        if (troopSprite.card.HasAbility("STEALTH"))
                        {
                            troopSprite.ShoutAbility("STEALTH");
                        }
                        else
                        {
                            totalHP += troopSprite.troop.healthPoints;
                            pendingDamage[troopSprite] = troopSprite.troop.healthPoints;
                        }
                    }

                    // Limit the total damage dealt to 5
                    if (totalHP > 5)
                    {
                        // Random single points are taken back until exactly 5 remain pending. With
                        // visible enemies at HP 4 and 3 the total is 7, so two one-point removals
                        // happen; the result could be 2 and 3, 3 and 2, or 4 and 1. A target
                        // picked with 0 pending is dropped from both collections. With a total of
                        // 5 or less, every visible enemy takes its full health.
                        int totalPendingDamage = totalHP;
                        while (totalPendingDamage > 5
                            && enemyTroopSpritesInLane.Count > 0 // stop if there's no more targets
                        )
                        {
                            // Random.Range with int arguments excludes the upper bound, so any
                            // index of the current list can be picked.
                            TroopSprite troopSprite = enemyTroopSpritesInLane[Random.Range(0, enemyTroopSpritesInLane.Count)];
                            // Attacking stealth soldier does nothing
                            if (troopSprite.card.HasAbility("STEALTH"))
                            {
                                troopSprite.ShoutAbility("STEALTH");
                                // Stealthed troops were never added to pendingDamage.
                                // Dictionary.Remove returns false for a missing key, so this line
                                // has no effect on the dictionary; the troop only leaves the
                                // candidate list.
                                pendingDamage.Remove(troopSprite);
                                enemyTroopSpritesInLane.Remove(troopSprite);
                            }
                            else if (pendingDamage[troopSprite] > 0)
                            {
                                pendingDamage[troopSprite]--;
                                totalPendingDamage--;
                            }
                            else
                            {
                                pendingDamage.Remove(troopSprite);
                                enemyTroopSpritesInLane.Remove(troopSprite);
                            }
                        }
                    }

                    // Deliver pending damage
                    foreach(KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        // The pending value is negated, so an entry of 3 becomes AdjustHealth(-3).
                        // Entries that were counted down to 0 and never picked again apply 0.
                        StartCoroutine(pendingDamageKVP.Key.AdjustHealth(pendingDamageKVP.Value * -1));
                    }

                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        while (pendingDamageKVP.Key.effectSprite.IsAnimating())
                            yield return null;
                        while (pendingDamageKVP.Key.state == TroopSprite.State.AnimatingEffect)
                            yield return null;
                    }

                    // Every enemy stops shouting here, which also clears the STEALTH shouts raised
                    // in the first pass.
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.StopShouting();
                    }

                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        StartCoroutine(pendingDamageKVP.Key.CheckForDeath());
                    }

                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        while (pendingDamageKVP.Key.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "FORM MUTATRO":
                // Needs a lane. Merges every friendly mutate in that lane into one MUTATRO whose
                // stats are the sums of theirs. Outside turbo mode, a magic animation plays on
                // each mutate and is awaited before the merge.
                int combinedAP = 0;
                int combinedHP = 0;

                if (!The.One.persistenceMgr.isTurboMode)
                {
                    foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(true);
                        troopSprite.effectSprite.PlayAnim("magic");
                    }

                    foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }

                // For example, mutates at 2 AP / 3 HP and 1 AP / 4 HP give 3 AP and 7 HP. The sums
                // read live troop stats, so damage already taken is carried over. Each troop is
                // recycled right after it is counted.
                foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                {
                    combinedAP += troopSprite.troop.attackPoints;
                    combinedHP += troopSprite.troop.healthPoints;
                    troopSprite.Recycle();
                }

                // Waits one frame, so the deploy starts on the frame after the Recycle calls.
                yield return null;

                // The MUTATRO card gets the summed attack and health, and its max health is set to
                // the same health total.
                Card mutatroCard = The.One.csvMgr.GetCard("MUTATRO");
                mutatroCard.attackPoints = combinedAP;
                mutatroCard.healthPoints = combinedHP;
                mutatroCard.maxHealthPoints = combinedHP;

                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(mutatroCard, laneID, Team.None)
                );
                break;
            case "GENERATE CLONE":
                // Needs a lane. Deploys another troop built from the card of the lane's highest
                // AP+HP troop, whichever team owns it. The source troop's own card object is
                // passed to DeployTroop, together with Team.None.
                if (highestCombinedTroopSpriteInLane != null)
                {
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(true);
                        highestCombinedTroopSpriteInLane.effectSprite.PlayAnim("magic");
                    }

                    yield return StartCoroutine(
                        The.One.battleMgr.battlefield.DeployTroop(highestCombinedTroopSpriteInLane.card, laneID, Team.None)
                    );

                    // The source's magic animation, started only outside turbo mode, is awaited
                    // after the deploy and then hidden.
                    while (highestCombinedTroopSpriteInLane.effectSprite.IsAnimating())
                        yield return null;

                    highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(false);
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "GRAVITY SMASH":
                // Needs a lane. Each flying enemy in it loses 4 health; there is no stealth check
                // in this case. The death checks follow only after every hit has finished
                // animating.
                if (enemyTroopSpritesInLaneFlying.Count > 0)
                {
                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                    {
                        StartCoroutine(troopSprite.AdjustHealth(-4));
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                        while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                            yield return null;
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                    {
                        StartCoroutine(troopSprite.CheckForDeath());
                        yield return null;
                    }

                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "GUERRILLA STRIKE!":
                // Needs a lane. The runner starts at the playing team's tube zone and ends at the
                // other team's. Blue runs from BlueTube to YellowTube, and Yellow runs the other
                // way.
                Vector3 guerrillaStrikeStartPos = Vector3.zero;
                Vector3 guerrillaStrikeEndPos = Vector3.zero;

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }

                // The third argument lifts the runner above the lane (15 here, 31 for STRAFING
                // RUN). AdjustedAnimLength paces the hits.
                guerrillaStrikeLaneRunner.StartRun(guerrillaStrikeStartPos, guerrillaStrikeEndPos, 15.0f);

                // The strafing sound coroutine is started without waiting, so it plays while the
                // hits are paced below.
                StartCoroutine(The.One.soundMgr.StrafingRun());

                List<TroopSprite> guerrillaStrikeTargets = new List<TroopSprite>();

                // Walks the lane in the runner's direction and waits AdjustedAnimLength / 19 after
                // each of the 19 zones, so the hits track the runner; a length of 1.9 s gives 0.1
                // s per zone. FLYING and STEALTH enemies shout and are skipped. Every other enemy
                // loses 1 health once, even if it fills two zones.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for(int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !guerrillaStrikeTargets.Contains(zone.Occupant))
                        {
                            if (zone.Occupant.card.HasAbility("FLYING"))
                            {
                                zone.Occupant.ShoutAbility("FLYING");
                            }
                            else if (zone.Occupant.card.HasAbility("STEALTH"))
                            {
                                zone.Occupant.ShoutAbility("STEALTH");
                            }
                            else
                            {
                                guerrillaStrikeTargets.Add(zone.Occupant);
                                StartCoroutine(zone.Occupant.AdjustHealth(-1));
                            }
                        }

                        yield return new WaitForSeconds(guerrillaStrikeLaneRunner.AdjustedAnimLength / 19);
                    }
                }
                else
                {
                    for(int i = (int)ZoneID.NineTeen; i >= (int)ZoneID.One; i--)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !guerrillaStrikeTargets.Contains(zone.Occupant))
                        {
                            if (zone.Occupant.card.HasAbility("FLYING"))
                            {
                                zone.Occupant.ShoutAbility("FLYING");
                            }
                            else if (zone.Occupant.card.HasAbility("STEALTH"))
                            {
                                zone.Occupant.ShoutAbility("STEALTH");
                            }
                            else
                            {
                                guerrillaStrikeTargets.Add(zone.Occupant);
                                StartCoroutine(zone.Occupant.AdjustHealth(-1));
                            }
                        }

                        yield return new WaitForSeconds(guerrillaStrikeLaneRunner.AdjustedAnimLength / 19);
                    }
                }

                // Death checks wait for the runner to land and then for each hit troop's effects,
                // as in the artillery case.
                while (guerrillaStrikeLaneRunner.isAnimating)
                    yield return null;

                foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                        yield return null;
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                        yield return null;
                }

                // Clearing shouts on every lane enemy also covers the FLYING and STEALTH troops
                // that were skipped.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    troopSprite.StopShouting();
                }

                foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }

                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                    
                break;
            case "GUNG HO!":
                // Needs a lane. The actual buff, +1 AP to the playing team's units in the lane, is
                // done and animated by BuffDebuffUnits; this case only decides whether there is
                // anyone to buff.
                if(friendlyTroopSpritesInLane.Count > 0)
                {
                    yield return StartCoroutine(
                        The.One.battleMgr.battlefield.BuffDebuffUnits(BuffDebuffType.AP, 1, laneID, The.One.battleMgr.turnMgr.currentTeam)
                        );
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
	            break;
            case "KILL! KILL!":
                // Needs a lane. Friendly soldiers in it gain COUNTER STRIKE with value 0 and +1
                // attack on both troop and card. Friendly mutates and other types are not buffed.
                if (friendlySoldierTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach(TroopSprite troopSprite in friendlySoldierTroopSpritesInLane)
                    {
                        troopSprite.card.AddAbility("COUNTER STRIKE", 0);
                        troopSprite.troop.attackPoints++;
                        troopSprite.card.attackPoints++;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    // The wait covers every friendly troop in the lane, not just the soldiers that
                    // were buffed.
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "LASER UPGRADE":
                // Takes no lane. Every friendly troop gains ARMOR PIERCING and PENETRATE, each
                // with value -1, if it lacks them. The buff icon and animation play only if at
                // least one of the two was new.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        bool didBuff = false;
                        if (!troopSprite.card.HasAbility("ARMOR PIERCING"))
                        {
                            troopSprite.card.AddAbility("ARMOR PIERCING", -1);
                            didBuff = true;
                        }

                        if (!troopSprite.card.HasAbility("PENETRATE"))
                        {
                            troopSprite.card.AddAbility("PENETRATE", -1);
                            didBuff = true;
                        }

                        if (didBuff)
                        {
                            troopSprite.ShowBuffIcon();
                            StartCoroutine(troopSprite.AnimateBuff());
                        }
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "MAN UP!":
                // Needs a lane. Each friendly troop there gains one ARMOR level and +2 health on
                // both troop and card; max health is left unchanged here.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        troopSprite.card.StackAbility("ARMOR", 1);
                        troopSprite.troop.healthPoints += 2;
                        troopSprite.card.healthPoints += 2;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "MEDIC DISPATCH!":
                // Needs a lane. The runner crosses the lane like GUERRILLA STRIKE!, and each troop
                // of the playing team it passes gets BuffDebuff(HP, 3) once. The zone pacing and
                // the final waits match the strike case.
                Vector3 medicDispatchStartPos = Vector3.zero;
                Vector3 medicDispatchEndPos = Vector3.zero;

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }

                medicDispatchLaneRunner.StartRun(medicDispatchStartPos, medicDispatchEndPos, 15.0f);

                List<TroopSprite> medicDispatchTargets = new List<TroopSprite>();

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for(int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        // The team is compared with currentTeam directly, so only the player's own
                        // troops are healed; troops of neither colour are passed over.
                        if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam
                            && !medicDispatchTargets.Contains(zone.Occupant))
                        {
                            medicDispatchTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
                            zone.Occupant.ShowBuffIcon();
                        }

                        yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19);
                    }
                }
                else
                {
                    for(int i = (int)ZoneID.NineTeen; i >= (int)ZoneID.One; i--)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam
                            && !medicDispatchTargets.Contains(zone.Occupant))
                        {
                            medicDispatchTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
                            zone.Occupant.ShowBuffIcon();
                        }

                        yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19);
                    }
                }

                while (medicDispatchLaneRunner.isAnimating)
                    yield return null;

                foreach (TroopSprite troopSprite in medicDispatchTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                        yield return null;
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                        yield return null;
                }

                // The heal targets still get a death check, run one per frame after every heal has
                // finished animating.
                foreach (TroopSprite troopSprite in medicDispatchTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }

                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;
            case "MIND CONTROL":
                // Needs a lane. Takes over the closest enemy, but only if it is a soldier or
                // mutate and not stealthed. If the closest enemy fails that test the card fails;
                // it does not try the next enemy.
                if (closestEnemyTroopSprite != null)
                {
                    if ((closestEnemyTroopSprite.card.troopType == Troop.Type.Soldier
                        || closestEnemyTroopSprite.card.troopType == Troop.Type.Mutate)
                        && !closestEnemyTroopSprite.card.HasAbility("STEALTH"))
                    {
                        if (!The.One.persistenceMgr.isTurboMode)
                        {
                            closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
                            closestEnemyTroopSprite.effectSprite.PlayAnim("magic");
                            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                            while (closestEnemyTroopSprite.effectSprite.IsAnimating())
                                yield return null;

                            closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
                        }

                        // The team changes before the land-mine check, so the check runs against
                        // the troop's new side.
                        closestEnemyTroopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
                        yield return StartCoroutine(closestEnemyTroopSprite.CheckForEnemyLandMine());
                    }
                    else if (!The.One.persistenceMgr.isTurboMode)
                    {   // soldier is stealthed or not MUTATE/SOLDIER
                        // Shouts STEALTH when the card failed because of stealth. The poof then
                        // plays on the troop itself, not at the base, for both the stealth failure
                        // and the wrong-type failure.
                        if (closestEnemyTroopSprite.card.HasAbility("STEALTH") && !The.One.persistenceMgr.isTurboMode)
                        {
                            closestEnemyTroopSprite.ShoutAbility("STEALTH");
                        }
                        closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
                        closestEnemyTroopSprite.effectSprite.PlayAnim("poof");
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

                        while (closestEnemyTroopSprite.effectSprite.IsAnimating())
                            yield return null;

                        closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
                        closestEnemyTroopSprite.StopShouting();
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
	            {
		            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(Poof(laneID));
				}
	            break;
            case "MIND UPGRADE!":
                    // Plays the loot sound and adds 10000 points; it needs no targets and has no
                    // fail branch.
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
                    The.One.battleMgr.scoreMgr.AddPoints(10000);
	            break;
            case "MUTATE BIOWEAPON":
                // Passes the counterspy check first, then places a MUTATE INTRUDER! trap card into
                // the opponent's hand, chosen by the same hand rule as AIRLOCK MISHAP.
                yield return StartCoroutine(CheckForCounterspy());
                if (!_counterspyHappened)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);

                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        yield return StartCoroutine(
                            The.One.battleMgr.cardHand.InsertTrapCard("MUTATE INTRUDER!")
                        );
                    }
                    else
                    {
                        yield return StartCoroutine(
                            The.One.battleMgr.cardHandYellow.InsertTrapCard("MUTATE INTRUDER!")
                        );
                    }
                }
                break;
            case "MUTATE INTRUDER!":
                // Played from the hand, the trap deploys one MUTATE INTRUDER unit into the chosen
                // lane.
                Card mutateIntruderUnitCard = The.One.csvMgr.GetCard("MUTATE INTRUDER");
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(mutateIntruderUnitCard, laneID, Team.None));
                break;
            case "NEURAL LEECH":
                // Needs a lane. Each visible enemy there loses 1 health, and the playing team's
                // commander is healed by the number hit. With three enemies, one stealthed, the
                // enemies take 1 each and the commander heals 2.
                if(enemyTroopSpritesInLane.Count > 0)
                {
                    int healPoints = 0;
                    foreach(TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        if (troopSprite.card.HasAbility("STEALTH"))
                        {
                            troopSprite.ShoutAbility("STEALTH");
                        }
                        else
                        {
                            StartCoroutine(troopSprite.AdjustHealth(-1, true));
                            healPoints++;
                        }
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                        while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                            yield return null;
                    }

                    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                    {
                        // Outside a Blue turn, the Yellow commander is healed, matching the
                        // enemyTeam rule above.
                        StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(healPoints));
                    }
                    else
                    {
                        StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(healPoints));
                    }

                    // The death checks start together here, without a frame between them, and are
                    // awaited through the effect sprites below.
                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        troopSprite.StopShouting();
                        StartCoroutine(troopSprite.CheckForDeath());
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }

                    // Both commanders' heal flags are polled, so the case waits on whichever one
                    // is healing.
                    while (The.One.battleMgr.CommanderBlue.isHealing)
                        yield return null;

                    while (The.One.battleMgr.CommanderYellow.isHealing)
                        yield return null;
	            }
                else if (!The.One.persistenceMgr.isTurboMode)
	            {
		            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(Poof(laneID));
				}
	            break;
            case "ORBITAL PHASER!":
                // Needs a lane. The healthiest visible enemy in it loses 4 health. The orbital
                // sprite is placed on that troop and animated first; the death check follows once
                // the hit animation ends.
                if (highestHealthEnemyTroopSpriteInLane != null)
                {
                    orbitalPhaserSprite.gameObject.SetActive(true);
                    orbitalPhaserSprite.gameObject.transform.position = highestHealthEnemyTroopSpriteInLane.transform.position;
                    // The sprite is moved one unit along z from the target's position, giving it a
                    // different depth from the troop it covers.
                    orbitalPhaserSprite.transform.Translate(new Vector3(0, 0, 1));
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    orbitalPhaserSprite.PlayAnim(0);
                    StartCoroutine(highestHealthEnemyTroopSpriteInLane.AdjustHealth(-4));

                    while (orbitalPhaserSprite.IsAnimating())
                        yield return null;

                    orbitalPhaserSprite.gameObject.SetActive(false);

                    while (highestHealthEnemyTroopSpriteInLane.effectSprite.IsAnimating())
                        yield return null;
                    while (highestHealthEnemyTroopSpriteInLane.state == TroopSprite.State.AnimatingEffect)
                        yield return null;

                    StartCoroutine(highestHealthEnemyTroopSpriteInLane.CheckForDeath());
                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                else if (!The.One.persistenceMgr.isTurboMode)
	            {
		            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(Poof(laneID));
				}
	            break;
            case "ORGANIC ALLOYS":
                // Heals the playing team's commander by 5; it has no target list and no fail
                // branch.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(5));
                }
                else
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(5));
                }
	            break;
            case "OSCAR MIKE!":
                // Takes no lane. DOUBLE TIME with value -1 is added to every friendly troop that
                // lacks it; troops that already have it get no animation.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        if (!troopSprite.card.HasAbility("DOUBLE TIME"))
                        {
                            troopSprite.card.AddAbility("DOUBLE TIME", -1);
                            StartCoroutine(troopSprite.AnimateBuff());
                            troopSprite.ShowBuffIcon();
                        }
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
	            break;
            case "PSIONIC ZAPWAVE":
                // Stuns every visible enemy; with a lane passed this covers only that lane.
                // Stealthed enemies shout instead, and the shouts are cleared after all troop
                // effect animations end.
                if (enemyTroopSprites.Count > 0)
                {
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        if (troopSprite.card.HasAbility("STEALTH"))
                        {
                            troopSprite.ShoutAbility("STEALTH");
                        }
                        else
                        {
                            StartCoroutine(troopSprite.Stun(true));
                        }
                    }

                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.StopShouting();
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
	            {
		            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(PoofAll());
				}
	            break;
            case "PSYCHIC ASSAULT":
                yield return StartCoroutine(CheckForCounterspy());
                // Passes the counterspy check first. When Yellow plays, the opponent's hand runs
                // PsychicAssault at once. When Blue plays, the card name is queued in
                // turnStartTactics under Yellow rather than applied to cardHandYellow here.
                if (!_counterspyHappened)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        The.One.battleMgr.cardHand.PsychicAssault();
                    }
                    else
                    {
                        The.One.battleMgr.turnMgr.turnStartTactics[Team.YellowTeam].Add("PSYCHIC ASSAULT");
                    }
                }
	            break;
            case "PUSH THROUGH!":
                // Needs a lane. Stacks one PUSHBACK level onto each friendly troop there, with the
                // usual buff-and-wait pattern.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        troopSprite.card.StackAbility("PUSHBACK", 1);
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "QUANTUM OVERLOAD":
                // Needs a lane. The playing team's beam for that lane shows its first stage for a
                // quarter second, then switches to the second stage, which stays up until the end
                // of the case.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    phasersBlue1[(int)laneID].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(0.25f);
                    phasersBlue1[(int)laneID].gameObject.SetActive(false);
                    phasersBlue2[(int)laneID].gameObject.SetActive(true);
                }
                else
                {
                    phasersYellow1[(int)laneID].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(0.25f);
                    phasersYellow1[(int)laneID].gameObject.SetActive(false);
                    phasersYellow2[(int)laneID].gameObject.SetActive(true);
                }

                int collateralDamage = 0;
                // Troops to destroy once the phaser has hit
                List<TroopSprite> markForDestroy = new List<TroopSprite>();
                // Every non-stealthed troop in the lane, friend or foe, is marked for death and
                // adds 1 to the player's own commander damage. Three troops, one stealthed, mean
                // two deaths and 2 damage.
                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    if (troopSprite.card.HasAbility("STEALTH"))
                    {
                        troopSprite.ShoutAbility("STEALTH");
                    }
                    else
                    {
                        collateralDamage++;
                        markForDestroy.Add(troopSprite);
                    }
                }

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // The damage goes to the playing team's commander and is started without
                    // waiting; its isTakingDamage flag is polled before the beams go out.
                    StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(collateralDamage, card.cardName));
                }
                else
                {
                    StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(collateralDamage, card.cardName));
                }

                // The pause is skipped in turbo mode, so shouts are cleared and deaths start at
                // once.
                if (!The.One.persistenceMgr.isTurboMode)
                {
	                yield return new WaitForSeconds(1.0f);
                }

                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    troopSprite.StopShouting();
                }

                foreach (TroopSprite troopSprite in markForDestroy)
                {
                    // Health is set straight to 0, and the death animation plays without going
                    // through AdjustHealth.
                    troopSprite.troop.healthPoints = 0; //slaying it
                    troopSprite.UpdateApHpText();
                    troopSprite.StopShouting();
                    StartCoroutine(troopSprite.AnimateDeath());
                }

                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

                // Both commanders' damage flags are polled, so the beams stay visible until the
                // damage animation finishes.
                while(The.One.battleMgr.CommanderBlue.isTakingDamage)
                    yield return null;

                while (The.One.battleMgr.CommanderYellow.isTakingDamage)
                    yield return null;

                deactivateAllPhasers();
                break;
            case "REALITY SCRAMBLE":
                // Needs a lane. Every non-stealthed troop there, of either team, swaps its attack
                // and health. Outside turbo mode a magic animation is played and awaited first; in
                // turbo mode the swap happens at once.
                if (troopSpritesInLane.Count > 0)
                {
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        foreach (TroopSprite troopSprite in troopSpritesInLane)
                        {
                            if (troopSprite.card.HasAbility("STEALTH"))
                            {
                                troopSprite.ShoutAbility("STEALTH");
                            }
                            else
                            {
                                troopSprite.effectSprite.gameObject.SetActive(true);
                                troopSprite.effectSprite.PlayAnim("magic");
                            }
                        }

                        foreach (TroopSprite troopSprite in troopSpritesInLane)
                        {
                            while (troopSprite.effectSprite.IsAnimating())
                                yield return null;
                        }
                    }

                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        if (!troopSprite.card.HasAbility("STEALTH"))
                        {
                            // Live stats are swapped and written to both troop and card, and max
                            // health becomes the new health. A 2 AP / 5 HP troop becomes 5 AP / 2
                            // HP with max 2, and a 0 AP troop ends with 0 health before its death
                            // check.
                            int hp = troopSprite.troop.healthPoints;
                            int ap = troopSprite.troop.attackPoints;
                            troopSprite.card.attackPoints = hp;
                            troopSprite.card.healthPoints = ap;
                            troopSprite.card.maxHealthPoints = ap;
                            troopSprite.troop.attackPoints = hp;
                            troopSprite.troop.healthPoints = ap;
                            troopSprite.UpdateApHpText();
                            troopSprite.ShowBuffIcon();
                            troopSprite.ShowDebuffIcon();
                        }
                    }

                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(false);
                    }

                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        troopSprite.StopShouting();
                        StartCoroutine(troopSprite.CheckForDeath());
                        yield return null;
                    }

                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
            case "RECON ADVANCE!":
                // RECON ADVANCE! acts on the playing team's own hand. A turn belonging to neither
                // colour only logs a warning.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.ReconAdvance());
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.ReconAdvance());
                }
                else
                {
                    Debug.LogWarning("invalid team while executing RECON ADVANCE! tactic");
                }
                break;
            case "REMEMBER T-ZAN!":
                // Takes no lane. The effect name is recorded for the playing team in all three
                // lanes' activeEffects. Friendly troops get only an animation here; the card needs
                // at least one friendly troop anywhere to do anything.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.battleMgr.battlefield.activeEffects[LaneID.A][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
                    The.One.battleMgr.battlefield.activeEffects[LaneID.B][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
                    The.One.battleMgr.battlefield.activeEffects[LaneID.C][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        StartCoroutine(troopSprite.AnimateBuff());
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                            yield return null;
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "REVERSE TIME":
                // Takes no lane. Pulls every enemy back toward its own tube and closes the gaps
                // between them. Outside turbo mode a magic animation on every enemy plays and is
                // awaited before the move, and another plays after it.
                if (enemyTroopSprites.Count > 0)
                {
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                        foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                        {
                            enemyTroopSprite.effectSprite.gameObject.SetActive(true);
                            enemyTroopSprite.effectSprite.PlayAnim("magic");
                        }

                        foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                        {
                            while (enemyTroopSprite.effectSprite.IsAnimating())
                                yield return null;
                        }
                    }

                    for (int laneInt = (int)LaneID.A; laneInt <= (int)LaneID.C; laneInt++)
                    {
                        // Each lane is walked from the enemy's tube toward the player's side: from
                        // YellowTube leftward on Blue's turn, and from BlueTube rightward on
                        // Yellow's.
                        ZoneID startZoneID = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? ZoneID.YellowTube : ZoneID.BlueTube;
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)laneInt][startZoneID];

                        while (zone != null)
                        {
                            // For each empty zone, the search runs further in the same direction
                            // until it finds the nearest occupant not on the playing team. That
                            // troop is moved into this empty zone, so enemies are packed against
                            // their tube in their original order.
                            if (!zone.IsOccupied)
                            {
                                Zone nextZone = zone;
                                TroopSprite nearestEnemyTroopSprite = null;

                                while (nextZone != null && nearestEnemyTroopSprite == null)
                                {
                                    if (nextZone.IsOccupied && nextZone.Occupant.team != The.One.battleMgr.turnMgr.currentTeam)
                                    {
                                        nearestEnemyTroopSprite = nextZone.Occupant;
                                    }

                                    // The same neighbour direction is used for the search and for
                                    // the outer walk; that is how the search looks only at zones
                                    // the outer walk has not reached yet.
                                    nextZone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? nextZone.LeftNeighbor : nextZone.RightNeighbor;
                                }

                                if (nearestEnemyTroopSprite != null)
                                {
                                    // A size-2 troop needs two cells. The target zone is first
                                    // stepped one further, and the troop then fills it together
                                    // with the neighbour back toward the tube.
                                    if (nearestEnemyTroopSprite.card.troopSize == 2)
                                    {
                                        zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
                                    }

                                    // Size-1 troops get offset 0. A size-2 troop is shifted 11
                                    // units: -11 for a Blue troop and +11 for a Yellow one,
                                    // centring it across its two zones.
                                    int xOffset = ((nearestEnemyTroopSprite.card.troopSize - 1) * (nearestEnemyTroopSprite.team == Team.BlueTeam ? -11 : 11));
                                    nearestEnemyTroopSprite.transform.position =
                                        new Vector3(zone.transform.position.x + xOffset, nearestEnemyTroopSprite.transform.position.y, nearestEnemyTroopSprite.transform.position.z);

                                    // The old cells are cleared before the new ones are set. For a
                                    // size-2 troop, its second old cell lies on the same side as
                                    // the new second cell.
                                    nearestEnemyTroopSprite.zone.Occupant = null;

                                    if (nearestEnemyTroopSprite.card.troopSize == 2)
                                    {
                                        if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                                        {
                                            nearestEnemyTroopSprite.zone.RightNeighbor.Occupant = null;
                                        }
                                        else
                                        {
                                            nearestEnemyTroopSprite.zone.LeftNeighbor.Occupant = null;
                                        }
                                    }

                                    // The troop's zone reference and the zone's occupant are both
                                    // updated, so later scans find the troop at its new place.
                                    nearestEnemyTroopSprite.zone = zone;
                                    zone.Occupant = nearestEnemyTroopSprite;

                                    if( nearestEnemyTroopSprite.card.troopSize == 2)
                                    {
                                        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                                        {
                                            zone.RightNeighbor.Occupant = nearestEnemyTroopSprite;
                                        }
                                        else
                                        {
                                            zone.LeftNeighbor.Occupant = nearestEnemyTroopSprite;
                                        }
                                    }
                                }
                            }

                            // After a size-2 move, zone already points at the second cell, so this
                            // step continues past the whole troop.
                            zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
                        }
                    }

                    // RefreshGameObjectName runs only outside turbo mode, after the closing
                    // animation.
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Deploy);

                        foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                        {
                            enemyTroopSprite.effectSprite.PlayAnim("magic");
                        }

                        foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                        {
                            while (enemyTroopSprite.effectSprite.IsAnimating())
                                yield return null;

                            enemyTroopSprite.effectSprite.gameObject.SetActive(false);
                            enemyTroopSprite.RefreshGameObjectName();
                        }
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "SAUCER JACK":
                // Needs a lane. Takes over the closest enemy only if it is a vehicle and not
                // stealthed. A non-vehicle plays a poof on the troop itself, while a stealthed
                // troop or an empty lane plays the base poof.
                if (closestEnemyTroopSprite != null && !closestEnemyTroopSprite.card.HasAbility("STEALTH"))
                {
                    if (closestEnemyTroopSprite.card.troopType == Troop.Type.Vehicle)
                    {
                        if (!The.One.persistenceMgr.isTurboMode)
                        {
                            closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
                            closestEnemyTroopSprite.effectSprite.PlayAnim("magic");
                            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                            while (closestEnemyTroopSprite.effectSprite.IsAnimating())
                                yield return null;

                            closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
                        }

                        // As with MIND CONTROL, the team changes first and then the troop's
                        // land-mine check runs.
                        closestEnemyTroopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
                        yield return StartCoroutine(closestEnemyTroopSprite.CheckForEnemyLandMine());
                    }
                    else if (!The.One.persistenceMgr.isTurboMode)
                    {
                        closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
                        closestEnemyTroopSprite.effectSprite.PlayAnim("poof");
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

                        while (closestEnemyTroopSprite.effectSprite.IsAnimating())
                            yield return null;

                        closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    if (closestEnemyTroopSprite != null && closestEnemyTroopSprite.card.HasAbility("STEALTH"))
                    {
                        closestEnemyTroopSprite.ShoutAbility("STEALTH");
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                        yield return StartCoroutine(Poof(laneID));
                        closestEnemyTroopSprite.StopShouting();
                    }
                    else
                    {
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                        yield return StartCoroutine(Poof(laneID));
                    }
                }
	            break;
            case "SEND THE RESERVES!":
                // Deploys four RESERVE SOLDIER troops into the chosen lane one after another, each
                // waiting for the last.
                Card reserveSoldierUnitCard = The.One.csvMgr.GetCard("RESERVE SOLDIER");
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
                yield return StartCoroutine(
                    The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
                break;
            case "SET CHARGES!":
                // Needs a lane. Drops up to 3 mines for the playing team, passing 2 as the second
                // argument, into the first zones from the player's side that lack one of that
                // team's mines. Zones already mined are skipped without counting, so if only three
                // zones near the player are free, exactly those three get mines.
                int minesLaid = 0;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for (int i = (int)ZoneID.One; i < (int)ZoneID.YellowBase && minesLaid < 3; i++)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
                        {
                            zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
                            minesLaid++;
                        }
                    }
                }
                else
                {
                    for (int i = (int)ZoneID.NineTeen; i > (int)ZoneID.BlueBase && minesLaid < 3; i--)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
                        {
                            zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
                            minesLaid++;
                        }
                    }
                }

                // Any mines that are now set off are processed before the card finishes.
                if (The.One.battleMgr.battlefield.CheckForLandMines())
                {
                    yield return StartCoroutine(The.One.battleMgr.battlefield.ProcessLandMines());
                }
                break;
            case "SPACE DUMP":
                // Passes the counterspy check first, then places a SPACE GARBAGE trap card into
                // the opponent's hand.
                yield return StartCoroutine(CheckForCounterspy());
                if (!_counterspyHappened)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        yield return StartCoroutine(
                            The.One.battleMgr.cardHand.InsertTrapCard("SPACE GARBAGE")
                        );
                    }
                    else
                    {
                        yield return StartCoroutine(
                            The.One.battleMgr.cardHandYellow.InsertTrapCard("SPACE GARBAGE")
                        );
                    }
                }
                break;
            case "SPACE GARBAGE":
			    // When played, SPACE GARBAGE deals 1 damage to the commander of the team that did
			    // not play it. A turn belonging to neither colour only logs a warning.
			    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			    {
                    yield return StartCoroutine(
				        The.One.battleMgr.CommanderYellow.Damage(1, card.cardName)
                    );
			    }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(
                        The.One.battleMgr.CommanderBlue.Damage(1, card.cardName)
                    );
                }
                else
                {
                    Debug.LogWarning("invalid team while executing SPACE GARBAGE tactic");
                }
                break;
            case "SPORE BURST":
                // Takes no lane. Every mutate in all lanes, of either team, gains +1 attack, +1
                // health and +1 max health, and the case waits for all troop effect animations.
                if (mutateTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in mutateTroopSprites)
                    {
                        troopSprite.troop.attackPoints++;
                        troopSprite.card.attackPoints++;
                        troopSprite.troop.healthPoints++;
                        troopSprite.card.healthPoints++;
                        troopSprite.card.maxHealthPoints++;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }

                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "STRAFING RUN!":
                // Runs like GUERRILLA STRIKE! with its own runner, and each ground enemy it passes
                // loses 2 health instead of 1.
                Vector3 strafingRunStartPos = Vector3.zero;
                Vector3 strafingRunEndPos = Vector3.zero;

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }

                // This runner flies higher than GUERRILLA STRIKE's. The hits still step once per
                // zone.
                strafingRunLaneRunner.StartRun(strafingRunStartPos, strafingRunEndPos, 31.0f);

                StartCoroutine(The.One.soundMgr.StrafingRun());

                List<TroopSprite> strafingRunTargets = new List<TroopSprite>();

                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for(int i = (int)ZoneID.One; i <= (int)ZoneID.NineTeen; i++)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !strafingRunTargets.Contains(zone.Occupant))
                        {
                            if (zone.Occupant.card.HasAbility("FLYING"))
                            {
                                zone.Occupant.ShoutAbility("FLYING");
                            }
                            else if (zone.Occupant.card.HasAbility("STEALTH"))
                            {
                                zone.Occupant.ShoutAbility("STEALTH");
                            }
                            else
                            {
                                strafingRunTargets.Add(zone.Occupant);
                                StartCoroutine(zone.Occupant.AdjustHealth(-2));
                            }
                        }

                        yield return new WaitForSeconds(strafingRunLaneRunner.AdjustedAnimLength / 19);
                    }
                }
                else
                {
                    for(int i = (int)ZoneID.NineTeen; i >= (int)ZoneID.One; i--)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];

                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !strafingRunTargets.Contains(zone.Occupant))
                        {
                            if (zone.Occupant.card.HasAbility("FLYING"))
                            {
                                zone.Occupant.ShoutAbility("FLYING");
                            }
                            else if (zone.Occupant.card.HasAbility("STEALTH"))
                            {
                                zone.Occupant.ShoutAbility("STEALTH");
                            }
                            else
                            {
                                strafingRunTargets.Add(zone.Occupant);
                                StartCoroutine(zone.Occupant.AdjustHealth(-2));
                            }
                        }

                        yield return new WaitForSeconds(strafingRunLaneRunner.AdjustedAnimLength / 19);
                    }
                }

                while (strafingRunLaneRunner.isAnimating)
                    yield return null;

                foreach (TroopSprite troopSprite in strafingRunTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                        yield return null;
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                        yield return null;
                }

                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    troopSprite.StopShouting();
                }

                foreach (TroopSprite troopSprite in strafingRunTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }

                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                    
                break;
            case "TELEPATH RECON":
                // Each visible enemy loses 1 attack; with a lane passed this covers only that
                // lane, without one all lanes.
                if (enemyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        if (troopSprite.card.HasAbility("STEALTH"))
                        {
                            troopSprite.ShoutAbility("STEALTH");
                        }
                        else
                        {
                            troopSprite.troop.attackPoints--;

                            // Troop and card attack are each clamped at 0 separately, so an enemy
                            // already at 0 stays at 0 but still shows the debuff animation.
                            if (troopSprite.troop.attackPoints < 0)
                            {
                                troopSprite.troop.attackPoints = 0;
                            }

                            troopSprite.card.attackPoints--;

                            if (troopSprite.card.attackPoints < 0)
                            {
                                troopSprite.card.attackPoints = 0;
                            }

                            troopSprite.UpdateApHpText();
                            StartCoroutine(troopSprite.AnimateDebuff());
                            troopSprite.ShowDebuffIcon();
                        }
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }

                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.StopShouting();
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(PoofAll());
                }
                break;
            case "TRANSPORT SEAL":
                // Needs a lane. The effect is recorded for the playing team, and SealLane is
                // called on the same lane with the other team.
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                The.One.battleMgr.battlefield.activeEffects[laneID][The.One.battleMgr.turnMgr.currentTeam].Add("TRANSPORT SEAL");
                The.One.battleMgr.battlefield.SealLane(laneID, Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam));
                break;
            case "UNSTABLE PHASER!":
                // Takes no lane. All three first-stage beams of the playing team show for a
                // quarter second, then switch to the second stage.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    phasersBlue1[1].gameObject.SetActive(true);
                    phasersBlue1[2].gameObject.SetActive(true);
                    phasersBlue1[3].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(0.25f);
                    phasersBlue1[1].gameObject.SetActive(false);
                    phasersBlue1[2].gameObject.SetActive(false);
                    phasersBlue1[3].gameObject.SetActive(false);
                    phasersBlue2[1].gameObject.SetActive(true);
                    phasersBlue2[2].gameObject.SetActive(true);
                    phasersBlue2[3].gameObject.SetActive(true);
                }
                else
                {
                    phasersYellow1[1].gameObject.SetActive(true);
                    phasersYellow1[2].gameObject.SetActive(true);
                    phasersYellow1[3].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(0.25f);
                    phasersYellow1[1].gameObject.SetActive(false);
                    phasersYellow1[2].gameObject.SetActive(false);
                    phasersYellow1[3].gameObject.SetActive(false);
                    phasersYellow2[1].gameObject.SetActive(true);
                    phasersYellow2[2].gameObject.SetActive(true);
                    phasersYellow2[3].gameObject.SetActive(true);
                }

			    if(The.One.battleMgr.turnMgr.currentTeam==Team.BlueTeam)
			    {
                    // The player's own commander takes 1 damage first. The enemy commander takes 4
                    // only if the player's commander is still above 0 health afterwards.
                    yield return StartCoroutine(
                        The.One.battleMgr.CommanderBlue.Damage(1, card.cardName)
                    );
				    if(The.One.battleMgr.CommanderBlue.currentHp>0)
				    {
                        yield return StartCoroutine(
                            The.One.battleMgr.CommanderYellow.Damage(4, card.cardName)
                        );
				    }
			    }
			    else
			    {
                    yield return StartCoroutine(
				        The.One.battleMgr.CommanderYellow.Damage(1, card.cardName)
                    );
				    if(The.One.battleMgr.CommanderYellow.currentHp>0)
				    {
                        yield return StartCoroutine(
                            The.One.battleMgr.CommanderBlue.Damage(4, card.cardName)
                        );
				    }
			    }

                deactivateAllPhasers();
			    break;
		    case "VOLATILE BLOOD!":
                // Needs a lane. Every troop in it, friend or foe, gains SELF DESTRUCT with value
                // 3. The magic animation is skipped in turbo mode, but the buff icon is always
                // shown.
                if (troopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        troopSprite.card.AddAbility("SELF DESTRUCT", 3);
                        if (!The.One.persistenceMgr.isTurboMode)
                        {
                            StartCoroutine(troopSprite.AnimateMagic());
                        }
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                            yield return null;
                    }
                }
                else if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                    yield return StartCoroutine(Poof(laneID));
                }
                break;
        }

        // Write to game log
        if (laneID == LaneID.LENGTH)
        { // no specific lane was passed
            // Logs the team and card name, for example "BlueTeam used ARMOR COLUMN! on lane A"
            // when a lane was passed.
            The.One.gameLogMgr.WriteLine(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName);
        }
        else
        { // there was a specific lane passed in
            The.One.gameLogMgr.WriteLine(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName + " on lane " + laneID);
        } 

        // Only Blue's plays reach the medal, score, calc and tutorial handlers, the save and the
        // input re-enable.
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
            The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);
            The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);

            if(The.One.gameMgr.isTutorial)
            {
                The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
            }

            // The save runs only outside the tutorial and outside debug builds, so playing a card
            // in the editor does not write a game in progress.
            if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
            {
			    The.One.persistenceMgr.SaveGameInProgress();
			}

            // Outside the on-rails tutorial, input is turned back on: the dashboard only during
            // the Deployment phase, and the numerals and Blue's cards always.
            if (!The.One.gameMgr.isOnRailsTutorial)
            {
                if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
                {
                    The.One.battleMgr.dashboard.EnableAll();
                }

                The.One.battleMgr.calcLogic.EnableAllNumerals();
                The.One.battleMgr.cardHand.EnableAllCards();
            }
        }

        // Cleared last, so the flag a counterspy set during this card never affects the next one.
        _counterspyHappened = false;
    }

    /// <summary>
    /// Hides the twelve beam slots, like Reset, but leaves the orbital sprite alone and does not
    /// stop any coroutines.
    /// </summary>
    private void deactivateAllPhasers()
    {
        phasersBlue1[1].gameObject.SetActive(false);
        phasersBlue1[2].gameObject.SetActive(false);
        phasersBlue1[3].gameObject.SetActive(false);
        phasersBlue2[1].gameObject.SetActive(false);
        phasersBlue2[2].gameObject.SetActive(false);
        phasersBlue2[3].gameObject.SetActive(false);
        phasersYellow1[1].gameObject.SetActive(false);
        phasersYellow1[2].gameObject.SetActive(false);
        phasersYellow1[3].gameObject.SetActive(false);
        phasersYellow2[1].gameObject.SetActive(false);
        phasersYellow2[2].gameObject.SetActive(false);
        phasersYellow2[3].gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts a poof in each of the three lanes at once, then yields on each coroutine in turn. It
    /// therefore ends when all three have finished, taking about as long as the slowest rather than
    /// the sum of the three.
    /// </summary>
    public IEnumerator PoofAll()
    {
        List<Coroutine> poofLoops = new List<Coroutine>();

        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            poofLoops.Add(StartCoroutine(Poof((LaneID)i)));
        }

        foreach (Coroutine poofLoop in poofLoops)
        {
            yield return poofLoop;
        }
    }

    /// <summary>
    /// Borrows an effect object from the bomb pool and shows it at the playing team's base zone in
    /// the given lane. It plays the poof animation and fail sound, then returns the object to the
    /// pool once the animation stops.
    /// </summary>
    public IEnumerator Poof(LaneID laneID)
    {
        GameObject bombEffectGO = The.One.bombEffectPool.Pop();
        ZoneID zoneID = (The.One.battleMgr.turnMgr.currentTeam ==
                         Team.BlueTeam) ? ZoneID.BlueBase : ZoneID.YellowBase;
        bombEffectGO.transform.SetParent(The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][zoneID].transform);
        // The offset is in the base zone's local space, since the object was just parented to that
        // zone. UpdateZ then refreshes its depth for the new place.
        bombEffectGO.transform.localPosition = new Vector3(11.5f, 5.5f, 0);
        bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();

        PackedSprite bombSprite = bombEffectGO.GetComponent<PackedSprite>();
        bombSprite.PlayAnim("poof");
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        while (bombSprite.IsAnimating())
            yield return null;

        // The object goes back to the pool only after the animation ends. It is still parented to
        // the base zone at that point.
        The.One.bombEffectPool.Add(bombEffectGO);
    }

    /// <summary>
    /// Looks in the opponent's hand for COUNTERSPY cards. For each one found, it deploys that
    /// card's troop into all three lanes for the opponent, waits for every deploy and effect
    /// animation, discards the card and sets the flag. With no such card the flag keeps its value,
    /// so Execute's end-of-call reset matters.
    /// </summary>
    private IEnumerator CheckForCounterspy()
    {
        if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
        {
            List<CombatCard> counterspyCards = The.One.battleMgr.cardHand.CardsWithAbility("COUNTERSPY");

            foreach (CombatCard combatCard in counterspyCards)
            {
                for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
                {
                    // The three lane deploys run together. WaitForAllTroopsToStopDeploying is what
                    // holds the check until they are all done.
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(combatCard.card, (LaneID)i, Team.BlueTeam));
                }

                yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopDeploying());

                yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

                // Each COUNTERSPY card is discarded after its troops are on the field, so a hand
                // holding two of them deploys six troops in total.
                The.One.battleMgr.cardHand.Discard(combatCard.gameObject);

                _counterspyHappened = true;
            }
        }
        else
        {
            // Mirrors the Yellow-turn branch: when Blue plays, Yellow's hand is searched and its
            // troops are deployed for Yellow.
            List<CombatCardYellow> counterspyCards = The.One.battleMgr.cardHandYellow.CardsWithAbility("COUNTERSPY");

            foreach (CombatCardYellow combatCard in counterspyCards)
            {
                for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
                {
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(combatCard.card, (LaneID)i, Team.YellowTeam));
                }

                yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopDeploying());

                yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

                The.One.battleMgr.cardHandYellow.Discard(combatCard.gameObject);

                _counterspyHappened = true;
            }
        }
    }
}
