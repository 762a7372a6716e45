// Host, the stand-in for the Unity player: the project's settings (layers and layer collisions).
using UnityEngine;

namespace Host
{
    /// <summary>The project's settings: its layer names and which layers' colliders meet.</summary>
    static class ProjectSettings
    {
        public static void Apply()
        {
            string[] layers = { "Player", "HumanNPC", "Zombie", "Environment", "Room", "PlayerAttack", "ZombieAttack" };
            for (int i = 0; i < layers.Length; i++) LayerMask.names[8 + i] = layers[i];
            LayerMask.names[15] = "Food";
            LayerMask.names[16] = "Trigger";

            Ignore("Room", "Default", "Environment", "Room", "PlayerAttack", "ZombieAttack");
            Ignore("PlayerAttack", "Player", "PlayerAttack", "ZombieAttack");
            Ignore("ZombieAttack", "Zombie", "Food", "ZombieAttack");
            Ignore("Trigger", "Default", "Environment", "Room", "PlayerAttack", "ZombieAttack", "Trigger");
        }

        static void Ignore(string layer, params string[] others)
        {
            foreach (var other in others) Physics.IgnoreLayerCollision(LayerMask.NameToLayer(layer), LayerMask.NameToLayer(other));
        }
    }
}
