/*
 * Holds the bundle version string as one shared read-only value.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
    public static readonly string version = "1.2.2";
}
