using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CommanderAvatar : MonoBehaviour {
	public enum AvatarType {
		Portrait,
		Idle,
		Talking,
		Hurt,
		Defeated
	}
	
	private AvatarType _currentAvatarType;
	public AvatarType currentAvatarType { get { return _currentAvatarType; } }
	
	public PackedSprite sprite;
	
	public EnemyCommander commander;
	
	public void Portrait() {
		PlayAnim("portrait");

		_currentAvatarType = AvatarType.Portrait;
	}
	
	public void Idle() {
		PlayAnim("idle");
		
		_currentAvatarType = AvatarType.Idle;
	}
	
	public void Talking() {
		// While Hurt, Talking is ignored; Hurt() itself switches to Talking once its clip
		// finishes.
		switch (_currentAvatarType) {
		case (AvatarType.Hurt): // Let the Hurt animation finish before going into the Talking one
			break;
		default:
			if (commander == EnemyCommander.CplKrak) { // HACK: Since Krak has no 'talk' animation
				Idle();
			} else {
				PlayAnim("talk");
				
				_currentAvatarType = AvatarType.Talking;
			}
			break;
		}
	}
	
	/// <summary>
	/// Coroutine: waits for the hurt clip to end, or for another call to change the avatar type,
	/// then settles on Talking or Idle. In turbo mode the hurt clip is skipped entirely.
	/// </summary>
	public IEnumerator Hurt() {
		if (!The.One.persistenceMgr.isTurboMode) {
			PlayAnim("hurt");
			
			_currentAvatarType = AvatarType.Hurt;
			
			// Leaving as soon as the type changes lets a tap-triggered Talking or Idle cut the
			// wait short instead of being overwritten later.
			while (_currentAvatarType == AvatarType.Hurt
			       && sprite.IsAnimating()) {
				yield return null;
			}
			
			_currentAvatarType = AvatarType.Idle; // This gets overriden just below, if the speech has started. Otherwise, the "Hurt" animation may have gotten interrupted by player tapping.
		}
		
		// Only an enemy commander resumes talking after being hurt; the player's avatar always
		// returns to Idle.
		if (The.One.speechMgr.state == SpeechManager.State.Talking
		    && commander != EnemyCommander.None) {
			Talking();
		} else {
			Idle();
		}
	}
	
	public void Defeated() {
		if (commander == EnemyCommander.SgtSlam) { // HACK: Since Slam has no "defeated" animation. Or, "portrait" animation, for that matter, but it's more fitting.
			PlayAnim("portrait");
			_currentAvatarType = AvatarType.Portrait;
		} else {
			PlayAnim("defeated");
			_currentAvatarType = AvatarType.Defeated;
		}
	}
	
	void PlayAnim(string suffix) {
		if (commander == EnemyCommander.None) {
			sprite.PlayAnim("PLAYER " + suffix);
		} else {
			// Animation names are built as "<commander sprite name> <suffix>"; EnemyCommander.None
			// falls back to the player's own "PLAYER" clips.
			sprite.PlayAnim(GameMgr.SpriteNameForCommander(commander) + " " + suffix);
		}
	}
}
