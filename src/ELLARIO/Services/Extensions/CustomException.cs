/*
 * Carries an application error tagged with a CustomExceptionType; when only a message is given,
 * the type defaults to InputValidation. Users.AddUser throws it for rule violations and returns
 * its Message to the caller unchanged, while other exceptions are logged and replaced by a generic
 * message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ELLARIO.Services.Extensions
{
	[Serializable]
	public class CustomException : ApplicationException
	{
		private CustomExceptionType exceptionType;

		public CustomException(CustomExceptionType type)
		{
			this.exceptionType = type;
		}

		public CustomException(CustomExceptionType type, string message)
			: base(message)
		{
			this.exceptionType = type;
		}

		public CustomException(string message)
			: base(message)
		{
			this.exceptionType = CustomExceptionType.InputValidation;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public override string Message
		{
			get 
			{
				return base.Message;
			}
		}
	}
}
