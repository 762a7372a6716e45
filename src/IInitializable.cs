/*
 * Contract for components that are set up against a given character object.
 */
using UnityEngine;

public interface IInitializable
{
    void Initialize(GameObject character);
}
