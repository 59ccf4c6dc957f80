/*
 * Satisfies the email sender contract by discarding every message without sending.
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
