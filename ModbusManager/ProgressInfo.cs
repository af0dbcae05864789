using DataController;

namespace MiveNix
{
    /// <summary>
    /// What the Modbus worker reports with each progress step: the item, its result (null for
    /// none) and the action under way.
    /// </summary>
    public class ProgressInfo
    {
        public DataItem DIObj;
        public Result.Result resultObj;
        public string statusStr;

        public ProgressInfo(DataItem DataItem, Result.Result Result, string Status)
        {
            DIObj = DataItem;
            resultObj = Result;
            statusStr = Status;
        }
    }
}
