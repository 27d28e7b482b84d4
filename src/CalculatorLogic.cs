/*
 * Runs the numeral calculator of a battle: it builds a draw pile from a deck, deals numerals into
 * up to nine card slots, and combines a selected numeral with a tapped one through add, subtract
 * or multiply. It also detects a Calculord when a card use leaves no numeral showing. Selection
 * state lives in selectedNumeral and selectedOperatorButton, which the tap handlers and
 * ClearTapped keep in step with the dashboard buttons. Dealing runs one DealCard coroutine per
 * slot, and spawningNumerals counts those still running so callers can wait for zero before
 * saving. Turn flags and slot contents are written to and read back from saved games under fixed
 * keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CalculatorLogic : MonoBehaviour
{
    /// <summary>
    /// Slots are indexed 0 to 8 in row order from the top left; Length is not a slot but the count,
    /// 9, used as a loop bound.
    /// </summary>
    public enum CardSlot { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight, Length }

    public CardHandNumbers cardHandNumerals;
    public DashboardRight dashboardRight;

    /// <summary>
    /// _deck holds the deck as strings, including the ten locked numerals; _drawPile is rebuilt
    /// from it on each deal and shrinks as numerals are drawn.
    /// </summary>
    private List<string> _deck = new List<string>();
    private List<int> _drawPile = new List<int>();
    /// <summary>
    /// Highest slot index that Tactician scans when looking for a slot to fill.
    /// </summary>
    private CardSlot _maxPosition = CalculatorLogic.CardSlot.BottomRight;

    public bool isReady { get; set; }

    // was a Numeral calculord in this turn?
    public bool isCalculord { get; set; }

    // has the player calculord'ed once and is out of moves?
    public bool isDoubleCalculord { get; set; }

    public bool isOverloaded { get; set; }
    public int numeralsUsedThisOperation { get; set; }
    public int numeralsUsedThisTurn { get; set; }
    public Numeral selectedNumeral { get; set; }
    public DashboardButton selectedOperatorButton { get; set; }
    /// <summary>
    /// Number of DealCard coroutines still running; callers poll it until it reaches zero.
    /// </summary>
    public int spawningNumerals { get; set; }

    CardSlot maxPosition
    {
        get
        {
            return _maxPosition;
        }
        set
        {
            _maxPosition = value;
        }
    }

    /// <summary>
    /// Clears the turn counters and flags and resets every slot's numeral; the deck and draw pile
    /// are left as they are.
    /// </summary>
    public void Reset()
    {
        this.isCalculord = false;
        this.isDoubleCalculord = false;
        this.isOverloaded = false;
        this.numeralsUsedThisOperation = 0;
        this.numeralsUsedThisTurn = 0;
        this.spawningNumerals = 0;

        foreach (Numeral numeral in cardHandNumerals.numerals)
            numeral.Reset();
    }

    public void SaveState(ES2Writer writer)
    {
        writer.Write(this._deck, "c-nmdk");
        writer.Write(this._drawPile, "c-drpl");
        writer.Write(this.isCalculord, "c-iscl");
        writer.Write(this.isDoubleCalculord, "c-isdc");
        writer.Write(this.isOverloaded, "c-isol");
        writer.Write(this.numeralsUsedThisOperation, "c-nuto");
        writer.Write(this.numeralsUsedThisTurn, "c-nutt");

        // Slot data is saved as three dictionaries keyed by slot index 0 to 8: current value,
        // original value and whether the slot's object is active.
        Dictionary<int,int> numeralBySlot = new Dictionary<int, int>();
        Dictionary<int,int> originalNumeralBySlot = new Dictionary<int, int>();
        Dictionary<int,bool> isActiveBySlot = new Dictionary<int, bool>();

        for (int i = 0; i < (int)CardSlot.Length; ++i)
        {
            numeralBySlot[i] = cardHandNumerals.numerals[i].numeral;
            originalNumeralBySlot[i] = this.cardHandNumerals.numerals[i].originalNumeral;
            isActiveBySlot[i] = this.cardHandNumerals.numerals[i].gameObject.activeSelf;
        }
        writer.Write(numeralBySlot, "c-cnms");
        writer.Write(originalNumeralBySlot, "c-cons");
        writer.Write(isActiveBySlot, "c-cnac");
    }
    
    public void RestoreState(ES2Reader reader)
    {
        this._deck = reader.ReadList<string>("c-nmdk");
        this._drawPile = reader.ReadList<int>("c-drpl");
        this.isCalculord = reader.Read<bool>("c-iscl");
        this.isDoubleCalculord = reader.Read<bool>("c-isdc");
        this.isOverloaded = reader.Read<bool>("c-isol");
        this.numeralsUsedThisOperation = reader.Read<int>("c-nuto");
        this.numeralsUsedThisTurn = reader.Read<int>("c-nutt");

        Dictionary<int,int> numeralBySlot = reader.ReadDictionary<int,int>("c-cnms");
        Dictionary<int,int> originalNumeralBySlot = reader.ReadDictionary<int,int>("c-cons");
        Dictionary<int,bool> isActiveBySlot = reader.ReadDictionary<int,bool>("c-cnac");
        for (int i = 0; i < (int)CardSlot.Length; ++i)
        {
            // Each value is applied only if its key was saved, so a slot missing from the save
            // keeps its current contents.
            if (originalNumeralBySlot.ContainsKey(i))
                cardHandNumerals.numerals[i].originalNumeral = originalNumeralBySlot[i];
            if (numeralBySlot.ContainsKey(i))
                cardHandNumerals.numerals[i].numeral = numeralBySlot[i];

            // A saved slot is shown or hidden as it was saved, until the -9999 check resets it.
            if ((numeralBySlot.ContainsKey(i)) && (originalNumeralBySlot.ContainsKey(i)) && isActiveBySlot.ContainsKey(i))
            {
                this.cardHandNumerals.numerals[i].gameObject.SetActive(isActiveBySlot[i]);
                this.cardHandNumerals.numerals[i].Deselect();
            }
            if (this.cardHandNumerals.numerals[i].originalNumeral == -9999)
            {
                this.cardHandNumerals.numerals[i].Reset();
            }
        }
    }

    /// <summary>
    /// Waits frame by frame until the CSV manager is ready, then loads the named deck, adds the
    /// locked numerals and builds the draw pile.
    /// </summary>
    public IEnumerator LoadCSVDeck(string deckName)
    {
        while (!The.One.csvMgr.isReady)
            yield return null;

        this._deck = The.One.csvMgr.GetDeck(deckName);
        AddLockedNumerals();
        CopyDeckAsDrawPile();
    }

    /// <summary>
    /// Does the same as LoadCSVDeck, but takes the deck from the deck manager at once, without
    /// waiting.
    /// </summary>
    public void LoadPlayerPrefDeck(string deckName)
    {
        this._deck = The.One.deckMgr.LoadDeck(deckName);
        this.AddLockedNumerals();
        this.CopyDeckAsDrawPile();
    }

    /// <summary>
    /// Appends the numerals 1 through 10 to the loaded deck, so the draw pile always contains at
    /// least these ten values.
    /// </summary>
    private void AddLockedNumerals()
    {
        _deck.Add("1");
        _deck.Add("2");
        _deck.Add("3");
        _deck.Add("4");
        _deck.Add("5");
        _deck.Add("6");
        _deck.Add("7");
        _deck.Add("8");
        _deck.Add("9");
        _deck.Add("10");
    }

    private void CopyDeckAsDrawPile()
    {
        _drawPile = new List<int>();

        foreach (string numStr in _deck)
        {
            // Entries that do not parse as integers are dropped.
            int num = -999;
            // Values of -999 or below are dropped as well; for example "12" is kept, while "x" and
            // "-1000" are not.
            if (int.TryParse(numStr, out num) && num > -999)
                _drawPile.Add(num);
        }
    }
    
    /// <summary>
    /// A non-negative specificNumeral is returned as is and leaves the pile untouched. Otherwise a
    /// random entry is removed and returned, so values are drawn without replacement until the next
    /// Deal rebuilds the pile; an empty pile yields -1.
    /// </summary>
    public int Draw(int specificNumeral = -1)
    {
        if (specificNumeral >= 0)
            return specificNumeral;

        int numeral = -1;

        if (_drawPile.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _drawPile.Count);
            numeral = _drawPile[index];
            _drawPile.RemoveAt(index);
        }

        return numeral;
    }

    public void Deal()
    {
        // reset between every turn - taken out of the deck for this turn
        CopyDeckAsDrawPile();

        // After a Calculord this turn the larger Calculord size is used. Slots 0 to calculatorSize
        // - 1 are filled; a size of 6 fills TopLeft through MiddleRight.
        int calculatorSize = (isCalculord ? The.One.xpMgr.levelInfo.maxCalcSizeCalculord : The.One.xpMgr.levelInfo.maxCalcSize);

        for (int i = 0; i < calculatorSize; ++i)
        {
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so each DealCard
            // has already incremented spawningNumerals when Deal returns. In turbo mode the card
            // appears without yielding, and the counter drops back at once.
            StartCoroutine(DealCard((CardSlot)i));
        }

        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.GenerateCard);
    }

    public IEnumerator DealCard(CardSlot cardSlot, int specificNumeral = -1, bool animate = true)
    {
        spawningNumerals++;

        Numeral numeral = cardHandNumerals.numerals[(int)cardSlot];
        numeral.numeral = Draw(specificNumeral);
        numeral.gameObject.SetActive(true);

        if (animate && !The.One.persistenceMgr.isTurboMode)
            yield return numeral.StartCoroutine(numeral.AnimateAppearLoop());
        else
            numeral.AppearInstantly();

        spawningNumerals--;
    }

    public IEnumerator Tactician(int numeral)
    {
        CardSlot slot = CardSlot.TopLeft;

        // The scan runs from maxPosition down to 0 and the last match wins, so the lowest-index
        // slot whose originalNumeral is -9999 is chosen. With matches in slots 2 and 5 it picks
        // slot 2; with no match it keeps TopLeft.
        for (int slotInt = (int)maxPosition; slotInt >= 0; --slotInt)
        {
            if (cardHandNumerals.numerals[slotInt].originalNumeral == -9999)
                slot = (CardSlot)slotInt;
        }

        // A non-negative numeral goes through DealCard's specificNumeral and is placed directly,
        // without drawing from the pile.
        yield return StartCoroutine(DealCard(slot, numeral));
    }

    /// <summary>
    /// Handles three cases: tapping a second numeral, tapping the selected numeral again to
    /// deselect it, and selecting a first numeral.
    /// </summary>
    public void NumeralTapped(Numeral numeral)
    {
        if (selectedNumeral != null && selectedNumeral != numeral)
        {
            if (The.One.gameMgr.isTutorial)
                The.One.battleMgr.tutorialMgr.NumeralTappedEventHandler(numeral);

            selectedNumeral.Deselect();

            // With an operator chosen, the result replaces the tapped numeral and the first one is
            // hidden. The selected value is the left operand: selecting 3, tapping subtract, then
            // tapping 5 leaves -2 in the second slot. Without an operator, the tap only moves the
            // selection.
            if (selectedOperatorButton != null)
            {
                if (selectedOperatorButton == dashboardRight.addButton)
                {
                    numeral.numeral = selectedNumeral.numeral + numeral.numeral;
                }   
                else if (selectedOperatorButton == dashboardRight.subtractButton)
                {
                    numeral.numeral = selectedNumeral.numeral - numeral.numeral;
                }   
                else if (selectedOperatorButton == dashboardRight.multiplyButton)
                {
                    numeral.numeral = selectedNumeral.numeral * numeral.numeral;
                }

                selectedOperatorButton.Reset();
                selectedOperatorButton = null;
                selectedNumeral.gameObject.SetActive(false);
                // Each combination adds one to the count for the current operation; the card use
                // that ends the operation adds one more before folding it into the turn total.
                numeralsUsedThisOperation++;
            }

            selectedNumeral = numeral;
        }
        else if (selectedNumeral != null && selectedNumeral == numeral)
        {
            selectedNumeral.Deselect();
            selectedNumeral = null;

            if (selectedOperatorButton != null)
            {
                selectedOperatorButton.Reset();
                selectedOperatorButton = null;
            }
        }
        else
        {
            if (The.One.gameMgr.isTutorial)
                The.One.battleMgr.tutorialMgr.NumeralTappedEventHandler(numeral);

            selectedNumeral = numeral;
        }
    }

    public void OperatorButtonTapped(DashboardButton operatorButton)
    {
        // Tapping an operator with no numeral selected, or tapping the chosen operator again,
        // clears the operator choice.
        if (selectedNumeral == null || selectedOperatorButton == operatorButton)
        {
            operatorButton.Deselect();
            selectedOperatorButton = null;
        }
        else
        {
            // Only one operator stays highlighted: the other two are deselected before the new one
            // is recorded.
            if (operatorButton == dashboardRight.addButton)
            {
                dashboardRight.subtractButton.Deselect();
                dashboardRight.multiplyButton.Deselect();
            }
            else if (operatorButton == dashboardRight.subtractButton)
            {
                dashboardRight.addButton.Deselect();
                dashboardRight.multiplyButton.Deselect();
            }
            else if (operatorButton == dashboardRight.multiplyButton)
            {
                dashboardRight.subtractButton.Deselect();
                dashboardRight.addButton.Deselect();
            }
            else
            {
                Debug.LogWarning("unknown operator button tapped");
            }

            selectedOperatorButton = operatorButton;

            if (The.One.gameMgr.isTutorial)
                The.One.battleMgr.tutorialMgr.MathButtonTappedEventHandler(operatorButton);
        }
    }

    public void ClearTapped()
    {
        // Does nothing while the clear button is not tap-enabled.
        if ((dashboardRight.clearButton.tapEnabled))
        {
            The.One.medalMgr.ClearTappedEventHandler();

            if (The.One.gameMgr.isTutorial)
                The.One.battleMgr.tutorialMgr.ClearTappedEventHandler();

            selectedOperatorButton = null;
            selectedNumeral = null;

            dashboardRight.addButton.Deselect();
            dashboardRight.subtractButton.Deselect();
            dashboardRight.multiplyButton.Deselect();
            dashboardRight.clearButton.Deselect();

            // Every slot is cleared, and all cards are enabled again at the end.
            foreach (Numeral numeral in cardHandNumerals.numerals)
                numeral.Clear();

            // Clearing gives back the operators that an overload took.
            if (isOverloaded)
            {
                isOverloaded = false;
                dashboardRight.addButton.uiButton.controlIsEnabled = true;
                dashboardRight.subtractButton.uiButton.controlIsEnabled = true;
                dashboardRight.multiplyButton.uiButton.controlIsEnabled = true;
            }

            The.One.battleMgr.cardHand.EnableAllCards(); 
        }
    }

    public void CardSuccessfullyUsedEventHandler(Card card)
    {
        // Only the blue team's card uses touch the calculator.
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            // reset calculator numeral, operator, and numberSelected
            if (selectedNumeral != null)
            {
                selectedNumeral.Reset();
                selectedNumeral = null;
            }

            selectedOperatorButton = null;
            dashboardRight.addButton.Deselect();
            dashboardRight.subtractButton.Deselect();
            dashboardRight.multiplyButton.Deselect();

            // increase numerals used
            numeralsUsedThisOperation++;
            // The numeral spent on the card counts toward the operation; for example, two
            // combinations followed by a card use add 3 to the turn total.
            numeralsUsedThisTurn += numeralsUsedThisOperation;
            numeralsUsedThisOperation = 0;

            // apply calculord
            // calculord can only trigger through math operations, not the tactician

            bool numeralsEmpty = true;

            // we iterate backwards to start checking for the bottommost function first.
            for (int i = cardHandNumerals.numerals.Count - 1; i >= 0; i--)
            {
                Numeral numeral = cardHandNumerals.numerals[i];

                // An active numeral means the calculator is not empty; each active one is
                // re-baked.
                if (numeral.gameObject.activeInHierarchy)
                {
                    numeralsEmpty = false;
                    numeral.ReBake();
                }
            }

            // A Calculord needs every numeral gone and a card without the TACTICIAN ability. A
            // second one in the same turn marks a double Calculord and scores CALCULORD_BONUS_2
            // instead of CALCULORD_BONUS_1.
            if ((numeralsEmpty) && (!card.HasAbility("TACTICIAN")))
            {
                if (isCalculord)
                {
                    // this is a double calculord
                    isDoubleCalculord = true;

                    // bonus points
                    The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["CALCULORD_BONUS_2"]);
                }
                else
                {
                    // bonus points
                    The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["CALCULORD_BONUS_1"]);
                }

                isCalculord = true;
            
                // The bonus coroutine runs on the bonus manager, which deals a fresh calculator
                // after the first Calculord of a turn and begins the advancement phase after the
                // second.
                The.One.battleMgr.bonusMgr.StartCoroutine(The.One.battleMgr.bonusMgr.ShowCalculordBonus());

                // Professor resupply function
                if (The.One.battleMgr.cardHand.CardsWithAbility("PROFESSOR").Count > 0)
                    The.One.battleMgr.cardHand.StartCoroutine(The.One.battleMgr.cardHand.Resupply());
            }
    
            // Hidden slots are reset after every blue card use, whether or not a Calculord
            // happened.
            ResetAllHiddenNumerals();
        }
    }

    public void TurnStartedEventHandler()
    {
        numeralsUsedThisTurn = 0;
        numeralsUsedThisOperation = 0;
        isCalculord = false;
        isDoubleCalculord = false;

        // Counters are reset at once, while dealing waits inside StartTurnLoop.
        StartCoroutine(StartTurnLoop());
    }

    public IEnumerator StartTurnLoop()
    {
        // Waits one frame, then for troop effect animations, before dealing. Only the blue team is
        // dealt, but the save after spawning runs on any team's turn outside tutorials and debug
        // builds.
        yield return null;

        yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
            Deal();

        while (spawningNumerals > 0)
            yield return null;

        if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
            The.One.persistenceMgr.SaveGameInProgress();
    }

    /// <summary>
    /// Locks the three operators and all cards until ClearTapped undoes it.
    /// </summary>
    public void Overload()
    {
        isOverloaded = true;

        dashboardRight.addButton.uiButton.controlIsEnabled = false;
        dashboardRight.subtractButton.uiButton.controlIsEnabled = false;
        dashboardRight.multiplyButton.uiButton.controlIsEnabled = false;

        The.One.battleMgr.cardHand.DisableAllCards();
    }

    public void EnableTapForNumeral(CardSlot cardSlot)
    {
        cardHandNumerals.numerals[(int)cardSlot].tapEnabled = true;
    }

    public void DisableTapForNumeral(CardSlot cardSlot)
    {
        cardHandNumerals.numerals[(int)cardSlot].tapEnabled = false;
    }

    public void ClearNumeral(CardSlot cardSlot)
    {
        cardHandNumerals.numerals[(int)cardSlot].Clear();
    }

    public void ResetHiddenNumeralInSlot(CardSlot cardSlot)
    {
        // Only slots whose object is inactive, such as numerals hidden by a combination, are
        // reset.
        if (!cardHandNumerals.numerals[(int)cardSlot].gameObject.activeSelf)
        {
            ResetNumeral(cardSlot);
        }
    }

    public void EnableAllNumerals()
    {
        for (int i = 0; i < (int)CalculatorLogic.CardSlot.Length; ++i)
            EnableTapForNumeral((CalculatorLogic.CardSlot)i);
    }

    public void DisableAllNumerals()
    {
        for (int i = 0; i < (int)CalculatorLogic.CardSlot.Length; ++i)
            DisableTapForNumeral((CalculatorLogic.CardSlot)i);
    }

    public void ResetAllNumerals()
    {
        for (int i = 0; i < (int)CalculatorLogic.CardSlot.Length; ++i)
            ResetNumeral((CalculatorLogic.CardSlot)i);
    }

    public void ResetNumeral(CardSlot cardSlot)
    {
        cardHandNumerals.numerals[(int)cardSlot].Reset();
    }

    public void ResetAllHiddenNumerals()
    {
        for (int i = 0; i < (int)CalculatorLogic.CardSlot.Length; ++i)
            this.ResetHiddenNumeralInSlot((CalculatorLogic.CardSlot)i);
    }

    public int NumeralCount()
    {
        // Checks all nine slots, whatever the calculator size; CalculordRating uses the count to
        // work out how many numerals were spent.
        int num = 0;

        for (int i = 0; i < (int)CardSlot.Length; i++)
        {
            // count only numbers that are active
            if (cardHandNumerals.numerals[i].gameObject.activeSelf)
                num++;
        }

        return num;
    }

    public void TapNumeralButton(CardSlot cardSlot)
    {
        // After a Calculord this turn, taps go to the numeral's Calculord handler instead of the
        // normal one.
        if (isCalculord)
            cardHandNumerals.numerals[(int)cardSlot].CalculordTapped();
        else
            cardHandNumerals.numerals[(int)cardSlot].NormalTapped();
    }
}
