/*
 * Awake picks the UIRoot's manual height from screen height, camera aspect and device model,
 * switching to Constrained scaling in the resize branches.
 */
using UnityEngine;

public class RootResizer : MonoBehaviour {
	public bool activated = true;
	public static bool ForceHeight;
	public int baseHeight = 1350; 
	public static bool SplashResize;

	bool WeirdTabletResize;

    void Awake()
    {
		ForceHeight = true;
		UIRoot root=GetComponent<UIRoot>();

		Debug.LogWarning("UI:" + gameObject.name + " Screen:" + Screen.width + "x" + Screen.height);

		// && binds tighter than ||, so a 1600-pixel-high screen takes this branch even when
		// AMTools.isHD is false.
		if (AMTools.isHD  && Screen.height < 3000 || Screen.height == 1600) {
			root.scalingStyle = UIRoot.Scaling.Constrained;

			for (int i=0; i < API_AM_Info.ForcedTablet.Length; i ++ ){
				if ( SystemInfo.deviceModel.Contains(API_AM_Info.ForcedTablet[i]) == true){
					WeirdTabletResize = true;
				}
			}

			// A camera aspect within 0.001 of either constant gives 1536 when activated; a matched
			// device model gives 1536 regardless.
			if (((AMTools.CloseEnoughForMe(NGUITools.FindCameraForLayer(gameObject.layer).aspect, 1.333333373069763f,0.001f) 
			      || AMTools.CloseEnoughForMe(NGUITools.FindCameraForLayer(gameObject.layer).aspect, 1.4222222566604614f,0.001f)) &&  activated ) || WeirdTabletResize ) 
			{
				root.manualHeight = 1536;
			}
			else 
			{
				root.manualHeight =  baseHeight;
			}
			RootResizer.SplashResize = true;
			RootResizer.ForceHeight = true;
		} 

		else if (Screen.height == 768)
		{
			root.manualHeight = 768;
		}

      
		// This runs after the branches above, so any screen under 640 pixels ends with a height of
		// 640.
		if (Screen.height < 640)
		{
			root.scalingStyle = UIRoot.Scaling.Constrained;
			root.manualHeight = 640;
			RootResizer.SplashResize = true;
			RootResizer.ForceHeight = true;
		}
    }
}
