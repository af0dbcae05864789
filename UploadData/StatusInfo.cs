/*
 * Pairs a status message with an action code, sent as BackgroundWorker progress state; Msg may be
 * null when only the action matters.
 */
namespace UploadData
{
    public class StatusInfo
    {
        /// <summary>
        /// The upload code sends eMaxVal with its cannot-continue errors.
        /// </summary>
        public enum eAction { eNone, eRefresh, eInvalidate, eMaxVal };

        private string _msg;
        private eAction _action;

        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public eAction EAction
        {
            get { return _action; }
            set { _action = value; }
        }

        public StatusInfo(string Msg, eAction Eaction)
        {
            _msg = Msg;
            _action = Eaction;
        }

    }
}
