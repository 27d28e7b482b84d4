/*
 * Tracks one team's commander hit points and plays changes out one point at a time. Damage and
 * Heal are coroutines that step the count by one, refresh hpText, and outside turbo mode wait for
 * an animation before the next point. Damage also feeds score and medal counters and can start the
 * game-over sequence on GameMgr. SaveState and RestoreState store the count under a key chosen by
 * team, and Reset stops running coroutines and returns any borrowed bomb effect to its pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Commander : MonoBehaviour {
	#region Member Variables
	
	// This is so that the prefab can select it in the inspector
	public PackedSprite avatarHealSprite;
	
	private bool _isAnimating;
	/// <summary>
	/// Set only between Pop and Add in Damage, so Reset can return the effect to the pool if the
	/// coroutine was stopped mid-animation.
	/// </summary>
	private GameObject _bombEffectGO;
	
	#endregion
	
	#region UI

	public SpriteText hpText;

	#endregion 
	
	#region Commander Properties
	
	public bool isAnimating { 
		get { return _isAnimating; }
	}

	public bool isTakingDamage { get; set; }
	/// <summary>
	/// QueueUpDamage adds here without animating; the next Damage call drains these queued points
	/// together with its own.
	/// </summary>
	public int damageLeftToTake { get; set; }
	
	public bool isHealing { get; set; }

	public Team team = Team.None;

	public CommanderAvatar avatar;

	private int _maxHp;
	public int maxHp {
		get { return _maxHp; }
		set { _maxHp = value; }
	}
	
	private int _currentHp;
	public int currentHp {
		get { return _currentHp; } 
		set { _currentHp = value; }
	}

	#endregion

	#region Behaviors 

	public void Awake() {
		damageLeftToTake = 0;
	}

	public void Reset() {
		StopAllCoroutines();
		isTakingDamage = false;
		isHealing = false;
		_isAnimating = false;
		damageLeftToTake = 0;
		if (_bombEffectGO != null) {
			The.One.bombEffectPool.Add(_bombEffectGO);
			_bombEffectGO = null;
		}
		_currentHp = 0;
		UpdateHpText();
        avatarHealSprite.gameObject.SetActive(false);
	}
	/// <summary>
	/// Only Blue and Yellow have keys. A Team.None commander writes nothing, and RestoreState then
	/// leaves its count unchanged but still refreshes the text.
	/// </summary>
	public void SaveState(ES2Writer writer)
	{
		if (team == Team.BlueTeam) {
			writer.Write (_currentHp, "cmdr-chpb");
		}

		if (team == Team.YellowTeam) {
			writer.Write (_currentHp, "cmdr-chpy");
		}
	}
	
	public void RestoreState(ES2Reader reader)
	{
		if (team == Team.BlueTeam) {
			_currentHp = reader.Read<int> ("cmdr-chpb");
		}

		if (team == Team.YellowTeam) {
			_currentHp = reader.Read<int> ("cmdr-chpy");
		}
		
		UpdateHpText();
	}
	
	public void AddHp(int hpToAdd) {
		_currentHp += hpToAdd;
		UpdateHpText();
	}

	public void QueueUpDamage(int hpToSubtract) {
		damageLeftToTake += hpToSubtract;
	}
	
	/// <summary>
	/// Example: with 2 points queued and hpToSubtract 3, the loop runs five times and takes one
	/// point per pass. A game-over break ends it early and leaves the unused count in
	/// damageLeftToTake until Reset clears it.
	/// </summary>
	public IEnumerator Damage(int hpToSubtract, string source = "") {
		damageLeftToTake += hpToSubtract;

		if (team == Team.BlueTeam) {
			The.One.medalMgr.isBorderGuard = false;
		}

		isTakingDamage = true;
		
		while (damageLeftToTake > 0) {
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && team == Team.YellowTeam) {
				The.One.medalMgr.damageDoneThisTurn++;
			}
			if (team == Team.YellowTeam) {
				The.One.battleMgr.scoreMgr.AddPoints (The.One.csvMgr.scoreAmountDict ["ENEMY_BASE_1_DAMAGE"]);
			}
			
			// The text is refreshed before the decrement, so during each animation it shows the
			// value from before that point is lost. The update after the loop shows the final
			// count.
			UpdateHpText();

			if (The.One.persistenceMgr.isTurboMode) {
				yield return StartCoroutine(avatar.Hurt ());
			}
			else {
				_isAnimating = true;
				
				// Get the bomb effect from the pool
				var bombEffectGO = _bombEffectGO = The.One.bombEffectPool.Pop();
				bombEffectGO.transform.parent = avatar.transform;
				bombEffectGO.transform.localPosition = Vector3.zero;
				bombEffectGO.transform.Translate (Vector3.back);
				bombEffectGO.GetComponent<PackedSprite>().PlayAnim (team + " big");
				The.One.soundMgr.PlayOneShot (SoundMgr.SoundName.Bomb1);
				
				yield return StartCoroutine(avatar.Hurt ());
				
				while (bombEffectGO.GetComponent<PackedSprite>().IsAnimating()) { yield return null; }
				
				// Give bomb effect back to the pool
				The.One.bombEffectPool.Add(bombEffectGO);
				_bombEffectGO = null;
			}
				
			_currentHp--;

			// Check for end of combat by CommanderBlue HP
			if (The.One.battleMgr.CommanderBlue.currentHp <= 0) {
				The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
				break;
			} 
			else if (The.One.battleMgr.CommanderYellow.currentHp == 0 && The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
				bool gameOver = false;
				switch (source) {
				case "QUANTUM OVERLOAD":
				case "UNSTABLE PHASER!":
				case "MUTATE INTRUDER!":
				case "SPACE GARBAGE":
				case "SELF DESTRUCT":
					The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
					gameOver = true;
					break;
				}
				if (gameOver) {
					break;
				}
			}
			// If Overkill, display overkill sign and award player bonus score
			else if (The.One.battleMgr.CommanderYellow.currentHp < 0) {
				The.One.gameMgr.Overkill ();
			}

			damageLeftToTake--;
		}
		UpdateHpText();
		isTakingDamage = false;
		
		_isAnimating = false;
	}
	
	/// <summary>
	/// Heals one point per pass. An hpToAdd of 0 or less skips the loop but still shows and then
	/// hides the sprite. Blue's medal total is credited only after the loop finishes.
	/// </summary>
	public IEnumerator Heal(int hpToAdd) {		
		avatarHealSprite.gameObject.SetActive(true);
		
		isHealing = true;
		
		for (int i = 0; i < hpToAdd; i++) {
			_currentHp++;
			// Add 1 immediately, so the user can see the behavior
			// of 1 point being healed and know exactly what it looks like
			UpdateHpText();

			if (!The.One.persistenceMgr.isTurboMode) {
				_isAnimating = true;
				
				The.One.soundMgr.PlayOneShot (SoundMgr.SoundName.Heal);
				avatarHealSprite.PlayAnim (0);	
				while (avatarHealSprite.IsAnimating()) { yield return null; }
			}
		}
		avatarHealSprite.gameObject.SetActive(false);
		
		isHealing = false;
		
		_isAnimating = false;

		// Track amount healed by blue team in game
		if (team == Team.BlueTeam) {
			The.One.medalMgr.pointsHealedBlueTotal += hpToAdd;
		}
	}
	
	/// <summary>
	/// The coroutine is started by name, and Reset's StopAllCoroutines also halts it. It adds one
	/// point every 0.04 s until maxHp, so going from 0 to 20 takes about 0.8 s. Nothing is added if
	/// the count is already at or above maxHp.
	/// </summary>
	public void StartIncrementingHp() {
		StartCoroutine("IncrementHp");
	}
	
	private IEnumerator IncrementHp() {
		while (_currentHp < _maxHp) {
			yield return new WaitForSeconds(0.04f);
			AddHp(1);
		}
		yield return null;
	}

	public void UpdateHpText() {
		hpText.Text = _currentHp.ToString ();
	}
	
	#endregion
}
