/*
 * Emails exception reports, with product name, build version, OS version and local time, to a
 * developer address read from the Config/sysConfig file, sending asynchronously over SMTP. The
 * settings are read on the first call only. If the file is missing or lacks a server or recipient,
 * reports are skipped without notice.
 */
using System;
using System.Net.Mail;
using AppGlobals;
using ni.serialization;
using ni.utils.str;

namespace ni.utils.mail
{
	public static class MailSender
	{
		private static readonly Str str_ConfigPath = Str.create("Config/sysConfig");

		private static bool myIsConfigLoaded;
		private static string myServer;
		private static int myPort;
		private static string myDevelopersAddress;
		private static string myFromAddress;

		public static void sendExceptionToDevelopers(string exceptionText)
		{
			loadConfig();

			if (string.IsNullOrEmpty(myServer) || string.IsNullOrEmpty(myDevelopersAddress))
			{
				return;
			}

			string subject = Globals.ProductName + " " + Globals.BuildVersion + ": exception";
			string body = exceptionText + "\n" + Environment.OSVersion + "\n" + DateTime.Now;

			try
			{
				SmtpClient client = new SmtpClient(myServer, myPort);
				MailMessage message = new MailMessage(myFromAddress, myDevelopersAddress, subject, body);

				// The message and client are disposed in the continuation, once the send has
				// finished or faulted, rather than right after starting it.
				client.SendMailAsync(message).ContinueWith(task =>
				{
					if (task.IsFaulted)
					{
						UnityEngine.Debug.LogWarning("Cannot send the exception report: " + task.Exception.GetBaseException().Message);
					}
					message.Dispose();
					client.Dispose();
				});
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogWarning("Cannot send the exception report: " + ex.Message);
			}
		}

		private static void loadConfig()
		{
			if (myIsConfigLoaded)
			{
				return;
			}

			// The flag is set before reading, so a missing file is not looked up again on later
			// calls.
			myIsConfigLoaded = true;

			JsonSerializer config = JsonSerializer.createFromTextFile(str_ConfigPath, false);
			if (config == null)
			{
				return;
			}

			myServer = config.getString("MailServer", string.Empty);
			myPort = config.getInt("MailPort", 25);
			myDevelopersAddress = config.getString("DevelopersMail", string.Empty);
			// The sender falls back to the developer address when MailFrom is absent.
			myFromAddress = config.getString("MailFrom", myDevelopersAddress);
		}
	}
}
