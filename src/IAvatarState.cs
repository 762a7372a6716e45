/// <summary>
/// Contract for switching a character between its male and female avatar.
/// </summary>
public interface IAvatarState 
{
    void SetMaleAvatar();

    void SetFemaleAvatar();

}
