/*
 * Drives the yellow-team computer opponent's card-play phase. When a yellow turn starts,
 * StartTurnLoop sets a meta-point budget from the commander's per-turn table. PlayNextCard then
 * picks one affordable card from the yellow hand and chooses a lane using rules that depend on the
 * enemy commander. It shows and deploys that card and starts itself again until no card can be
 * played, after which the hand is dealt and the advancement phase begins. Before each deployment
 * the chosen card code and lane are stored and the game is saved, so SaveState and RestoreState
 * can resume an interrupted deployment. StartCombat or RestoreState must run before a turn so that
 * the commander info is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AI;

public class PlayerAI : MonoBehaviour
{
    /// <summary>
    /// Meta points the AI may still spend this turn. StartTurnLoop sets it, and each played card
    /// subtracts its metaCost; zero-cost cards leave it unchanged.
    /// </summary>
    private int _metaPointsThisTurn;
    /// <summary>
    /// Loaded for the opposing commander by StartCombat or RestoreState and read by StartTurnLoop
    /// and lane selection; it stays null until one of them runs.
    /// </summary>
    private CommanderInfo _commanderInfo;

    public GameObject cardHandGO;

    public CommanderInfo commanderInfo
    {
        get { return _commanderInfo; }
    }

    /// <summary>
    /// Card code and lane picked for the deployment in progress, plus whether one is in progress.
    /// PlayNextCard sets all three and saves before showing the card, then clears the flag and
    /// saves again once the card is deployed. A save taken in between therefore makes the next
    /// PlayNextCard replay the same card to the same lane.
    /// </summary>
    private string _nextCard = string.Empty;
    private LaneID _nextLaneID = LaneID.None;
    private bool _restoreMidDeployment = false;

    /// <summary>
    /// Runs as a Unity coroutine: it waits frame by frame until the CSV manager reports ready, then
    /// clears the per-turn state.
    /// </summary>
    public IEnumerator Start()
    {
        while (!The.One.csvMgr.isReady)
            yield return null;
        Reset();
    }

    /// <summary>
    /// Clears the pending card, lane and budget; it leaves _restoreMidDeployment and _commanderInfo
    /// untouched.
    /// </summary>
    public void Reset()
    {
        _nextCard = string.Empty;
        _nextLaneID = LaneID.None;
        _metaPointsThisTurn = 0;
    }

    /// <summary>
    /// Writes the four deployment fields under short tags that RestoreState reads back by the same
    /// tags. The commander info is not written; it is looked up again on restore.
    /// </summary>
    public void SaveState(ES2Writer writer)
    {
        writer.Write(_metaPointsThisTurn, "ai-mptt");
        writer.Write(_nextCard, "ai-nxcd");
        writer.Write((int)_nextLaneID, "ai-nxli");
        writer.Write(_restoreMidDeployment, "ai-rmdt");
    }

    public void RestoreState(ES2Reader reader)
    {
        _metaPointsThisTurn = reader.Read<int>("ai-mptt");
        _nextCard = reader.Read<string>("ai-nxcd");
        _nextLaneID = (LaneID)reader.Read<int>("ai-nxli");
        // Commander info is taken from the game manager's current opposing commander, so
        // gameMgr.opposingCommander must already hold the restored value when this runs.
        _commanderInfo = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander);
        _restoreMidDeployment = reader.Read<bool>("ai-rmdt");
    }

    /// <summary>
    /// Prepares for a new battle by clearing turn state and loading the opposing commander's info.
    /// _restoreMidDeployment is not cleared here.
    /// </summary>
    public void StartCombat()
    {
        Reset();
        _commanderInfo = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander);
    }

    /// <summary>
    /// Starts the AI turn only when the turn manager reports the yellow team's turn; blue turns are
    /// ignored here.
    /// </summary>
    public void TurnStartedEventHandler()
    {
        if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
        {
            StartCoroutine(StartTurnLoop());
        }
    }

    /// <summary>
    /// Sets up a yellow turn, then hands off to PlayNextCard, or straight to the advancement phase
    /// for pacifist commanders.
    /// </summary>
    public IEnumerator StartTurnLoop()
    {
        The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn = false;
        The.One.battleMgr.turnMgr.blueDamageDialogThisTurn = false; 

        // Waits for troop effect animations to finish and then for CSV data, before reading turn
        // counts and commander tables.
        yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        while (!The.One.csvMgr.isReady)
            yield return null;

        // Number of turns the yellow team has taken, used as the index into the commander's meta
        // table.
        int turn = The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.YellowTeam];

        if (!The.One.persistenceMgr.isTurboMode &&
            !The.One.persistenceMgr.pacifistCommanders)
        {
            yield return StartCoroutine(The.One.speechMgr.SpeakLoop("DEPLOYING", false, turn));
        }
        // The budget comes from meta[turn] with turn capped at 8. Turn 3 reads meta[3], while
        // turns 8, 9 and later all read meta[8], so the table needs at least nine entries.
        if (turn >= 8)
        {
            _metaPointsThisTurn = _commanderInfo.meta[8];
        }
        else
        {
            _metaPointsThisTurn = _commanderInfo.meta[turn];
        }
        // PSYCHIC ASSAULT among yellow's turn-start tactics halves the budget with integer
        // division, so 7 becomes 3.
        if (The.One.battleMgr.turnMgr.turnStartTactics[Team.YellowTeam].Contains("PSYCHIC ASSAULT"))
        {
            _metaPointsThisTurn = _metaPointsThisTurn / 2;
        }

        // Pacifist commanders play no cards: the hand is dealt and the advancement phase starts at
        // once.
        if (The.One.persistenceMgr.pacifistCommanders)
        {
            The.One.battleMgr.cardHandYellow.Deal();
            StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
        }
        else
        {
            // Started without yield, so this coroutine ends while card play continues in its own
            // coroutine.
            StartCoroutine(PlayNextCard());
        }
    }

    /// <summary>
    /// Plays at most one card per call and then starts itself again. The chain ends when no card is
    /// picked; the hand is then dealt, the game saved and the advancement phase begun.
    /// </summary>
    public IEnumerator PlayNextCard()
    {
        yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        CombatCardYellow selectedCombatCard = null;
        LaneID selectedLaneID = LaneID.None;

        // Zero-cost cards stay playable once the budget reaches 0, so this scan keeps the card
        // loop going when the budget alone would stop it.
        bool hasZeroMetaCostCards = false;
        foreach (HandPriority priority in The.One.battleMgr.cardHandYellow.cardHandBuckets.Keys)
        {
            foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.cardHandBuckets[priority])
            {
                if (combatCard.card.metaCost == 0)
                {
                    hasZeroMetaCostCards = true;
                }
            }
        }

        if (_metaPointsThisTurn > 0 || hasZeroMetaCostCards)
        {
            if (_restoreMidDeployment) //restore from a mid-deployment save
            {
                // On restore, the saved lane is used; the saved card sets it again when found, since
                // an affordable card before it in the scan runs lane selection.
                selectedLaneID = _nextLaneID;
            }

            // Set when the saved card is found, so that both loops stop and the saved card and
            // lane win over anything picked earlier in the scan.
            bool restoredCardFound = false;
            foreach (HandPriority priority in The.One.battleMgr.cardHandYellow.cardHandBuckets.Keys)
            {
                foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.cardHandBuckets[priority])
                {
                    // On restore, a card matching the saved code overrides any earlier pick. If no
                    // card matches, the usual selection rules below decide.
                    if (_restoreMidDeployment && combatCard.card.code == _nextCard)
                    {
                        selectedCombatCard = combatCard;
                        selectedLaneID = _nextLaneID;
                        restoredCardFound = true;
                        break;
                    }
                    // Only the first affordable card that passes the checks is kept; once
                    // selectedCombatCard is set, later cards are skipped. The exception is a lane
                    // check below that sets it back to null, which lets the scan try the next
                    // card. Order follows the enumeration of cardHandBuckets.
                    if (combatCard.card.metaCost <= _metaPointsThisTurn && selectedCombatCard == null)
                    {
                        // Instant tactics and PHALANX cards need no lane here, so selectedLaneID
                        // stays as it was: None, or the saved lane on restore. REVERSE TIME is
                        // taken only once UtilAI.EnemyHasAdvanced reports true.
                        if ((combatCard.card.role == CardRole.Tactic && combatCard.card.troopType == Troop.Type.Instant) || (combatCard.card.HasAbility("PHALANX")) )
                        {
                            if (combatCard.card.cardName != "REVERSE TIME" || (combatCard.card.cardName == "REVERSE TIME" && UtilAI.EnemyHasAdvanced()))
                            {
                                selectedCombatCard = combatCard;
                            }
                        }
                        else if (combatCard.card.role == CardRole.Tactic && combatCard.card.troopType == Troop.Type.AllLanes)
                        {
                            // All-lane tactics are kept only if UtilAI finds at least one valid
                            // lane for yellow; otherwise the card is skipped and logged.
                            if (UtilAI.CheckForAtLeastOneValidLane(combatCard.card, Team.YellowTeam))
                            {
                                selectedCombatCard = combatCard;
                            }
                            else
                            {
                                Debug.Log("no valid lane found for " + combatCard.card.cardName);
                            }
                        }
                        else
                        {
                            // Every other card needs a lane. It is selected first, bestLaneIDs is
                            // then filled by commander-specific rules, and the card is dropped
                            // again if no lane results.
                            selectedCombatCard = combatCard;
                            List<LaneID> bestLaneIDs = new List<LaneID>();
							// Tactics other than the five named ones use this first set of rules.
							// Troops, structures and those five tactics use the lane-stats rules
							// in the else branch.
							if (selectedCombatCard.card.role == CardRole.Tactic && selectedCombatCard.card.cardName != "ASTRO NINJAS!" && selectedCombatCard.card.cardName != "SEND THE RESERVES!" && selectedCombatCard.card.cardName != "ARMOR COLUMN!" && selectedCombatCard.card.cardName != "MUTATE INTRUDER!" && selectedCombatCard.card.cardName != "SET CHARGES!") {
								switch (_commanderInfo.enemyCommander) 
								{
									// For Uracillon, TRANSPORT SEAL goes to lane A while the blue
									// team's lane A is unsealed. Other tactics ask UtilAI for best
									// lanes with a filter list holding A.
									case EnemyCommander.Uracillon: if (selectedCombatCard.card.cardName == "TRANSPORT SEAL" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.BlueTeam,LaneID.A)) {
											bestLaneIDs.Add(LaneID.A);
										} else {
											List<LaneID> laneFilter = new List<LaneID>();
											laneFilter.Add(LaneID.A);
											bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, laneFilter);
										}
									break;
									// Fancybot picks a random lane. The int overload of
									// Random.Range excludes its maximum, so it yields 1, 2 or 3,
									// cast to LaneID.
									case EnemyCommander.Fancybot: bestLaneIDs.Add((LaneID)UnityEngine.Random.Range(1, 4)); break;
									// Other commanders use UtilAI's best lanes with no filter.
									default: bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, null); break;
								}
                            } else {
                                // Per-lane counts from yellow's side; the keys read below are
                                // friendlies, enemies and friendly non-structures.
                                Dictionary<string,int> statsLaneA = UtilAI.GetLaneStats(LaneID.A, Team.YellowTeam);
                                Dictionary<string,int> statsLaneB = UtilAI.GetLaneStats(LaneID.B, Team.YellowTeam);
                                Dictionary<string,int> statsLaneC = UtilAI.GetLaneStats(LaneID.C, Team.YellowTeam);
                                switch (_commanderInfo.enemyCommander) 
								{
                                    // SgtSlam and Fancybot accept every lane not sealed for
                                    // yellow; one is later picked at random.
                                    case EnemyCommander.SgtSlam: case EnemyCommander.Fancybot:
                                        if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.A)) {
                                            bestLaneIDs.Add(LaneID.A);
                                        }
                                        if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.B)) {
                                            bestLaneIDs.Add(LaneID.B);
                                        }
                                        if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                            bestLaneIDs.Add(LaneID.C);
                                        }
                                    break;
                                    case EnemyCommander.CplKrak:
                                        // For CplKrak, SECTION EIGHTER goes to lane B if it is
                                        // open. Other cards ask for best lanes with B in the
                                        // filter. A result that is empty or holds all three lanes
                                        // is replaced by the open lanes among A and C.
                                        if (selectedCombatCard.card.cardName == "SECTION EIGHTER" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B)) {
                                            bestLaneIDs.Add(LaneID.B);
                                        } else {
                                            List<LaneID> laneFilter = new List<LaneID>() { LaneID.B };
                                            bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, laneFilter);
                                            if (bestLaneIDs.Count == 0 || bestLaneIDs.Count == 3) {
                                                bestLaneIDs.Clear();
                                                if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.A)) {
                                                    bestLaneIDs.Add(LaneID.A);
                                                }
                                                if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                                    bestLaneIDs.Add(LaneID.C);
                                                }
                                            }
                                        }
                                    break;
                                    case EnemyCommander.Cytosinor:
                                        // Cytosinor takes the first open lane with no friendlies,
                                        // checking A then C. Otherwise it takes lane B if open;
                                        // failing that the list stays empty for the fallback
                                        // below.
                                        if (statsLaneA["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.A)) {
                                            bestLaneIDs.Add(LaneID.A);
                                        } else if (statsLaneC["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                            bestLaneIDs.Add(LaneID.C);
                                        } else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.B)) {
                                            bestLaneIDs.Add(LaneID.B);
                                        }
                                    break;
                                    case EnemyCommander.SgtBlok:
                                        // SgtBlok reinforces the weakest lane: advantage is
                                        // friendlies minus enemies, and the lowest wins, with ties
                                        // going to A, then B. With A at 2-1=1, B at 0-2=-2 and C
                                        // at 1-1=0, lane B is chosen. If A and B both fail their
                                        // checks, C is taken whenever it is open.
                                        int advantageLaneA = statsLaneA["friendlies"] - statsLaneA["enemies"];
                                        int advantageLaneB = statsLaneB["friendlies"] - statsLaneB["enemies"];
                                        int advantageLaneC = statsLaneC["friendlies"] - statsLaneC["enemies"];
                                        if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.A) && advantageLaneA <= advantageLaneB && advantageLaneA <= advantageLaneC) {
                                            bestLaneIDs.Add(LaneID.A);
                                        } else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.B) && advantageLaneB <= advantageLaneA && advantageLaneB <= advantageLaneC) {
                                            bestLaneIDs.Add(LaneID.B);
                                        } else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                            bestLaneIDs.Add(LaneID.C);
                                        }
                                    break;
                                    case EnemyCommander.Uracillon:
                                        // For Uracillon, ZERO CLONE goes to lane A if it is open.
                                        // Other cards use best lanes filtered by A, and an empty
                                        // or all-three result becomes the open lanes among B and
                                        // C.
                                        if (selectedCombatCard.card.cardName == "ZERO CLONE" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A)) {
                                            bestLaneIDs.Add(LaneID.A);
                                        } else {
                                            List<LaneID> laneFilter = new List<LaneID>() { LaneID.A };
                                            bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, laneFilter);
                                            if (bestLaneIDs.Count == 0 || bestLaneIDs.Count == 3) {
                                                bestLaneIDs.Clear();
                                                if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.B)) {
                                                    bestLaneIDs.Add(LaneID.B);
                                                }
                                                if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                                    bestLaneIDs.Add(LaneID.C);
                                                }
                                            }
                                        }
                                    break;
                                    case EnemyCommander.ShadowNerd:
                                        LaneID bestLaneID = LaneID.None;
                                        // ShadowNerd structures go to every open lane with no
                                        // friendly non-structures. If there is no such lane and
                                        // all three counts are nonzero, A is taken if open. B
                                        // replaces it when B's count is below A's, and C replaces
                                        // that when C's count is below B's.
                                        if (selectedCombatCard.card.role == CardRole.Structure) {
                                            if (statsLaneA["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A)) { bestLaneIDs.Add(LaneID.A); }
                                            if (statsLaneB["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B)) { bestLaneIDs.Add(LaneID.B); }
                                            if (statsLaneC["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C)) { bestLaneIDs.Add(LaneID.C); }
                                            if (bestLaneIDs.Count == 0 && statsLaneA["friendly non-structures"] != 0 && statsLaneB["friendly non-structures"] != 0 && statsLaneC["friendly non-structures"] != 0) {
                                                if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A)) { bestLaneID = LaneID.A; }
                                                if (statsLaneB["friendly non-structures"] < statsLaneA["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B)) { bestLaneID = LaneID.B; }
                                                if (statsLaneC["friendly non-structures"] < statsLaneB["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C)) { bestLaneID = LaneID.C; }
                                            }
                                        }
                                        else {
                                            // Other ShadowNerd cards go where friendly
                                            // non-structures are most numerous: A if it has any, B
                                            // if it has more than A, then C if it has more than
                                            // the current pick. B's count is the comparison when A
                                            // was not picked. Counts 0, 2, 1 pick B.
                                            if (statsLaneA["friendly non-structures"] > 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A)) { bestLaneID = LaneID.A; }
                                            if (statsLaneB["friendly non-structures"] > statsLaneA["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B)) { bestLaneID = LaneID.B; }
                                            if (statsLaneC["friendly non-structures"] > (bestLaneID == LaneID.A ? statsLaneA : statsLaneB)["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C)) { bestLaneID = LaneID.C; }
                                        }
                                        // A single pick is added. With no lane at all, ShadowNerd
                                        // falls back to UtilAI's unfiltered best lanes.
                                        if (bestLaneID != LaneID.None) { bestLaneIDs.Add(bestLaneID); }
                                        if (bestLaneIDs.Count == 0) {
                                            bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, null);
                                        }
                                    break;
                                    default:
                                        // Any other commander takes every open lane with no
                                        // friendlies.
                                        if (statsLaneA["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.A)) {
                                            bestLaneIDs.Add(LaneID.A);
                                        }
                                        if (statsLaneB["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.B)) {
                                            bestLaneIDs.Add(LaneID.B);
                                        }
                                        if (statsLaneC["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam,LaneID.C)) {
                                            bestLaneIDs.Add(LaneID.C);
                                        }
                                    break;
                                }
                            }
                            // Any rule that left the list empty falls back to UtilAI's unfiltered
                            // best lanes.
                            if (bestLaneIDs.Count == 0) {
                                bestLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, null);
                            }
                            string laneDebug = "determined " + bestLaneIDs.Count + " good lanes for " + combatCard.card.cardName + ":  ";
                            foreach (LaneID laneID in bestLaneIDs)
                            {
                                laneDebug += laneID + "  ";
                            }
                            // One candidate is used directly. Among several, Random.Range with int
                            // bounds picks each with equal chance, since it excludes the upper
                            // bound.
                            if (bestLaneIDs.Count == 1)
                            {
                                selectedLaneID = bestLaneIDs[0];
                            }
                            else if (bestLaneIDs.Count > 1)
                            {
                                selectedLaneID = bestLaneIDs[UnityEngine.Random.Range(0, bestLaneIDs.Count)];
                            }
                            else
                            {
                                // No candidate at all. For ordinary tactics Fancybot still picks a
                                // random lane, while other commanders drop the card so that the
                                // scan moves on.
                                if (combatCard.card.role == CardRole.Tactic && selectedCombatCard.card.cardName != "ASTRO NINJAS!" && selectedCombatCard.card.cardName != "SEND THE RESERVES!" && selectedCombatCard.card.cardName != "ARMOR COLUMN!" && selectedCombatCard.card.cardName != "MUTATE INTRUDER!" && selectedCombatCard.card.cardName != "SET CHARGES!")
                                {
                                    if (_commanderInfo.enemyCommander == EnemyCommander.Fancybot) {
                                        selectedLaneID = (LaneID)UnityEngine.Random.Range(1, 4);
                                    } else {
                                        selectedCombatCard = null;
                                    }
                                }
                                else
                                {
                                    // Troops, structures and the five named tactics fall back to a
                                    // random lane open for yellow. The five tactics ignore sealing
                                    // and may use any of A, B and C. With nothing open, the card
                                    // is dropped.
                                    List<LaneID> unsealedLanes = new List<LaneID>();
                                    for (int i = (int)LaneID.A; i <= (int)LaneID.C; ++i)
                                    {
                                        if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, (LaneID)i))
                                            unsealedLanes.Add((LaneID)i);
                                    }

                                    if (combatCard.card.role == CardRole.Tactic) {
                                        if (selectedCombatCard.card.cardName == "ASTRO NINJAS!" || selectedCombatCard.card.cardName == "SEND THE RESERVES!" || selectedCombatCard.card.cardName == "ARMOR COLUMN!" || selectedCombatCard.card.cardName == "MUTATE INTRUDER!" || selectedCombatCard.card.cardName == "SET CHARGES!") {
                                            unsealedLanes.Clear();
                                            unsealedLanes.Add(LaneID.A);
                                            unsealedLanes.Add(LaneID.B);
                                            unsealedLanes.Add(LaneID.C);
                                        }
                                    }

                                    if (unsealedLanes.Count > 0)
                                    {
                                        selectedLaneID = unsealedLanes[UnityEngine.Random.Range(0, unsealedLanes.Count)];
                                    }
                                    else
                                    {
                                        selectedCombatCard = null;
                                    }
                                }
                            }
                        }
                    }
                }
                // Leaves the outer bucket loop too once the saved card has been matched.
                if (restoredCardFound)
                    break;
            }

            if (selectedCombatCard != null)
            {
                // A fresh pick is recorded and the game saved before the card is shown or
                // deployed, so a reload in between replays this card to this lane. On restore the
                // saved values already stand.
                if (!_restoreMidDeployment)
                {
                    _nextCard = selectedCombatCard.card.code;
                    _nextLaneID = selectedLaneID;
                    _restoreMidDeployment = true;
                    if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
                        The.One.persistenceMgr.SaveGameInProgress();
                }

                // The cost is paid and the card leaves the hand before it is shown.
                _metaPointsThisTurn = _metaPointsThisTurn - selectedCombatCard.card.metaCost;
                The.One.battleMgr.cardHandYellow.Discard(selectedCombatCard.gameObject);

                The.One.expandedCard.Hide();


                // In normal mode the card is shown and the coroutine waits until the card pile's
                // selected card is cleared. In turbo mode only tactics are shown, for one second,
                // and troops deploy unseen.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    The.One.battleMgr.cardPileMgr.selectedCardGO = selectedCombatCard.gameObject;
                    The.One.expandedCard.aiDeploy = true;
                    The.One.expandedCard.Show(selectedCombatCard.card, true, true);
                    // This component's TapToContinue method is passed by name as the tap callback.
                    The.One.tapToContinue.Show(this, "TapToContinue", 78);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardPlay);

                    //wait for user to click Tap To Continue
                    while (The.One.battleMgr.cardPileMgr.selectedCardGO != null)
                        yield return null;

                    The.One.tapToContinue.Hide();
                    // Speaks a line for the played card on 30 of 100 draws, since Range(0,100)
                    // yields 0 to 99.
                    if (UnityEngine.Random.Range(0,100) < 30) {
                        StartCoroutine(The.One.speechMgr.SpeakLoop("AI " + selectedCombatCard.card.cardName, false, -1));
                    }
                }
                else
                {
                    if (selectedCombatCard.card.role == CardRole.Tactic)
                    {
                        The.One.expandedCard.aiDeploy = true;
                        The.One.expandedCard.Show(selectedCombatCard.card, true, true);
                        yield return new WaitForSeconds(1.0f);
                        The.One.expandedCard.Hide();
                        The.One.tapToContinue.Hide();
                    }
                }

                if (selectedCombatCard.card.role == CardRole.Tactic)
                {
                    // Instant and all-lane tactics are executed with LaneID.LENGTH instead of a
                    // real lane; other tactics use the chosen lane.
                    if (selectedCombatCard.card.troopType == Troop.Type.Instant || selectedCombatCard.card.troopType == Troop.Type.AllLanes)
                        yield return StartCoroutine(The.One.battleMgr.tactics.Execute(selectedCombatCard.card, LaneID.LENGTH));
                    else
                        yield return StartCoroutine(The.One.battleMgr.tactics.Execute(selectedCombatCard.card, selectedLaneID));
                }
                else
                {
                    // PHALANX cards deploy through DeployPhalanx without a lane; other troops go
                    // to the chosen lane.
                    if (selectedCombatCard.card.HasAbility("PHALANX"))
                        yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(selectedCombatCard.card));
                    else
                        yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(selectedCombatCard.card, selectedLaneID, Team.None));
                }

                // Gimmick cards are recycled; other cards are parented under the yellow discard
                // pile at its origin.
                if (selectedCombatCard.isGimmick)
                    selectedCombatCard.Recycle();
                else
                {
                    selectedCombatCard.gameObject.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
                    selectedCombatCard.gameObject.transform.localPosition = Vector3.zero;
                }

                // Deployment is done, so the pending record is cleared and saved before the next
                // card is considered. The recursive call then picks the following card with the
                // reduced budget.
                _restoreMidDeployment = false;
                if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
                    The.One.persistenceMgr.SaveGameInProgress();

                yield return StartCoroutine(PlayNextCard());
            }
            else
            {
                // No card could be placed: deal, clear any pending restore, save, then hand over
                // to the advancement phase.
                The.One.battleMgr.cardHandYellow.Deal();
                _restoreMidDeployment = false;
                if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
                    The.One.persistenceMgr.SaveGameInProgress();
                StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
            }
        }
        else
        {
            // Same ending when the budget is spent and no zero-cost card is in the hand.
            The.One.battleMgr.cardHandYellow.Deal();
            _restoreMidDeployment = false;
            if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
                The.One.persistenceMgr.SaveGameInProgress();
            StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
        }
    }

    /// <summary>
    /// Tap callback registered by name in PlayNextCard; it hides the expanded card.
    /// </summary>
    public void TapToContinue()
    {
        The.One.expandedCard.Hide();
    }
}
