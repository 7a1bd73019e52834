/*
 * Records from the type parameter whether the player is buying or renting, in the static handler
 * that the model list reads. It keeps any route or hub passed in, then runs the base setup and
 * switches category.
 */
#region using
using UnityEngine;
using System.Collections;
using APIJSON.BFA_LINE;
// using APIJSON.BFA_DLC; (no such namespace in this version)
using I2.Loc;
using UnityEngine.UI;
using APIJSON.BFA_HUBS;
#endregion

public class AircraftPurchaseTransitionPopup : AMPopupWithCat
{
	public Route route;
	public Hub hub;

	public override void InitWithParams(Hashtable hash)
	{
		// A type other than buy or rental leaves the previous acquisition type unchanged.
		if (hash["type"].ToString() == "buy")
		{
			PlaneAcquisitionTypeStaticHandler.planeAcquisitionType =
				PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy;
		}
		else if (hash["type"].ToString() == "rental")
		{
			PlaneAcquisitionTypeStaticHandler.planeAcquisitionType =
				PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental;
		}

		if (hash["route"] != null)
		{
			route = (Route) hash["route"];
		}

		if (hash["hub"] != null)
		{
			hub = (Hub) hash["hub"];
		}

		base.InitWithParams(hash);

		SwitchCat(hash);
	}
}
