/*
 * Contract for objects that hand over their saved state and take it back.
 */
namespace CalviVex.SavingSystem
{
    public interface ISaveable
    {

        object CaptureState();

        void RestoreState(object state);
    }
}
