/*
 * Wires the dashboard buttons and gates when they can be used. The fight and option buttons call
 * this object's methods by name. Fight, clear and the three arithmetic buttons start disabled and
 * are enabled by StartTurnLoop once troop animations finish on the blue team's turn. Escape
 * toggles the options menu, and a fight tap starts the advancement phase only during blue's
 * deployment phase.
 */
using UnityEngine;
using System.Collections;

public class Dashboard : MonoBehaviour
{
    public UIButton optionButton;
    public UIButton fightButton;
    public UIButton clearButton;
    public DashboardButton addButton;
    public DashboardButton subtractButton;
    public DashboardButton multiplyButton;
    
    /// <summary>
    /// The UIButton calls the method whose name is given here through scriptWithMethodToInvoke, so
    /// renaming FightTapped or OptionTapped breaks that call. The option button is left enabled.
    /// </summary>
    public void Awake()
    {
        fightButton.scriptWithMethodToInvoke = this;
        fightButton.methodToInvoke = "FightTapped";
        optionButton.scriptWithMethodToInvoke = this;
        optionButton.methodToInvoke = "OptionTapped";

        fightButton.controlIsEnabled = false;
        clearButton.controlIsEnabled = false;
        addButton.controlIsEnabled = false;
        subtractButton.controlIsEnabled = false;
        multiplyButton.controlIsEnabled = false;
    }

    public void Start()
    {

    }

    public void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // The options overlay button sitting at y = 0 is treated as the menu being shown; at
            // any other y, Escape opens the menu, and at y = 0 it saves and closes it.
            if(The.One.optionsMenu.overlayButton.transform.position.y != 0.0f)
            {
                The.One.optionsMenu.Show();
            }
            else
            {
                The.One.optionsMenu.SaveChanges();
                The.One.optionsMenu.Hide();
            }
        }
    }

    public void OptionTapped()
    {
        The.One.optionsMenu.Show();
    }

    public void Reset()
    {
        DisableAll();
    }

    public void DisableAll()
    {
        optionButton.controlIsEnabled = false;
        fightButton.controlIsEnabled = false;
        addButton.controlIsEnabled = false;
        subtractButton.controlIsEnabled = false;
        multiplyButton.controlIsEnabled = false;
        clearButton.controlIsEnabled = false;
    }

    public void EnableAll()
    {
        optionButton.controlIsEnabled = true;
        fightButton.controlIsEnabled = true;
        addButton.controlIsEnabled = true;
        subtractButton.controlIsEnabled = true;
        multiplyButton.controlIsEnabled = true;
        clearButton.controlIsEnabled = true;
    }

    public void FightTapped()
    {
        // Checking controlIsEnabled again here means a call made while the button is disabled does
        // nothing. The tutorial is told about the tap before the advancement phase coroutine
        // starts.
        if(fightButton.controlIsEnabled && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
        {
            if(The.One.gameMgr.isTutorial)
            {
                The.One.battleMgr.tutorialMgr.FightButtonTappedEventHandler();
            }

            StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
        }
    }

    public void TurnStartedEventHandler()
    {
        StartCoroutine(StartTurnLoop());
    }

    /// <summary>
    /// Waits one frame and then for all troop effect animations, and only then enables the five
    /// action buttons on blue's turn outside the on-rails tutorial. The option button is not
    /// touched here.
    /// </summary>
    public IEnumerator StartTurnLoop()
    {
        yield return null;

        yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && !The.One.gameMgr.isOnRailsTutorial)
        {
            fightButton.controlIsEnabled = true;
            clearButton.controlIsEnabled = true;
            addButton.controlIsEnabled = true;
            subtractButton.controlIsEnabled = true;
            multiplyButton.controlIsEnabled = true;
        }
    }
}
