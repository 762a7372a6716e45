/*
 * Names the crosshair styles: none, a ring, or a crosshair.
 */
using UnityEngine;

public enum CrosshairType { None, Ring, Crosshair }
