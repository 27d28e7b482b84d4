/*
 * A tap-to-continue prompt. Show wires its button to a method, centres it on screen and raises it
 * by y. Hide moves it off screen and clears the callback without deactivating it.
 */
#region references


using UnityEngine;


#endregion

public class TapToContinue : MonoBehaviour
{
	#region Exposed

	public UIButton button;

	#endregion

	#region Public methods

    public void Show(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, float y = 0)
	{
		button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		button.methodToInvoke = methodToInvoke;
		
		Util.CenterOnScreen(gameObject);
		gameObject.transform.Translate(Vector3.up * y);
    }

    public void Hide()
	{
    	Util.MoveOffScreen(gameObject);
    	button.scriptWithMethodToInvoke = null;
    	button.methodToInvoke = string.Empty;		
    }

	#endregion
}
