namespace Interfaces
{
    /// <summary>
    /// What the data manager needs from the control side: change notices and the help text.
    /// </summary>
    public interface iControlManager
    {
        void DataItemHasChanged(object ChangedDataItem);
        void SetInformationText(string HelpText);
    }
}
