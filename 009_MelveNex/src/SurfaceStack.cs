/*
 * Caches the world position of the main camera's bottom-left viewport corner.
 */
using System;
using UnityEngine;

[System.Obsolete]
public class SurfaceStack
{
    Vector3 mpos = Camera.main.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));
    Vector3 offset;
    float mZCoord;
}
