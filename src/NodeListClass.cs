/*
 * Serializable pairing of a node object with a speed value.
 */
using System;
using UnityEngine;

[Serializable]
public struct NodeListClass
{
    public GameObject Node;
    public float Speed;
}
