/*
 * Maps each IapProduct value to its store identifiers and purchase type, and maps back from a
 * store definition to the value. AddProduct uses the generic ID as the product's internal id and
 * attaches the Google and Apple IDs as per-store overrides. Because that internal id is always the
 * generic one, GetIapProduct can reverse the mapping by comparing against GetProductID alone, even
 * on Apple where the store IDs differ.
 */
using UnityEngine;

using UnityEngine.Purchasing;

public static class IapProductExtension
{
    /// <summary>
    /// Generic ID, also used as the Unity IAP internal id; any value not listed, such as UNKNOWN,
    /// yields null.
    /// </summary>
    public static string GetProductID(this IapProduct product)
    {
        switch (product)
        {
            case IapProduct.DISCOUNT_VERSION: return "special_version";
            case IapProduct.SILVER_VERSION: return "full_version";
            case IapProduct.GOLD_VERSION: return "gold_version";

            case IapProduct.DIAMONDS_400: return "diamonds_400";
            case IapProduct.DIAMONDS_1000: return "diamonds_1000";
            case IapProduct.DIAMONDS_2000: return "diamonds_2000";
            default: return null;
        }
    }

    /// <summary>
    /// Google IDs are identical to the generic IDs.
    /// </summary>
    public static string GetGoogleProductID(this IapProduct product)
    {
        return product.GetProductID();
    }

    /// <summary>
    /// Apple IDs differ from the generic ones for every product except GOLD_VERSION; for example
    /// DIAMONDS_400 is "stickers_400" on Apple but "diamonds_400" elsewhere.
    /// </summary>
    public static string GetAppleProductID(this IapProduct product)
    {
        switch (product)
        {
            case IapProduct.DISCOUNT_VERSION: return "first_version";
            case IapProduct.SILVER_VERSION: return "complete_version";
            case IapProduct.GOLD_VERSION: return "gold_version";

            case IapProduct.DIAMONDS_400: return "stickers_400";
            case IapProduct.DIAMONDS_1000: return "stickers_1000";
            case IapProduct.DIAMONDS_2000: return "stickers_2000";
            default: return null;
        }
    }

    /// <summary>
    /// The three version unlocks are bought once, so they are non-consumable; every other value,
    /// including the diamond packs and UNKNOWN, is consumable.
    /// </summary>
    public static ProductType GetProductType(this IapProduct product)
    {
        switch (product)
        {
            case IapProduct.SILVER_VERSION:
            case IapProduct.GOLD_VERSION:
            case IapProduct.DISCOUNT_VERSION:
                return ProductType.NonConsumable;
            default:
                return ProductType.Consumable;
        }
    }

    public static void AddProduct(this ConfigurationBuilder builder, IapProduct product)
    {
        builder.AddProduct(product.GetProductID(), product.GetProductType(), new IDs {
            { product.GetGoogleProductID(), GooglePlay.Name },
            { product.GetAppleProductID(), AppleAppStore.Name },
        });
    }

    /// <summary>
    /// Linear search over the six known products; for example an id of "diamonds_1000" returns
    /// DIAMONDS_1000, and an id matching none of them returns UNKNOWN.
    /// </summary>
    public static IapProduct GetIapProduct(this ProductDefinition productDefinition)
    {
        IapProduct[] iapProducts = new IapProduct[] {
            IapProduct.SILVER_VERSION, IapProduct.GOLD_VERSION, IapProduct.DISCOUNT_VERSION,
            IapProduct.DIAMONDS_400, IapProduct.DIAMONDS_1000, IapProduct.DIAMONDS_2000
        };

        foreach (IapProduct iapProduct in iapProducts)
            if (productDefinition.id == iapProduct.GetProductID())
                return iapProduct;

        return IapProduct.UNKNOWN;
    }
}
