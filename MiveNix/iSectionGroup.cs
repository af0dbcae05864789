/*
 * Contract for a section group that accepts controls added to it directly.
 */
namespace MiveNix
{
    public interface iSectionGroup
    {
        void AddManualControl(CCBaseControl ControlToAdd);
    }
}
