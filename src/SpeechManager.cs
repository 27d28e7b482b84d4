using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays commander dialog as a typewriter effect in a speech bubble, one character per 0.033 s tick
/// with a click sound each.
/// </summary>
public class SpeechManager : MonoBehaviour
{

    #region Enums
    public enum State
    {
        Default,
        Talking
    }

    #endregion

    #region Fields
    private int _currentLineLength;
    private int _lastQuoteLength;
    private int _maxLineLength = 28;
    private string _nextWord;
    private string _text = string.Empty;
    private int _currentQuoteCount;
    private State _currentState;
    private SpriteText _spriteText;
    #endregion

    #region Properties

    public State state
    {
        get { return _currentState; }
        set { _currentState = value; }
    }
    #endregion

    #region Methods
    public void Awake()
    {
        state = State.Default;
    }

    /// <summary>
    /// Fire-and-forget wrapper; callers that must wait for the line to finish should yield on
    /// SpeakLoop instead.
    /// </summary>
    public void Speak(string situation, bool wait = true, int turn = -1)  // default to wait
    {
        StartCoroutine(SpeakLoop(situation, wait, turn));
    }

    public IEnumerator SpeakLoop(string situation, bool wait = true, int turn = -1)    // default to wait
    {
        // In any debug build this returns before picking a quote, so no taunt ever shows there.
        if (Debug.isDebugBuild) yield break;        // ignore all taunts in development mode

        List<string> quotes = new List<string>();
        // does this situation have a turn-specific dialog?
        if (situation == "DEPLOYING" && turn >= 0)
        {
            // Turn is zero-based, so turn 0 looks up "DEPLOYING T1"; any other situation or a
            // negative turn skips straight to the general lines.
            quotes = The.One.csvMgr.GetDialog(The.One.gameMgr.opposingCommanderSpriteName, situation + " T" + (turn + 1));
        }

        // nope, going with the general.
        if (quotes.Count == 0)
        {
            quotes = The.One.csvMgr.GetDialog(The.One.gameMgr.opposingCommanderSpriteName, situation);
        }

        if (quotes.Count > 0)
        {
            _spriteText = The.One.battleMgr.yellowSpriteText;
            The.One.battleMgr.yellowBubbleGO.SetActive(true);
            _spriteText.Text = string.Empty;
            string quote = quotes[UnityEngine.Random.Range(0, quotes.Count)];
            The.One.csvMgr.UseDialog(quote);
            yield return StartCoroutine(AnimateTextJrpgStyle(quote, _spriteText));
            // Auto-hide only when the caller did not ask to wait and no other typing coroutine is
            // still running; otherwise the bubble stays up.
            if (wait == false && _currentQuoteCount <= 0)
            {
                // wait a little longer depending upon text size (~ 33ms per character).
                yield return new WaitForSeconds(Mathf.Max(_lastQuoteLength * 0.03f, 1f));    // minimum of one second before hiding    
                HideAllSpeech();

            }
        }
    }

    public IEnumerator DebriefSpeakAndWait(string situation)
    {
        List<string> quotes = The.One.csvMgr.GetDialog(The.One.gameMgr.opposingCommanderSpriteName, situation);

        if (quotes.Count > 0)
        {
            string quote = quotes[UnityEngine.Random.Range(0, quotes.Count)];
            yield return StartCoroutine(DebriefSayThisAndWait(quote));
        }
    }

    public IEnumerator DebriefSayThisAndWait(string quote)
    {
        _spriteText = The.One.debrief.avatarSpeechText;
        _spriteText.Text = string.Empty;
        The.One.csvMgr.UseDialog(quote);
        yield return StartCoroutine(AnimateTextJrpgStyle(quote, _spriteText));
    }

    public IEnumerator SayThisAndWait(Team team, string sayThis)
    {
        _spriteText = The.One.battleMgr.yellowSpriteText;
        _spriteText.Text = string.Empty;
        The.One.battleMgr.yellowBubbleGO.SetActive(true);
        yield return StartCoroutine(AnimateTextJrpgStyle(sayThis, _spriteText));
    }

