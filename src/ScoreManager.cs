/*
 * Keeps the running score, shows it as six digits on two sprite texts, and awards points when the
 * blue team plays cards. Per-card and bonus amounts come from the CSV manager's scoreAmountDict.
 * SaveState and RestoreState persist the score and this turn's kill count.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
    public SpriteText scoreSpriteText;
    public SpriteText scoreSpriteTextMini;
    public PackedSprite overkillSprite;
    public PackedSprite perfectionistSprite;

    private int _currentScore = 0;

    public int currentScore
    {
        get { return _currentScore; }
        set { _currentScore = value; }
    }

    /// <summary>
    /// Kill count for the current turn; Reset and TurnStartedEventHandler clear it, and it is saved
    /// with the score.
    /// </summary>
    public int TroopsKilledThisTurn
    {
        get;
        set;
    }

    public void Start()
    {
        Reset();
    }

    public void Reset()
    {
        TroopsKilledThisTurn = 0;
        _currentScore = 0;
        RefreshScoreSprite();
        overkillSprite.gameObject.SetActive(false);
        perfectionistSprite.gameObject.SetActive(false);
    }

    public void SaveState(ES2Writer writer)
    {
        writer.Write(TroopsKilledThisTurn, "sc-tktt");
        writer.Write(_currentScore, "sc-cscr");
    }

    public void RestoreState(ES2Reader reader)
    {
        TroopsKilledThisTurn = reader.Read<int>("sc-tktt");
        _currentScore = reader.Read<int>("sc-cscr");
        RefreshScoreSprite();
    }

    public void RefreshScoreSprite()
    {
        // Adding one billion zero-pads the score. 1234 becomes 1000001234, and the six characters
        // from index 4 are 001234, the last six digits.
        scoreSpriteText.Text = (_currentScore+1000000000).ToString().Substring(4, 6);
        scoreSpriteTextMini.Text = (_currentScore+1000000000).ToString().Substring(4, 6);
    }

    public void AddPoints(float points)
    {
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value, so
        // 2.5 adds 2 and 3.5 adds 4.
        AddPoints(Convert.ToInt32(points));
    }

    public void AddPoints(int points)
    {
        _currentScore += points;
        RefreshScoreSprite();
    }

    public void CardSuccessfullyUsedEventHandler(Card cardUsed)
    {
        // Only blue-team plays score, and only then does this handler advance the hand's
        // cards-used counter.
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            ++The.One.battleMgr.cardHand.cardsUsedThisTurn;
            int cardsUsedThisTurn = The.One.battleMgr.cardHand.cardsUsedThisTurn;
            // The first six cards of a turn score their CARD_PLAYED_n amount times the card's meta
            // cost. The third card costing 2 earns CARD_PLAYED_3 times 2; later cards score
            // nothing.
            if (cardsUsedThisTurn >= 1 && cardsUsedThisTurn <= 6) {
                float score = The.One.csvMgr.scoreAmountDict["CARD_PLAYED_" + cardsUsedThisTurn] * cardUsed.metaCost;
                The.One.battleMgr.scoreMgr.AddPoints(score);
            }

            // Emptying the hand with a card that lacks RESUPPLY earns the star nerd bonus. A
            // second amount is added when the double calculord bonus is active.
            if (The.One.battleMgr.cardHand.IsEmpty() && !cardUsed.HasAbility("RESUPPLY"))
            {
                The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["STARNERD_BONUS"]);
                if(The.One.battleMgr.bonusMgr.doubleCalculordBonus)
                    The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["STARNERD_AND_2XCALCULORD"]);

                StartCoroutine(The.One.battleMgr.bonusMgr.ShowStarNerdBonus());
            }
        }
    }

    public void TurnStartedEventHandler()
    {
        TroopsKilledThisTurn = 0;
    }

    /// <summary>
    /// Shows the overkill sprite for 0.2 seconds, then hides it.
    /// </summary>
    public IEnumerator FlashOverkillSprite()
    {
        overkillSprite.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        overkillSprite.gameObject.SetActive(false);
    }
}
