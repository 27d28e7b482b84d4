/*
 * When Tapped is called, the appear animation replays on the six DashboardRight buttons and then
 * on each numeral in CardHandNumbers. The numerals list is walked from its last index down to
 * zero.
 */
using UnityEngine;

public class AnimateAgain : MonoBehaviour
{
    public DashboardRight dashRight;
    public CardHandNumbers cardHandNumbers;

    public void Tapped()
    {
        dashRight.optionButton.AnimateAppear();
        dashRight.fightButton.AnimateAppear();
        dashRight.clearButton.AnimateAppear();
        dashRight.addButton.AnimateAppear();
        dashRight.subtractButton.AnimateAppear();
        dashRight.multiplyButton.AnimateAppear();

        for (int i = cardHandNumbers.numerals.Count - 1; i >= 0; --i)
        {
            cardHandNumbers.numerals[i].AnimateAppear();
        }
    }
}
