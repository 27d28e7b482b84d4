/*
 * Shows timed bonus banners and then moves the turn along. ShowStarNerdBonus and
 * ShowCalculordBonus are coroutines: each locks the dashboard except its option button, plays a
 * sound, and shows a banner button for 0.5 s in turbo mode or 1.5 s otherwise before hiding it.
 * The doubleCalculordBonus flag decides which Calculord banner appears and what follows. On the
 * first Calculord of a turn it deals fresh numerals and re-enables the dashboard; on the second it
 * waits for troop animations and starts the advancement phase. The flag is cleared on Awake and at
 * each turn start, and is kept in saved games.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusManager : MonoBehaviour
{
    public UIButton starNerdBonusButton;
    public UIButton calculordBonusButton;
    public UIButton doubleCalculordBonusButton;
    /// <summary>
    /// Set by the first Calculord bonus shown in a turn and cleared by the second, so the single
    /// and double banners alternate within one turn.
    /// </summary>
    public bool doubleCalculordBonus { get; set; }

    public void Awake()
    {
        doubleCalculordBonus = false;
        HideAllBonuses();
    }

    public void SaveState(ES2Writer writer)
    {
        writer.Write(doubleCalculordBonus, "bm-dclb");
    }

    public void RestoreState(ES2Reader reader)
    {
        doubleCalculordBonus = reader.Read<bool>("bm-dclb");
    }

    public IEnumerator ShowStarNerdBonus()
    {
        // In the on-rails tutorial the coroutine does nothing: no banner, no dashboard change and
        // no advancement phase.
        if (!The.One.gameMgr.isOnRailsTutorial)
        {
            The.One.battleMgr.dashboard.DisableAll();
            The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bonus1);
            this.starNerdBonusButton.gameObject.SetActive(true);

            if (The.One.persistenceMgr.isTurboMode)
                yield return new WaitForSeconds(0.5f);
            else
                yield return new WaitForSeconds(1.5f);

            this.HideStarNerdBonus();

            // Advancement only starts once troop effect animations finish; the phase check keeps
            // it from being begun again when the turn is already in advancement.
            yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

            if (!The.One.gameMgr.isGameOver && The.One.battleMgr.turnMgr.phase != TurnManager.Phase.Advancement)
            {
                // begin advancement phase
                StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
            }
        }
    }

    public IEnumerator ShowCalculordBonus()
    {
        if (!The.One.gameMgr.isOnRailsTutorial)
        {
            The.One.battleMgr.dashboard.DisableAll();
            The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;

            yield return new WaitForSeconds(0.1f); // this is just long enough to show "CALCULORD" animation before showing bonus text

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bonus1);

            // The flag is read before it is toggled below, so the first Calculord of a turn shows
            // the single banner and the second shows the double one.
            if (this.doubleCalculordBonus)
                this.doubleCalculordBonusButton.gameObject.SetActive(true);
            else
                this.calculordBonusButton.gameObject.SetActive(true);

            if (The.One.persistenceMgr.isTurboMode)
                yield return new WaitForSeconds(0.5f);
            else
                yield return new WaitForSeconds(1.5f);

            this.HideCalculordBonus();

            if (this.doubleCalculordBonus)
            {
                this.doubleCalculordBonus = false;

                yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

                if (!The.One.gameMgr.isGameOver && The.One.battleMgr.turnMgr.phase != TurnManager.Phase.Advancement)
                {
                    // begin advancement phase
                    StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
                }
            }
            else
            {
                this.doubleCalculordBonus = true;
            
                // Deal more numerals after a first Calculord
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
                {
                    // Deal runs with the calculator's isCalculord already true, so it fills the
                    // larger Calculord calculator size; the loop waits until every dealt card has
                    // finished appearing before the game is saved.
                    The.One.battleMgr.calcLogic.Deal();
    
                    while (The.One.battleMgr.calcLogic.spawningNumerals > 0)
                        yield return null;

                    if (!The.One.gameMgr.isTutorial && !Debug.isDebugBuild)
                        The.One.persistenceMgr.SaveGameInProgress();
                }

                // Team and phase are read again after the waits above, so the dashboard is
                // re-enabled only if it is still the blue team's deployment phase.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
                    The.One.battleMgr.dashboard.EnableAll();
            }
        }
    }

    public void HideCalculordBonus()
    {
        this.calculordBonusButton.gameObject.SetActive(false);
        this.doubleCalculordBonusButton.gameObject.SetActive(false);
    }

    public void HideStarNerdBonus()
    {
        this.starNerdBonusButton.gameObject.SetActive(false);
    }

    public void HideAllBonuses()
    {
        this.HideCalculordBonus();
        this.HideStarNerdBonus();
    }

    public void TurnStartedEventHandler()
    {
        this.doubleCalculordBonus = false;
    }
}
