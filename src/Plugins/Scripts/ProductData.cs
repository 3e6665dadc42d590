/*
 * Describes one in-app product as an asset: an internal name, its Unity IAP product type, and the
 * matching Google Play and Apple store identifiers.
 */
using UnityEngine;

using UnityEngine.Purchasing;

public class ProductData : ScriptableObject {

    [Tooltip ("The name used in the Pack Data")]
    [SerializeField] public string storeIdInternal;
    [Tooltip ("The type of product, consumable, nonconsumable or subscription")]
    [SerializeField] public ProductType productType;
    [Tooltip ("The Id used in the Google Developer Console")]
    [SerializeField] public string googleStoreID;
    [Tooltip ("The Id used in the Apple Developer Console")]
    [SerializeField] public string appleStoreID;

}
