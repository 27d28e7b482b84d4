/*
 * Keeps a rating that averages numerals spent per round. ResetTurn adds the numerals used in the
 * finished turn to a running total and divides it by the rounds so far. The rating is -1 until the
 * first turn ends, and all three values are saved and restored.
 */
using UnityEngine;

public class CalculordRating : MonoBehaviour
{
    public int calculordRating { get; set; }
    public int roundCount { get; set; }
    public int numeralsUsed { get; set; }

    public void Awake()
    {
        this.Reset();
    }

    public void Reset()
    {
        this.calculordRating = -1;
        this.roundCount = 0;
        this.numeralsUsed = 0;
    }

    public void SaveState(ES2Writer writer)
    {
        writer.Write(calculordRating, "cr-crtg");
        writer.Write(roundCount, "cr-rdct");
        writer.Write(numeralsUsed, "cr-nmud");
    }

    public void RestoreState(ES2Reader reader)
    {
        calculordRating = reader.Read<int>("cr-crtg");
        roundCount = reader.Read<int>("cr-rdct");
        numeralsUsed = reader.Read<int>("cr-nmud");
    }

    public void ResetTurn()
    {
        if (The.One.battleMgr.calcLogic.isCalculord)
        {
            // when determining Rating, infinite Numeral Calculord is equivalent to max numeral count
            numeralsUsed += The.One.xpMgr.levelInfo.maxCalcSize;
            // With a size of 6 and a Calculord size of 9, a single Calculord with 4 slots left
            // adds 6 + 5 = 11, and a double adds 15.
            if (The.One.battleMgr.calcLogic.isDoubleCalculord)
                numeralsUsed += The.One.xpMgr.levelInfo.maxCalcSizeCalculord;
            else
                numeralsUsed += The.One.xpMgr.levelInfo.maxCalcSizeCalculord - The.One.battleMgr.calcLogic.NumeralCount();
        }
        else
        {
            numeralsUsed += The.One.xpMgr.levelInfo.maxCalcSize - The.One.battleMgr.calcLogic.NumeralCount();
        }

        if (roundCount == 0)
        {
            calculordRating = numeralsUsed;
        }
        else
        {
            // roundCount still holds the earlier rounds, so one is added: a total of 25 after
            // three rounds gives 25 / 3, rounded to 8.
            calculordRating = Mathf.RoundToInt((float)numeralsUsed / (roundCount + 1));
        }

        roundCount++;
    }
}
