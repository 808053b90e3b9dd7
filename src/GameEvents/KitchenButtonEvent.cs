/*
 * Contains no members at all, so receivers can tell it apart only by type.
 */
using UnityEngine;

namespace GameEvents {
    public class KitchenButtonEvent {
    }
}
