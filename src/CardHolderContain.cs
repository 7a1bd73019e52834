/*
 * Serializable record pairing a GameObject with a card count and card types.
 */
using System;
using UnityEngine;

[Serializable]
public class CardHolderContain
{

    public int nbCards;
	public GameObject go;
	public CardType[] cards;

}
