namespace XGame.UI
{
    public class QueuedAPICall
    {
        /// <summary>
        /// The data of the call that an event answers; events raised by the UI carry an empty one.
        /// </summary>
        public class RequestData
        {
        }
    }
}
