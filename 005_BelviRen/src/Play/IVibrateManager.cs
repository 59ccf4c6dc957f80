/*
 * A vibration flag with a toggle, plus Vibrate, which takes an int.
 */
namespace BelviRen.Play
{
    public interface IVibrateManager
    {
        void VibrationToggle();

        void Vibrate (int mls);

        bool Vibration {get;set;}

    }
}
