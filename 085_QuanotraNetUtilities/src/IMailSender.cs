/*
 * Declares one operation that sends a text message labelled with a source and a topic.
 */
namespace Quanotra.Net.Utilities
{
    public interface IMailSender
    {
        void Send(string source, string topic, string text);
    }
}
