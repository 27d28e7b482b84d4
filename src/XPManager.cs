/*
 * Tracks the player's experience. XP lives in the persistence manager, and the cached levelInfo is
 * looked up from the CSV level table once the CSV data is ready and again whenever
 * RefreshLevelInfo is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class XPManager : MonoBehaviour {
	public XPLevel levelInfo { get; set; }

	public IEnumerator Start()
	{
		while (The.One.csvMgr.isReady == false)
		{
			yield return null;
		}
		yield return null;

		RefreshLevelInfo();
	}

	public int GetStoredXP()
	{
		return The.One.persistenceMgr.xp;
	}

	public void AddXP(int xpToAdd)
	{
		int xp = GetStoredXP();
		// Only the stored value changes; levelInfo stays stale until RefreshLevelInfo runs.
		xp += xpToAdd;
		The.One.persistenceMgr.xp = xp;
	}

	public void RefreshLevelInfo()
	{
		levelInfo = The.One.csvMgr.GetLevelForXP(GetStoredXP());
	}

	public int NeededForNextLevel()
	{
		// Needs levelInfo to be set. At level 3 with 420 XP, and level 4 at 500 XP, this returns
		// 80. It returns -9999 when no next level exists.
		XPLevel nextLevel = The.One.csvMgr.GetLevel(levelInfo.level + 1);
		if (nextLevel != null)
		{
			return nextLevel.xp - GetStoredXP();
		}
		
		return -9999;
	}

	public int NeededForLevelAfterNext()
	{
		XPLevel levelAfterNext = The.One.csvMgr.GetLevel(levelInfo.level + 2);
		if (levelAfterNext != null)
		{
			return levelAfterNext.xp - GetStoredXP();
		}

		// One level below the top of the table, this falls back to the next level's gap; at the
		// highest level it gives -9999.
		return NeededForNextLevel();
	}
}

public class XPLevel
{
	public int level { get; set; }
	public int xp { get; set; }
	public string levelUpFlavorText { get; set; }
	public int startingHealth { get; set; }
	public int maxCalcSize { get; set; }
	public int maxCalcSizeCalculord { get; set; }
	public int maxCardsInHand { get; set; }
	public Dictionary<EnemyCommander, float> multiplier = new Dictionary<EnemyCommander, float>();
}
