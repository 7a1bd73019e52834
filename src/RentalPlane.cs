/*
 * Holds the terms of one aircraft rental offer, built from an API retailer offer; the purchase
 * card reads its guarantee price and weekly rent for labels.
 */
using APIJSON;
public class RentalPlane
{
	public int _aircraftRetailerOfferId;
	/// <summary>
	/// Seats per class plus payload.
	/// </summary>
	public Demand _planeSeats;
	public int _rentPerWeek;
	public int _guaranteePrice;
	public bool _isFullCargo;
	public int _contractDurationMax;
	public RentalPlane(int aircraftRetailerOfferId, Demand planeSeats, int rentPerWeek, int guaranteePrice, bool isFullCargo, int contractDurationMax)
	{
		this._aircraftRetailerOfferId = aircraftRetailerOfferId;
		this._planeSeats = planeSeats;
		this._rentPerWeek = rentPerWeek;
		this._guaranteePrice = guaranteePrice;
		this._isFullCargo = isFullCargo;
		this._contractDurationMax = contractDurationMax;
	}
}
