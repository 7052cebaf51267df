/*
 * Exposes an IapProduct value set in the Unity inspector, read-only.
 */
using UnityEngine;

public class IapProductDescriptor : MonoBehaviour
{
    [SerializeField] private IapProduct _iapProduct;

    public IapProduct iapProduct
    {
        get { return _iapProduct; }
    }
}