    // hide all speech bubbles
    public void HideAllSpeech()
    {
        // is the speaking commander not doing anything else?
        Commander c = The.One.battleMgr.CommanderYellow;
        // Only drop the avatar back to idle if it is still in its talk animation, so any other
        // animation is left alone.
        if (c != null && c.avatar != null && c.avatar.sprite.GetCurAnim() == c.avatar.sprite.GetAnim(GameMgr.SpriteNameForCommander(c.avatar.commander) + " talk"))
            c.avatar.Idle();

        The.One.battleMgr.yellowBubbleGO.SetActive(false);
        The.One.battleMgr.yellowSpriteText.Text = "...";
        state = State.Default;
        // Clears the running-quote count so a pending auto-hide in SpeakLoop sees zero.
        _currentQuoteCount = 0;
    }

    // Effect of yelling the text out onto dialog box.
    // We will use this coroutine in many places so put it into a
    // separate function
    public IEnumerator AnimateTextJrpgStyle(string text, SpriteText textSprite)
    {
        // Null or empty text returns before the quote count is raised, so the count stays
        // balanced.
        if (text == null || text == string.Empty)
            yield break;

        _currentQuoteCount++;

        _text = string.Empty;

        // wait one frame for the coroutine to stop execution
        state = State.Default;
        // Setting Default and yielding one frame ends any earlier typing loop, which checks for
        // Talking each tick; this one then takes over the shared fields.
        yield return null;

        _text = text;
        _lastQuoteLength = 0;
        _currentLineLength = 0;
        _nextWord = string.Empty;
        state = State.Talking;

        // switch to talking face if one exists
        if (The.One.battleMgr.CommanderYellow.avatar != null)
            The.One.battleMgr.CommanderYellow.avatar.Talking();

        // Write out text character by character
        // The loop also ends early when HideAllSpeech or another call resets the state, leaving
        // the text partly typed.
        while (_text != string.Empty && state == State.Talking)
        {
            _lastQuoteLength++;

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.JRPGText);

            if (textSprite != null)
            {
                textSprite.Text = textSprite.Text + _text.Substring(0, 1);
            }
            else
                break;

            _currentLineLength++;
            if (_text.Length == 1)
            {
                _text = string.Empty;
            }
            else
            {
                _text = _text.Substring(1, _text.Length - 1);
            }

            // On reaching a space, look ahead at the next word and wrap before it if it would push
            // the line past 28 characters.
            if (_text.Length > 0 && _text.Substring(0, 1) == " ")
            {
                // Get the next word and determine whether or not it can fit in the space
                // of the current line
                _nextWord = string.Empty;
                // When no later space exists past index 1, the rest of the text counts as the last
                // word.
                if (_text.LastIndexOf(" ") > 1)
                    _nextWord = _text.Substring(1, _text.IndexOf(" ", 1));
                else
                    _nextWord = _text.Substring(1, _text.Length - 1);

                if (_currentLineLength + _nextWord.Length > _maxLineLength)
                {
                    if (textSprite != null)
                        textSprite.Text = textSprite.Text + System.Environment.NewLine;
                    else
                        break;
                    // The space that triggered the wrap is dropped so the new line does not start
                    // with a blank.
                    _text = _text.Substring(1, _text.Length - 1);

                    _currentLineLength = 0;
                    _nextWord = string.Empty;
                }
            }

            yield return new WaitForSeconds(0.033f);
        }
        _currentLineLength = 0;
        _nextWord = string.Empty;

        _currentQuoteCount--;
    }

    public IEnumerator RandomTauntLoop()
    {
        yield return new WaitForSeconds(30.0f);
        // Range(0, 100) gives 0 to 99, so "<= 20" fires on 21 of 100 values, about once in five
        // 30-second ticks.
        if (UnityEngine.Random.Range(0, 100) <= 20 && state != State.Talking)
        {
            StartCoroutine(SpeakLoop("RANDOM", false, -1));  	// save wait because we know it's a taunt and it will go away if you wait
        }

        // Restarts itself by name, so StopCoroutine("RandomTauntLoop") can end the cycle.
        StartCoroutine("RandomTauntLoop"); //Start Coroutine Again
    }

    #endregion
}
