namespace _torveRen.Common.Tracking.Command.Flow
{
    /// <summary>
    /// Realiza o controle de falha durante os passos do fluxo genérico de tracking.
    /// </summary>
    public class Failed
    {
        private bool _yes;
        private string _reason;

        public Failed()
        {
            _yes = false;
        }

        public bool Yes => _yes;

        public string Reason => _reason;

        /// <summary>
        /// Once confirmed, Yes never returns to false. A later call replaces the reason, which
        /// stays null until the first call.
        /// </summary>
        public void Confirm(string reason)
        {
            _yes = true;
            _reason = reason;
        }
    }
}
