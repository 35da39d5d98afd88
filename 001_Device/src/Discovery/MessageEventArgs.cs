/*
 * Wraps one Message in an EventArgs; the constructor stores it through SetMessage, and GetMessage
 * returns it.
 */
using System;
using PRIBEVIO.Messaging;

namespace Discovery
{
	internal class MessageEventArgs : EventArgs
	{
		private Message m_message;

		public MessageEventArgs(Message message)
		{
			SetMessage(message);
		}

		public Message GetMessage()
		{
			return m_message;
		}

		public void SetMessage(Message message)
		{
			m_message = message;
		}
	}
}
