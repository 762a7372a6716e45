using UnityEngine;

public interface IHealth
{
    bool IsDead();

    void DeliverPayload(Attacker attacker, LayerMask recipientLayer);
}
