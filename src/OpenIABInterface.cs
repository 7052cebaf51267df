/*
 * Declares the OpenIABInterface class, which has no members of its own.
 */
using UnityEngine;

public class OpenIABInterface
{
}
