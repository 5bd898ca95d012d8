/*
 * Lists where an ad is placed: a custom spot, top or bottom.
 */
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM
    }
}
