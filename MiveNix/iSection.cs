/*
 * Contract for sections that add or remove controls under named groups and refresh themselves.
 */
namespace MiveNix
{
    public interface iSection
    {
        void AddControlToSectionGroup(string GroupName, CCBaseControl cc);
        void RemoveControlFromSectionGroup(string GroupName, CCBaseControl cc);
        void RefreshSection();
    }
}
