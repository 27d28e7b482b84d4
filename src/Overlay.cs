/*
 * A full-screen tap catcher. Show activates it, points its button at a method to invoke, sizes it
 * past the magnified screen and moves it onto the given sprite layer. Hide clears the callback and
 * deactivates it.
 */
#region references


using UnityEngine;


#endregion

public class Overlay : MonoBehaviour
{
	#region Exposed

	public UIButton button;
	public FixedSpriteLayer fixedSpriteLayer;

	#endregion

	#region Public methods

    public void Show(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, SpriteLayer spriteLayer = SpriteLayer.GUI)
	{
    	gameObject.SetActive(true);
		
		button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		button.methodToInvoke = methodToInvoke;
		
		// add extra in case there is screen shake happening
		button.width = The.One.mainCamera.screenWidthMagnified + 20f;
		button.height = The.One.mainCamera.screenHeightMagnified + 20f;
		
		fixedSpriteLayer.layer = spriteLayer;
		// Called after the layer is set so the new layer's depth is applied.
		fixedSpriteLayer.UpdateZ();
    }

    public void Hide()
	{
    	button.scriptWithMethodToInvoke = null;
    	button.methodToInvoke = string.Empty;
    	gameObject.SetActive(false);
    }

	#endregion
}
