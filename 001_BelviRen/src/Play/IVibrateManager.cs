/*
 * Vibrates for a duration passed as an int named mls.
 */
namespace BelviRen.Play
{
    public interface IVibrateManager
    {
        void Vibrate(int mls);       
    }
}
