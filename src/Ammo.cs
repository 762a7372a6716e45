/// <summary>
/// Round count for one weapon, starting at zero; SetAmmo replaces it, AddAmmo adds, UseAmmo
/// subtracts one, HasAmmo tests above zero.
/// </summary>
public class Ammo
{
    public int ammo { get; private set;}

    public Ammo()
    {
    }

    public int GetAmmo()
    {
        return ammo;
    }

    public void SetAmmo(int ammo)
    {
        this.ammo = ammo;
    }

    public void AddAmmo(int ammo)
    {
        this.ammo += ammo;
    }

    public bool HasAmmo()
    {
        return ammo > 0;
    }

    public void UseAmmo()
    {
        ammo--;
    }
}
