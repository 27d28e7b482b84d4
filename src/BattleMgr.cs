using UnityEngine;

/// <summary>
/// Root of the battle panel, holding the battle's managers.
/// </summary>
public class BattleMgr : MonoBehaviour
{
   public Battlefield battlefield;
   public TurnManager turnMgr;
   public Commander CommanderBlue;
   public Commander CommanderYellow;
   public ScoreManager scoreMgr;
   public CardHand cardHand;
   public CardHandYellow cardHandYellow;
   public CalculatorLogic calcLogic;
   public Dashboard dashboard;
   public DashboardBottom dashBottom;
   public CardPileManager cardPileMgr;
   public TutorialMgr tutorialMgr;
   public PlayerAI AI;
   public DeploymentManager deploymentMgr;
   public CalculordRating calculordRatingMgr;
   public BonusManager bonusMgr;
   public Tactics tactics;
   public LaneSploder laneSploder;
   public SpriteText yellowSpriteText;
   public GameObject yellowBubbleGO;

   /// <summary>
   /// Lays out the battle's dashboards (the right column first, which lays out the bottom and top
   /// ones) and shows the opposing commander's avatar. Run at the start of every battle.
   /// </summary>
   public void InitLayout() {
      calcLogic.dashboardRight.InitLayout();
      CommanderYellow.avatar.commander = The.One.gameMgr.opposingCommander;
   }
}
