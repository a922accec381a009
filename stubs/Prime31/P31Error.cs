// Stand-in for the Prime31 plug-ins' error object (passed to the failed events).
namespace Prime31
{
	public sealed class P31Error
	{
		public string message;

		public P31Error( string sMessage )
		{
			message = sMessage;
		}

		public override string ToString()
		{
			return message;
		}
	}
}
