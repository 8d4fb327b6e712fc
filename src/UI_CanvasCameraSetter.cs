using UnityEngine;
using NorviMex.Tools.VALSARIO;

public class UI_CanvasCameraSetter : MonoBehaviour
{
	/*MonoBehaviour Method*/
	protected void Start () 
	{
		if(VALSARIO_SDKManager.GetLoadedSDKSetup() == null) //If the necessary managers aren't present on the first frame, VALSARIO is not initialised. Subscribe to setup changed event
	    {
	        VALSARIO_SDKManager.SubscribeLoadedSetupChanged(CheckSDKSetup);
	        return; //skip code below until VALSARIO is loaded
	    }
		Canvas canvas = GetComponent<Canvas>();
		if(canvas != null && canvas.worldCamera == null) //Find the camera of the current SDK and apply it
		{
			canvas.worldCamera = VALSARIO_SDK_Bridge.GetHeadsetCamera().GetComponentInChildren<Camera>();
		}
	}

	protected void OnDestroy()
	{
		if(VALSARIO_SDKManager.ValidInstance())
		{
			VALSARIO_SDKManager.instance.LoadedSetupChanged -= CheckSDKSetup;
		}
	}

	protected void CheckSDKSetup(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e)
	{
		if(e.currentSetup == null) //If the incoming setup is null, we keep to wait for a new setup
	    {
	        return;
	    }
		Canvas canvas = GetComponent<Canvas>();
		if(canvas != null && canvas.worldCamera == null) //Find the camera of the current SDK and apply it
		{
			canvas.worldCamera = VALSARIO_SDK_Bridge.GetHeadsetCamera().GetComponentInChildren<Camera>();
		}
	}
}
