/*
 * Declares calls to resume, pause for minutes, boost for minutes with a ratio, unboost, and read
 * the status back.
 */
using Plugin.App.Enums;

namespace Plugin.App.Interfaces
{
    public interface IControlService
    {
        void SetResume();
        void SetPause(int minutes);
        void SetBoost(int minutes, float ratio);
        void SetUnBoost();
        (PointStatus status, int minutes, float ratio) GetStatus();
    }
}
