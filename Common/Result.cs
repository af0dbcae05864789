namespace Result
{
    /// <summary>
    /// Outcome of an operation: whether it worked, a message and details for the user, and any
    /// object the operation hands back.
    /// </summary>
    public class Result
    {
        public bool Success;
        public string ErrorMessage;
        public string ExtraDetails;
        public object UserObject;

        public Result(bool success)
        {
            Success = success;
        }
    }
}
