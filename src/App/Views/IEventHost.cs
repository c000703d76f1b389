namespace App.Views
{
    /// <summary>
    /// A connection that takes a transaction log.
    /// </summary>
    public interface IEventHost
    {
        void SetEventSink(App.MailRules.EventSink sink);
    }
}
