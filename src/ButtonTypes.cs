/*
 * Marks a button as previous, next, or not yet defined.
 */
using UnityEngine;

public enum ButtonTypes
{
    NotDefined,
    Previous,
    Next
}
