/*
 * Sends an email given an address, a subject and a message body.
 */
namespace BelviRen
{
    public interface IEmailSender
    {
        void SendEmail(string address, string subject, string message);
    }
}
