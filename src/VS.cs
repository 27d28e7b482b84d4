/*
 * Shows the versus screen: InitLayout tiles two slanted strips of background copies, hides every
 * name and avatar sprite and parks the object off screen. CloseDoors rebuilds that layout, shows
 * the opponent's name and face, slides both doors in and plays the slam; OpenDoors slides them out
 * and has The.One unload the screen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Slides the versus doors closed and open over a tiled background
/// </summary>
public class VS : MonoBehaviour
{
    // doors
    public GameObject blue;
    public GameObject yellow;

    // background tiling ("4:3" image 1.33x viewport height)
    public BTButton backgroundTemplateBlue;
    public BTButton backgroundTemplateYellow;

    // logo (a.k.a. vs.)
    public PackedSprite vsSprite;

    public PackedSprite[] yellowNameSprites;

    public PackedSprite[] yellowAvatarSprites;

    public void Awake()
    {
        Util.MoveOffScreen(gameObject);
    }

    public void InitLayout()
    {
        Util.CenterOnScreen(gameObject);
        // tile background; magnify stuff
        int i = 0;
        // Rows needed to cover half the screen height at 64 units a row, plus one spare; a half
        // height of 320 gives 5, then 6, so the loop places 13 copies of each template, from -6 to
        // 6.
        int imageTiles = Mathf.CeilToInt(The.One.mainCamera.screenHalfHeightMagnified / 64);
        imageTiles++;   // fudge
        GameObject boardBlue = null;
        GameObject boardYellow = null;
        for(i = -imageTiles; i <= imageTiles; i++)
        {
            boardBlue = Instantiate(backgroundTemplateBlue.gameObject) as GameObject;
            boardBlue.transform.parent = backgroundTemplateBlue.transform.parent;
            boardBlue.transform.localPosition = Vector3.zero;
            // Each step moves a copy 64 up and 16 right, making a slanted strip; blue sits 8 right
            // of that line and yellow 8 left.
            boardBlue.transform.Translate(new Vector3(i * 16 + 8, i * 64, 0));

            boardYellow = Instantiate(backgroundTemplateYellow.gameObject) as GameObject;
            boardYellow.transform.parent = backgroundTemplateYellow.transform.parent;
            boardYellow.transform.localPosition = Vector3.zero;
            boardYellow.transform.Translate(new Vector3(i * 16 - 8, i * 64, 0));
        }
        backgroundTemplateBlue.gameObject.SetActive(false);
        backgroundTemplateYellow.gameObject.SetActive(false);

        // hide all names and face art
        for(i = yellowNameSprites.Length - 1; i >= 0; i--)
        {

            // Null slots are skipped, so the arrays may have gaps.
            if(yellowNameSprites[i] != null)
            {
                yellowNameSprites[i].gameObject.SetActive(false);
            }
        }

        for(i = yellowAvatarSprites.Length - 1; i >= 0; i--)
        {
            if(yellowAvatarSprites[i] != null)
            {
                yellowAvatarSprites[i].gameObject.SetActive(false);
            }
        }

        Util.MoveOffScreen(gameObject);
    }

    public IEnumerator CloseDoors()
    {
        The.One.soundMgr.doorSlamSource.mute = false;
        InitLayout();   // re-initialize UI; problem when battle follows battle

        Util.CenterOnScreen(gameObject);

        // disable logo during slide
        vsSprite.gameObject.SetActive(false);
        // Both arrays are indexed by the opponent's enum value, so their order must match that
        // enum and the chosen slot must hold a sprite.
        yellowNameSprites[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive(true);
        yellowAvatarSprites[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive(true);

        // Each door starts 41 units past its screen edge and slides to x 0 in 0.32 s at constant
        // speed.
        blue.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified - 41, 0, 0);
        yellow.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified + 41, 0, 0);
        Tweener blueTweener = blue.transform.DOMoveX(0, 0.32f).SetEase(Ease.Linear);
        Tweener yellowTweener = yellow.transform.DOMoveX(0, 0.32f).SetEase(Ease.Linear);
        // Waits only while both tweens play, so the slam fires as soon as either ends.
        while(blueTweener.IsPlaying() && yellowTweener.IsPlaying())
        {
            yield return null;
        }

        // play slam of doors
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DoorSlam);

        // turn on the dang thing
        vsSprite.gameObject.SetActive(true);
        yield return null;
    }

    public IEnumerator OpenDoors()
    {
        // Snaps both doors to the closed spot first, so the half-second slide out always starts
        // from the middle.
        blue.transform.localPosition = new Vector3(0, 0, 0);
        yellow.transform.localPosition = new Vector3(0, 0, 0);
        vsSprite.gameObject.SetActive(false);
        Tweener blueTweener = blue.transform.DOMoveX(-The.One.mainCamera.screenHalfWidthMagnified - 41, 0.50f).SetEase(Ease.Linear);
        Tweener yellowTweener = yellow.transform.DOMoveX(The.One.mainCamera.screenHalfWidthMagnified + 41, 0.50f).SetEase(Ease.Linear);
        while(blueTweener.IsPlaying() && yellowTweener.IsPlaying())
        {
            yield return null;
        }

        // kill VS screen
        The.One.UnloadVS();
    }
}
