/*
 * Copies a Unity position or rotation into plain float fields marked serializable, so it can be
 * stored and rebuilt later with ToVector or ToQuaternion.
 */
using UnityEngine;

namespace CalviVex.Models
{
    [System.Serializable]
    public class SerializableVector3
    {
        private float x, y, z;

        public SerializableVector3(Vector3 vector)
        {
            x = vector.x;
            y = vector.y;
            z = vector.z;
        }

        public Vector3 ToVector()
        {
            return new Vector3(x, y, z);
        }
    }
    [System.Serializable]
    public class SerializableQuaternion
    {
        private float x, y, z, w;

        public SerializableQuaternion(Quaternion quaternion)
        {
            x = quaternion.x;
            y = quaternion.y;
            z = quaternion.z;
            w = quaternion.w;
        }

        public Quaternion ToQuaternion()
        {
            // Components come back in the same x, y, z, w order they were read, with no
            // normalization.
            return new Quaternion(x, y, z, w);
        }
    }
}
