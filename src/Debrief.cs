/*
 * Runs the post-battle debrief panel: Victory or Defeat resets and centres it, shows the opposing
 * commander's portrait, plays a theme and a speech line, then runs DisplayResults. On a victory,
 * DisplayResults drops up to three loot cards through DropCard, adds up experience through a chain
 * of bonuses and multipliers, shows medals and level-ups, and saves progress. Each dropped name is
 * kept in _droppedCardNames, which SaveState and RestoreState persist, so a resumed victory shows
 * the same drops instead of rolling new ones. Reset returns pooled cards and blanks every label,
 * and every exit path calls it before opening the next screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;

public class Debrief : MonoBehaviour
{
    #region Unity Inspector Variables

    /// <summary>
    /// Placed at the top edge of the screen by InitLayout.
    /// </summary>
    public GameObject enemyGO;
    public SpriteText avatarSpeechText;

    /// <summary>
    /// Shown only by Defeat; victoryGO is shown only by Victory.
    /// </summary>
    public GameObject defeatGO;
    public UIButton redHazeButton;
    /// <summary>
    /// Indexed by the opposing commander enum cast to int; Reset skips null slots, but Victory and
    /// Defeat do not.
    /// </summary>
    public PackedSprite[] victoriousPortraits;
    public GameObject tapAnywhereLabelGO;
    /// <summary>
    /// Leaves the screen the same way as the main menu button, through LevelSelectTapped.
    /// </summary>
    public UIButton tapAnywhereButton;

    public GameObject victoryGO;
    public BTButton blueBackground;
    public BTButton scoreboardBackground;
    public PackedSprite victoryBanner;
    public GameObject lootGO;
    public SpriteText extraLootLabel;

    /// <summary>
    /// Hidden by Reset and shown again only at the very end of a victory tally.
    /// </summary>
    public UIButton MainMenuButton;
    public UIButton FunClubJoinButton;
    public PackedSprite[] defeatedPortraits;

    /// <summary>
    /// Parallel to medalTexts and medalTextsMini by index; the length of this list caps how many
    /// medals are shown, so the two text lists must be at least as long.
    /// </summary>
    public List<PackedSprite> medalSprites;
    public List<SpriteText> medalTexts;
    public List<SpriteText> medalTextsMini;

    public List<PackedSprite> newMedalSprites;

    /// <summary>
    /// Only one of each full/mini pair is active, chosen by the camera's squished flag in
    /// InitLayout and again for medals.
    /// </summary>
    public SpriteText combatPointsText;
    public SpriteText combatPointsTextMini;

    public SpriteText victoryPointsText;
    public SpriteText victoryPointsTextMini;

    /// <summary>
    /// Instantiated once per numeral drop; Reset destroys loot children whose names contain
    /// "Numeral", and Unity names clones after the prefab, so the prefab name must contain that
    /// word.
    /// </summary>
    public GameObject numberCardPrefab;
    public GameObject levelUpGO;
    public SpriteText levelUpNewLevelText;
    public SpriteText levelUpLootText;

    /// <summary>
    /// Left holds labels and right holds values, appended line by line in step so each label lines
    /// up with its value.
    /// </summary>
    public SpriteText finalScoreLeftText;
    public SpriteText finalScoreRightText;

    /// <summary>
    /// Shown when a club slot is teased to a player without the club.
    /// </summary>
    public GameObject clubButton;

    #endregion

    #region Member Variables

    /// <summary>
    /// Card names in drop order: entries 0 to 2 are the three loot slots and entry 3 is the
    /// level-20 bonus drop. An empty string stands for a teased club slot, which keeps the later
    /// indexes aligned.
    /// </summary>
    List<string> _droppedCardNames = new List<string>();
    /// <summary>
    /// Pooled cards currently on show; Reset pushes them back into combatCardPool.
    /// </summary>
    List<CombatCard> _droppedCards = new List<CombatCard>();
    bool _isVictory;
    /// <summary>
    /// Slot positions added by DisplayResults; Reset replaces the list so repeated debriefs don't
    /// keep appending.
    /// </summary>
    List<Vector2> _cardPositions = new List<Vector2>();
    /// <summary>
    /// Counts DropCard calls for one slot, including retries; it must be zeroed before each
    /// top-level drop because the 100 and 150 thresholds in DropCard read it.
    /// </summary>
    int _recursionCount;

    #endregion

    #region Init

    public void Awake()
    {
        // Buttons call back by method name string, so renaming these methods breaks the buttons
        // without a compile error.
        MainMenuButton.scriptWithMethodToInvoke = this;
        MainMenuButton.methodToInvoke = "LevelSelectTapped";

        FunClubJoinButton.scriptWithMethodToInvoke = this;
        FunClubJoinButton.methodToInvoke = "FunClubJoinTapped";

        tapAnywhereButton.scriptWithMethodToInvoke = this;
        tapAnywhereButton.methodToInvoke = "LevelSelectTapped";
        // Resetting here hides the panel off screen and blanks all labels before the first battle
        // ends.
        Reset();
    }

    public void SaveState(ES2Writer writer)
    {
        // The key must match the one RestoreState reads.
        writer.Write(_droppedCardNames, "db-dcns");
    }

    public void RestoreState(ES2Reader reader)
    {
        // Replaces the list wholesale; DisplayResults then reuses these names slot by slot instead
        // of rolling new cards.
        _droppedCardNames = reader.ReadList<string>("db-dcns");
    }

    public void InitLayout()
    {
        // The enemy art is pinned at y = half screen height, the top edge; the tap label below is
        // pinned at the negative of that value, the bottom edge.
        enemyGO.transform.localPosition = new Vector3(0, The.One.mainCamera.screenHalfHeightMagnified, enemyGO.transform.localPosition.z);

        // Squished screens use the mini point labels and hide the full ones; other screens do the
        // reverse.
        if (The.One.mainCamera.isSquished)
        {
            combatPointsText.gameObject.SetActive(false);
            combatPointsTextMini.gameObject.SetActive(true);

            victoryPointsText.gameObject.SetActive(false);
            victoryPointsTextMini.gameObject.SetActive(true);
        }
        else
        {
            combatPointsTextMini.gameObject.SetActive(false);
            combatPointsText.gameObject.SetActive(true);

            victoryPointsTextMini.gameObject.SetActive(false);
            victoryPointsText.gameObject.SetActive(true);
        }
        tapAnywhereLabelGO.transform.localPosition = new Vector3(0, -The.One.mainCamera.screenHalfHeightMagnified, tapAnywhereLabelGO.transform.localPosition.z);
    }

    #endregion

    #region Internal Logic

    public void Reset()
    {
        // Deletes this save file, if present, on every reset, including the one from Awake.
        if (ES2.Exists("asg.txt")) { ES2.Delete("asg.txt"); }
        Util.MoveOffScreen(gameObject);
        // Numeral cards were instantiated and are destroyed, while card shells are recycled rather
        // than destroyed.
        foreach (Transform child in lootGO.gameObject.transform)
        {
            if (child.name.Contains("Numeral"))
            {
                Destroy(child.gameObject);
            }
            if (child.name.Contains("CardShell"))
            {
                child.gameObject.GetComponent<CombatCard>().Recycle();
            }
        }
        _cardPositions = new List<Vector2>();
        foreach (PackedSprite medal in medalSprites)
        {
            medal.gameObject.SetActive(false);
        }
        foreach (SpriteText medalText in medalTexts)
        {
            medalText.gameObject.SetActive(false);
        }
        foreach (SpriteText medalText in medalTextsMini)
        {
            medalText.gameObject.SetActive(false);
        }
        foreach (PackedSprite medal in newMedalSprites)
        {
            medal.gameObject.SetActive(false);
        }
        levelUpGO.SetActive(false);
        avatarSpeechText.Text = string.Empty;
        combatPointsText.Text = string.Empty;
        combatPointsTextMini.Text = string.Empty;
        victoryPointsText.Text = string.Empty;
        victoryPointsTextMini.Text = string.Empty;
        levelUpLootText.Text = string.Empty;
        finalScoreLeftText.Text = string.Empty;
        finalScoreRightText.Text = string.Empty;
        extraLootLabel.gameObject.SetActive(false);
        MainMenuButton.gameObject.SetActive(false);
        clubButton.SetActive(false);
        // Hands each dropped card back to the pool that DropCard pops from.
        foreach (CombatCard drop in _droppedCards)
        {
            The.One.combatCardPool.Add(drop.gameObject);
        }
        _droppedCards = new List<CombatCard>();
        _isVictory = false;
        for (int i = 0; i < victoriousPortraits.Length; i++)
        {
            if (victoriousPortraits[i] != null)
            {
                victoriousPortraits[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < defeatedPortraits.Length; i++)
        {
            if (defeatedPortraits[i] != null)
            {
                defeatedPortraits[i].gameObject.SetActive(false);
            }
        }
    }

    public IEnumerator Victory()
    {
        // Saved before Reset and before any drop, then saved again after each drop inside
        // DropCard.
        The.One.persistenceMgr.SaveVictoryInProgress();
        
        Reset();

        defeatGO.SetActive(false);
        victoryGO.SetActive(true);

        The.One.persistenceMgr.LoadPrefs();
        Util.CenterOnScreen(gameObject);
        _isVictory = true;
        The.One.soundMgr.StopAll();
        // Waits one frame after showing the panel before the portrait and theme come in.
        yield return null;

        // The portrait index is the commander enum cast to int.
        defeatedPortraits[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive(true);

        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.ThemeVictory);
        // The speech runs on its own coroutine, alongside DisplayResults rather than before it.
        StartCoroutine(The.One.speechMgr.DebriefSpeakAndWait("DEFEAT"));
        yield return StartCoroutine(DisplayResults());
    }

    //aka player failed to destroy en hq
    public IEnumerator Defeat()
    {
        Reset();

        The.One.persistenceMgr.LoadPrefs();

        Util.CenterOnScreen(gameObject);
        // The red haze is 20 units wider and taller than the screen so it covers the edges.
        redHazeButton.width = The.One.mainCamera.screenWidthMagnified + 20;
        redHazeButton.height = The.One.mainCamera.screenHeightMagnified + 20;

        redHazeButton.UpdateCamera();
        defeatGO.SetActive(true);
        victoryGO.SetActive(false);
        _isVictory = false;
        The.One.soundMgr.StopAll();
        yield return null;

        victoriousPortraits[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive(true);
        
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.ThemeDefeat);
        StartCoroutine(The.One.speechMgr.DebriefSpeakAndWait("VICTORY"));
        // With _isVictory false, DisplayResults only waits three seconds; the player leaves
        // through the tap-anywhere button.
        yield return StartCoroutine(DisplayResults());
    }

    public IEnumerator DisplayResults()
    {
        // Lets the theme and speech play first; on a defeat nothing follows this wait.
        yield return new WaitForSeconds(3);
        if (_isVictory)
        {
            // The starting level and xpToAfterNext are read before any drop or experience is
            // added, so the cap later on uses pre-battle values.
            The.One.xpMgr.RefreshLevelInfo();
            int levelBefore = The.One.xpMgr.levelInfo.level;
            int xpEarned = 0;

            int xpToAfterNext = The.One.xpMgr.NeededForLevelAfterNext();

            The.One.deckMgr.LoadLibrary();
            // Three slot positions at x = -121, -40 and 41; the third slot is the club slot
            // (funClub true).
            _cardPositions.Add(new Vector2(-121, -1));
            _cardPositions.Add(new Vector2(-40, -1));
            _cardPositions.Add(new Vector2(41, -1));
            // The tutorial drops two fixed cards, ignores their return values and never reads
            // restored names, so a resumed tutorial adds them again.
            if (The.One.gameMgr.isTutorial)
            {
                _recursionCount = 0;
                DropCard(_cardPositions[0], false, "COMMANDO", CardRarity.None, true);
                yield return new WaitForSeconds(.8f);
                _recursionCount = 0;
                DropCard(_cardPositions[1], false, "SMC GRUNT", CardRarity.None, true);
                yield return new WaitForSeconds(.8f);
            }
            else
            {
                // For each slot, a restored name is reused with addToLibrary false, so it is
                // neither added to the library nor recorded a second time. Example: restored
                // ["A","B"] shows A and B in slots 0 and 1, while slot 2 rolls fresh and appends.
                _recursionCount = 0;
                string cardNameToDrop = string.Empty;
                bool addToLibrary = true;
                if (_droppedCardNames.Count > 0)
                {
                    cardNameToDrop = _droppedCardNames[0];
                    addToLibrary = false;
                }
                // DropCard returns the surplus value of a duplicate, so repeat cards feed the
                // experience subtotal.
                xpEarned += DropCard(_cardPositions[0], false, cardNameToDrop, CardRarity.None, addToLibrary);
                yield return new WaitForSeconds(.8f);
                _recursionCount = 0;
                cardNameToDrop = string.Empty;
                addToLibrary = true;
                if (_droppedCardNames.Count > 1)
                {
                    cardNameToDrop = _droppedCardNames[1];
                    addToLibrary = false;
                }
                xpEarned += DropCard(_cardPositions[1], false, cardNameToDrop, CardRarity.None, addToLibrary);
                yield return new WaitForSeconds(.8f);
                _recursionCount = 0;
                cardNameToDrop = string.Empty;
                addToLibrary = true;
                if (_droppedCardNames.Count > 2)
                {
                    cardNameToDrop = _droppedCardNames[2];
                    addToLibrary = false;
                }
                xpEarned += DropCard(_cardPositions[2], true, cardNameToDrop, CardRarity.None, addToLibrary);
                yield return new WaitForSeconds(.8f);
            }

            if (The.One.gameMgr.isTutorial)
            {
                int tutorialPoints = 0;
                // Tutorial points are paid only the first time; the table value is rounded up with
                // Math.Ceiling.
                if (!The.One.persistenceMgr.tutorialPointsGot)
                {
                    //If tutorial points haven't been awarded yet, get points 
                    tutorialPoints = (int)Math.Ceiling(The.One.csvMgr.scoreAmountDict["TUTORIAL"]);
                    
                }
                xpEarned += tutorialPoints;
                combatPointsText.Text = "TUTORIAL COMPLETE: " + tutorialPoints;
                combatPointsTextMini.Text = "TUTORIAL COMPLETE: " + tutorialPoints;
                
                //tag for future runs
                The.One.persistenceMgr.tutorialPointsGot = true;
            }
            else
            {
                // Outside the tutorial, the battle's current score goes straight into the
                // subtotal.
                xpEarned += The.One.battleMgr.scoreMgr.currentScore;
                combatPointsText.Text = "COMBAT POINTS: " + The.One.battleMgr.scoreMgr.currentScore;
                combatPointsTextMini.Text = "COMBAT POINTS: " + The.One.battleMgr.scoreMgr.currentScore;

            }
                

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);
            if (!The.One.gameMgr.isTutorial)
            {
                victoryPointsText.Text = "TURN " + The.One.battleMgr.turnMgr.currentTurnCounts[1] + " VICTORY: ";
                victoryPointsTextMini.Text = "TURN " + The.One.battleMgr.turnMgr.currentTurnCounts[1] + " VICTORY: ";
                int victoryPoints = 0;
                // The bonus key depends on the player's turn count: 2 to 10 picks VICTORY_IN_<n>,
                // over 10 picks VICTORY_IN_OVER_10, and 1 or less picks VICTORY_IN_1. Example: a
                // turn-7 win reads VICTORY_IN_7, and 12.3 becomes 13.
                if (The.One.battleMgr.turnMgr.currentTurnCounts[1] > 1
                    && The.One.battleMgr.turnMgr.currentTurnCounts[1] <= 10)
                {
                    victoryPoints = (int)Math.Ceiling(The.One.csvMgr.scoreAmountDict["VICTORY_IN_" + The.One.battleMgr.turnMgr.currentTurnCounts[1]]);
                }
                else if (The.One.battleMgr.turnMgr.currentTurnCounts[1] > 10)
                {
                    victoryPoints = (int)Math.Ceiling(The.One.csvMgr.scoreAmountDict["VICTORY_IN_OVER_10"]);
                }
                else
                {
                    victoryPoints = (int)Math.Ceiling(The.One.csvMgr.scoreAmountDict["VICTORY_IN_1"]);
                }
                xpEarned += victoryPoints;

                victoryPointsText.Text += victoryPoints.ToString();
                victoryPointsTextMini.Text += victoryPoints.ToString();
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
                yield return new WaitForSeconds(.12f);

                //See if we need to upgrade the collector medal
                if (!The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains("COLLECTOR") || !The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains("EPIC COLLECTOR"))
                {
                    List<string> commanderCards = The.One.csvMgr.GetCardNamesByOwner(The.One.gameMgr.opposingCommanderCardOwnerName);
                    Dictionary<string, int> myLibrary = The.One.deckMgr.LoadLibraryDict();
                    if (!The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains("COLLECTOR"))
                    {
                        //remove those cards we already have 1x
                        for (int i = commanderCards.Count - 1; i >= 0; i--)
                        {
                            if (myLibrary.ContainsKey(commanderCards[i]))
                            {
                                commanderCards.RemoveAt(i);
                            }
                        }

                        //if we don't have any cards to remove, award the collector award
                        if (commanderCards.Count == 0)
                        {
                            The.One.medalMgr.isCollector = true;
                        }
                    }
                    else if (!The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains("EPIC COLLECTOR"))
                    {
                        //remove those cards we already have 3x
                        for (int i = commanderCards.Count - 1; i >= 0; i--)
                        {
                            if (myLibrary.ContainsKey(commanderCards[i]) && myLibrary[commanderCards[i]] >= 3)
                            {
                                commanderCards.RemoveAt(i);
                            }
                        }

                        //if we don't have any cards to remove, award the epic collector award
                        if (commanderCards.Count == 0)
                        {
                            The.One.medalMgr.isEpicCollector = true;
                        }
                    }
                }

                // DropCard checked medalsAwardedThisBattle before this call, so the loot rolls saw
                // whatever medalMgr held at that point.
                The.One.medalMgr.AwardMedals();
                for (int i = 0; i < The.One.medalMgr.medalsAwardedThisBattle.Count && i < medalSprites.Count; i++)
                {
                    medalTexts[i].gameObject.SetActive(!The.One.mainCamera.isSquished);
                    medalTextsMini[i].gameObject.SetActive(The.One.mainCamera.isSquished);

                    medalSprites[i].gameObject.SetActive(true);
                    // The medal name serves as the sprite animation name and as both label texts.
                    medalSprites[i].PlayAnim(The.One.medalMgr.medalsAwardedThisBattle[i]);
                    medalTexts[i].Text = The.One.medalMgr.medalsAwardedThisBattle[i];
                    medalTextsMini[i].Text = The.One.medalMgr.medalsAwardedThisBattle[i];

                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
                    yield return new WaitForSeconds(.12f);
                }
            }

            // Clears medal state after display; the tutorial path reaches this too.
            The.One.medalMgr.Reset();

            finalScoreLeftText.Text = "XP SUBTOTAL:";
            finalScoreLeftText.Text += System.Environment.NewLine;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            // Appends to a value cleared by Reset, so the first line holds only the subtotal.
            finalScoreRightText.Text += xpEarned;
            finalScoreRightText.Text += System.Environment.NewLine;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            //Apply Calculord Rating Multiplier
            finalScoreLeftText.Text += "CALCULORD RATING OF " + The.One.battleMgr.calculordRatingMgr.calculordRating.ToString() + ":";
            finalScoreLeftText.Text += System.Environment.NewLine;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            // The rating is clamped to 0–18 to build the CALCULORD_RATING_<n> key, while the label
            // shows the raw rating. Example: subtotal 250 with multiplier 1.5 gives 375.
            float calculordRatingMultiplier = The.One.csvMgr.scoreAmountDict["CALCULORD_RATING_" + Mathf.Clamp(The.One.battleMgr.calculordRatingMgr.calculordRating, 0, 18)];
            // Math.Round rounds half to even by default, so 5 × 0.5 = 2.5 becomes 2, not 3.
            xpEarned = Convert.ToInt32(Math.Round(xpEarned * calculordRatingMultiplier));

            finalScoreRightText.Text += "X " + calculordRatingMultiplier.ToString();
            finalScoreRightText.Text += System.Environment.NewLine;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            
            // The per-commander level multiplier comes from levelInfo refreshed before the drops;
            // the tutorial uses 1.
            float levelMultiplier = 1;
            if (!The.One.gameMgr.isTutorial)
            {
                levelMultiplier = The.One.xpMgr.levelInfo.multiplier[The.One.gameMgr.opposingCommander];
            }
            finalScoreLeftText.Text += "PLAYER LEVEL MODIFIER:";
            finalScoreLeftText.Text += System.Environment.NewLine;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            xpEarned = Convert.ToInt32(Math.Round(xpEarned * levelMultiplier));

            finalScoreRightText.Text += "X " + levelMultiplier.ToString();
            finalScoreRightText.Text += System.Environment.NewLine;
            // Below level 20, a total larger than xpToAfterNext adds only xpToAfterNext − 1, while
            // the label below still shows the full total. Example: 900 earned, 600 cap at level 5
            // gives AddXP(599) and a display of 900.
            if (xpEarned > xpToAfterNext && levelBefore < 20)
            {
                The.One.xpMgr.AddXP(xpToAfterNext - 1);
                
            }
            else
            {
                The.One.xpMgr.AddXP(xpEarned);
            }

            The.One.xpMgr.RefreshLevelInfo();

            int levelAfter = The.One.xpMgr.levelInfo.level;

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);


            

            finalScoreLeftText.Text += System.Environment.NewLine;
            finalScoreLeftText.Text += "TOTAL XP EARNED:";
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);
            finalScoreRightText.Text += System.Environment.NewLine;
            finalScoreRightText.Text += xpEarned;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DebriefScore);
            yield return new WaitForSeconds(.12f);

            // Shows each gained level in turn, holding 1.5 s between them but not after the last;
            // it runs only when the new level is 20 or below.
            if (levelAfter > levelBefore && levelAfter <= 20)
            {
                for (int i = levelBefore + 1; i <= levelAfter; i++)
                {
                    levelUpGO.SetActive(true);
                    XPLevel xpLevel = The.One.csvMgr.GetLevel(i);
                    levelUpNewLevelText.Text = xpLevel.level.ToString();
                    levelUpLootText.Text = xpLevel.levelUpFlavorText;
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.LevelUp);

                    if (i != levelAfter)
                    {
                        yield return new WaitForSeconds(1.5f);
                    }
                }

                // You just reached level 20. Time for a real treat!
                if (levelAfter == 20)
                {
                    List<string> libraryCardNames = The.One.deckMgr.LoadLibrary();
                    libraryCardNames.Add("TRAVEL HATEBIT");
                    The.One.deckMgr.SaveLibrary(libraryCardNames);
                }
            }

            // Keep dropping cards if you are past level 20.
            if (levelAfter > 20)
            {
                string cardNameToDrop = string.Empty;
                bool addToLibrary = true;
                if (_droppedCardNames.Count > 3)
                {
                    cardNameToDrop = _droppedCardNames[3];
                    addToLibrary = false;
                }
                DropCardLvl20(cardNameToDrop, addToLibrary);
                The.One.persistenceMgr.xp = The.One.csvMgr.GetLevel(20).xp;
                yield return new WaitForSeconds(.8f);
            }

            // Progress is saved before the dropped names are cleared, so an interruption before
            // this point replays the same drops.
            The.One.persistenceMgr.SavePrefs();

            //clear the dropped card names for the next victory.
            _droppedCardNames = new List<string>();
            // Deletes this save file once the victory is fully applied; the main menu button
            // appears only after that.
            if (ES2.Exists("dbv.txt")) { ES2.Delete("dbv.txt"); }
            MainMenuButton.gameObject.SetActive(true);
        }

    }

    public void LevelSelectTapped()
    {
        StartCoroutine(LoadLevelSelectLoop());
    }

    /// <summary>
    /// Each exit moves the panel away, resets it, fades out both end themes, waits half a second,
    /// restarts the main theme, then opens its target screen.
    /// </summary>
    public IEnumerator LoadLevelSelectLoop()
    {
        Util.MoveOffScreen(gameObject);
        Reset();
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeVictory);
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeDefeat);
        yield return new WaitForSeconds(.5f);
        The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
        The.One.mainMenu.Show();
    }

    public void DeckEditorTapped()
    {
        StartCoroutine(LoadDeckEditorLoop());
    }

    public IEnumerator LoadDeckEditorLoop()
    {
        Util.MoveOffScreen(gameObject);
        Reset();
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeVictory);
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeDefeat);
        yield return new WaitForSeconds(.5f);
        The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
        The.One.deckEditor.Show();
    }

    public void FunClubJoinTapped()
    {
        StartCoroutine(LoadStoreLoop());
    }

    public IEnumerator LoadStoreLoop()
    {
        Util.MoveOffScreen(gameObject);
        Reset();
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeVictory);
        The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeDefeat);
        yield return new WaitForSeconds(.5f);
        The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
        The.One.store.Show();
    }

    #endregion

    #region Card Drop Logic

    /// <summary>
    /// Drop a card based on the category and rarity.  addToLibrary should be false if the addition is being handled separately. 
    /// </summary>
    /// <returns>the amount of xp earned if a duplicate, 0 otherwise.</returns>
    /// <param name="cardPosition">Card position.</param>
    /// <param name="funClub">If set to <c>true</c> drop rares or above.</param>
    /// <param name="cardName">Card name.</param>
    /// <param name="rarity">Rarity.</param>
    /// <param name="addToLibrary">If set to <c>false</c> it won't add to the library here.</param>
    public int DropCard(Vector3 cardPosition, bool funClub = false, string cardName = "", CardRarity rarity = CardRarity.None, bool addToLibrary = true)
    {
        // If you don't have the funclub and you ask for a funclub card, return nothing for now.
        Dictionary<CardRarity, float> cardRarityRange = new Dictionary<CardRarity, float>();
        // Each table holds cumulative upper bounds for one random roll. Club owners get
        // 0.45/0.7/0.85, an UNDER SIEGE medal gives 0.2/0.5/0.75 and the default is
        // 0.65/0.83/0.92, with numerals above the last bound. Example: 0.8 under the default table
        // is Rare, since 0.65 < 0.8 ≤ 0.83.
        if (funClub && The.One.persistenceMgr.ownedSkus.Contains("funclub"))
        {
            cardRarityRange[CardRarity.Common] = 0.45f;
            cardRarityRange[CardRarity.Rare] = 0.7f;
            cardRarityRange[CardRarity.SuperRare] = 0.85f;
            cardRarityRange[CardRarity.Numeral] = 1f;
        }
        else if(funClub)
        {
           
            // The club slot is only teased here. Nothing is dropped and it adds no xp, but the slot
            // keeps its place in the saved drop names.
            clubButton.SetActive(true);
            // The placeholder is added only for a fresh drop, so restored slot indexes stay
            // aligned.
            if (addToLibrary) _droppedCardNames.Add(string.Empty);
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.ClubTeaser);
            return 0;
        }
        else if (The.One.medalMgr.medalsAwardedThisBattle.Contains("UNDER SIEGE"))
        {
            cardRarityRange[CardRarity.Common] = 0.2f;
            cardRarityRange[CardRarity.Rare] = 0.5f;
            cardRarityRange[CardRarity.SuperRare] = 0.75f;
            cardRarityRange[CardRarity.Numeral] = 1f;
        }
        else
        {
            cardRarityRange[CardRarity.Common] = 0.65f;
            cardRarityRange[CardRarity.Rare] = 0.83f;
            cardRarityRange[CardRarity.SuperRare] = 0.92f;
            cardRarityRange[CardRarity.Numeral] = 1f;
        }
       

        // Unity's float Random.Range includes both ends, so a roll of exactly 1 lands in Numeral.
        float randomNum = UnityEngine.Random.Range(0f, 1f);

        // A rarity is rolled only when the caller gave neither a rarity nor a name.
        if (rarity == CardRarity.None && cardName == string.Empty)
        {
            if (randomNum <= cardRarityRange[CardRarity.Common])
            {
                rarity = CardRarity.Common;
            }
            else if (randomNum <= cardRarityRange[CardRarity.Rare])
            {
                rarity = CardRarity.Rare;
            }
            else if (randomNum <= cardRarityRange[CardRarity.SuperRare])
            {
                rarity = CardRarity.SuperRare;
            }
            else  
            {
                rarity = CardRarity.Numeral;
            }
        }

        if (rarity != CardRarity.Numeral && cardName == string.Empty)
        {
            // Non-numeral drops pick a name from the opposing commander's cards of the chosen
            // rarity.
            cardName = The.One.csvMgr.GetRandomCardNameForOwnerAndRarity(The.One.gameMgr.opposingCommanderCardOwnerName, rarity);
        }

        // Incremented on every call, including recursive retries, and never reset inside this
        // method.
        _recursionCount++;

        int intName = 0;
        // A name that parses to a positive integer is treated as a numeral; on failure intName
        // stays 0, so "0" and negatives take the card path.
        Int32.TryParse(cardName, out intName);
        if (rarity == CardRarity.Numeral || intName > 0)
        {
            // card is a numeral.
            List<string> ownedValues = new List<string>();
            // Lists numerals 1 to 100 held at 8 or more copies and passes them to the number
            // picker.
            for (int i = 1; i <= 100; i++)
            {
                if (The.One.deckMgr.libraryNumeralIntDict.ContainsKey(i)
                    && The.One.deckMgr.libraryNumeralIntDict[i] >= 8)
                {
                    ownedValues.Add(i.ToString());
                }
            }
            CardRarity rarityForNumbers = CardRarity.Rare;
            // Numerals pick from Rare about 80% of the time and from SuperRare otherwise.
            if (UnityEngine.Random.Range(0f, 1f) > 0.8f)
            {
                rarityForNumbers = CardRarity.SuperRare;
            }
            string numberValue = cardName;
            if (numberValue == string.Empty)
            {
                numberValue = The.One.csvMgr.GetRandomNumberForOwnerAndRarity(The.One.gameMgr.opposingCommanderCardOwnerName, rarityForNumbers, ownedValues);
            }

            //if numbervalue is still empty (for P cards)
            if (numberValue != string.Empty)
            {


                GameObject newNumberGO = Instantiate(numberCardPrefab) as GameObject;
                newNumberGO.GetComponent<UIButton>().Text = numberValue;
                newNumberGO.transform.parent = lootGO.transform;
                // Numeral cards sit 40 right and 40 down from the slot position.
                newNumberGO.transform.localPosition = cardPosition + new Vector3(40, -40, 0);
                if (addToLibrary)
                {
                    The.One.deckMgr.AddCardToNumeralLibrary(numberValue);
                    _droppedCardNames.Add(numberValue);
                    // Saved after each drop so a resumed debrief replays this exact value.
                    The.One.persistenceMgr.SaveVictoryInProgress();
                }

                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
                // Numbers don't contribute xp anymore
                return 0;
            }
            
            if (_recursionCount < 150)
            {
                // The retry passes addToLibrary as its default true, even when the caller passed
                // false.
                return DropCard(cardPosition, funClub, string.Empty, CardRarity.None);
            }
            return 0;
        }

        // After 150 calls the fixed fallback card is used; from 101 to 150 the call retries with
        // Common forced, discarding the name already picked.
        if (_recursionCount > 150)
        {
            cardName = "SMC GRUNT";
        }
        else if (_recursionCount > 100)   // I think this can get us out of trouble.
        {
            return DropCard(cardPosition, funClub, string.Empty, CardRarity.Common, true); // if there are no duplicables, then the next rarity will have what we need to drop.
        }
        // An empty name here drops nothing and returns 0.
        if (!cardName.Equals(string.Empty))
        {
            int prevCopiesOwned = 0;
            if (The.One.deckMgr.libraryDict.ContainsKey(cardName))
            {
                prevCopiesOwned = The.One.deckMgr.libraryDict[cardName];
            }
            // if the card is 3x, we won't add it to the library, but we still want to drop it.
            bool isSurplus = false;
            // With three or more copies owned, the card is surplus and still shown; a DLC card is
            // rerolled as SuperRare instead.
            if (prevCopiesOwned >= 3)
            {
                Card thisCardCSV = The.One.csvMgr.GetCard(cardName);
                if (thisCardCSV.isDlc)
                {
                    return this.DropCard(cardPosition, funClub, string.Empty, CardRarity.SuperRare, true);
                }
                isSurplus = true;
            }

            // Popped from the shared pool and tracked in _droppedCards so Reset can return it.
            GameObject newCardGO = The.One.combatCardPool.Pop();
            CombatCard newCard = newCardGO.GetComponent<CombatCard>();
            newCard.tapEnabled = true;
            newCard.doubleTapEnabled = true;
            newCard.transform.parent = lootGO.transform;
            newCard.transform.localPosition = cardPosition;
            _droppedCards.Add(newCard);
            if (addToLibrary)
            {
                // Surplus cards are not added to the library, but their name is still recorded so
                // the slot replays.
                if (!isSurplus)
                {
                    The.One.deckMgr.AddCardToLibrary(cardName);
                    The.One.deckMgr.LoadLibrary();
                }
                _droppedCardNames.Add(cardName);
                The.One.persistenceMgr.SaveVictoryInProgress();
            }
            newCard.Configure(cardName, isSurplus, MainCamera.cardWidthMax, MainCamera.cardHeightMax);
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
            // The card's surplus value, set by Configure, becomes this slot's experience.
            return newCard.surplusValue;
        }
        return 0;
    }

    public int DropCardLvl20(string cardName = "", bool addToLibrary = true)
    {
        // Get all cards that aren't dlc.  Ignore dlc so we don't have to worry about packs not being purchased.
        List<string> eligibleCardNames = The.One.csvMgr.GetAllEligibleCardNames(true);
        foreach (KeyValuePair<string, int> entry in The.One.deckMgr.libraryDict)
        {
            if (eligibleCardNames.Contains(entry.Key) && entry.Value >= 3)
            {
                eligibleCardNames.Remove(entry.Key);
            }
        }
        if (eligibleCardNames.Count > 0)
        {
            // Pick a card for the player
            string eligibleCardName = cardName; // If we pass in a name, that means we're overriding for the earlier drops.  
            if (eligibleCardName == string.Empty)
            {
                eligibleCardName = eligibleCardNames[UnityEngine.Random.Range(0, eligibleCardNames.Count)];
            }

            GameObject newCardGO = The.One.combatCardPool.Pop();
            CombatCard newCard = newCardGO.GetComponent<CombatCard>();
            newCard.tapEnabled = true;
            newCard.doubleTapEnabled = true;
            newCard.transform.parent = lootGO.transform;
            // The bonus card uses a fixed position, the minimum card size and the extra-loot
            // label.
            newCard.transform.localPosition = new Vector3(-70, -77, newCard.transform.localPosition.z); ;
            newCard.Configure(eligibleCardName, false, MainCamera.cardWidthMin, MainCamera.cardHeightMin);
            extraLootLabel.gameObject.SetActive(true);
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
            _droppedCards.Add(newCard);
            if (addToLibrary)
            {
                The.One.deckMgr.AddCardToLibrary(eligibleCardName);
                The.One.deckMgr.LoadLibrary();
                _droppedCardNames.Add(eligibleCardName);
                The.One.persistenceMgr.SaveVictoryInProgress();
            }
        }
        else
        {
            // Maybe he has all the non-dlc cards.  Let's give him a dlc card.
            eligibleCardNames = The.One.csvMgr.GetAllEligibleCardNames(false);
            foreach (KeyValuePair<string, int> entry in The.One.deckMgr.libraryDict)
            {
                if (eligibleCardNames.Contains(entry.Key) && entry.Value >= 3)
                {
                    eligibleCardNames.Remove(entry.Key);
                }
            }
            if (eligibleCardNames.Count > 0)
            {
                
                string eligibleCardName = cardName; // If we pass in a name, that means we're overriding for the earlier drops.  
                if (eligibleCardName == string.Empty)
                {
                    eligibleCardName = eligibleCardNames[UnityEngine.Random.Range(0, eligibleCardNames.Count)];
                }

                GameObject newCardGO = The.One.combatCardPool.Pop();
                CombatCard newCard = newCardGO.GetComponent<CombatCard>();
                newCard.tapEnabled = true;
                newCard.doubleTapEnabled = true;
                newCard.transform.parent = lootGO.transform;
                newCard.transform.localPosition = new Vector3(-70, -77, newCard.transform.localPosition.z);
                newCard.Configure(eligibleCardName, false, MainCamera.cardWidthMin, MainCamera.cardHeightMin);
                extraLootLabel.gameObject.SetActive(true);
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
                _droppedCards.Add(newCard);
                if (addToLibrary)
                {
                    The.One.deckMgr.AddCardToLibrary(eligibleCardName);
                    The.One.deckMgr.LoadLibrary();
                    _droppedCardNames.Add(eligibleCardName);
                    The.One.persistenceMgr.SaveVictoryInProgress();
                }
            }
            else
            {
                // Nothing is dropped, and like every path this returns 0.
                Debug.LogWarning("already has all combat cards");
            }
        }
        return 0;
    }

    #endregion
}
