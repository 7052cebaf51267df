/*
 * Lists purchasable products: version offers, diamond packs, a video entry and UNKNOWN.
 */
using UnityEngine;

[System.Serializable]
public enum IapProduct
{
    // pay offer
    DISCOUNT_VERSION,
    SILVER_VERSION,
    GOLD_VERSION,


    // diamonds 
    DIAMONDS_400,
    DIAMONDS_1000,
    DIAMONDS_2000,

    // video
    VIDEO,

    UNKNOWN
}
