/*
 * Implements IEmailSender with a SendEmail that does nothing.
 */
namespace BelviRen
{
    public class StubEmailSender : IEmailSender
    {
        public void SendEmail(string address, string subject, string message)
        {
            
        }
    }
}
