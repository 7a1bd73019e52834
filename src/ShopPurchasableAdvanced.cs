/*
 * Shows only the purchasable at the given index, hides the rest, and returns it as a workshop
 * offer, or null for another type.
 */
using UnityEngine;

public class ShopPurchasableAdvanced : MonoBehaviour
{
    [SerializeField] private ShopPurchasable[] _purchasableItems;

    public ShopPurchasableWorkshopOffer ActivatePurchasableItem(int index)
    {
        for (int i = 0; i < _purchasableItems.Length;i++)
        {
            _purchasableItems[i].EnablePurchasable(i == index);
        }
        return _purchasableItems[index] as ShopPurchasableWorkshopOffer;
    }
}
