/// <summary>
/// Boss kinds, numbered as BossNpcController.bossType holds them, and boss 2's attacks in the order
/// of the animator's AttackType.
/// </summary>
public class Boss
{
    public enum Type { BOSS1, BOSS2, BOSS3 }
}

public enum Boss2Attack { Attack1, Attack2, Attack3 }
