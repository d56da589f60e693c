namespace CyviRel.SimpleLog
{
	/// <summary>
	/// Delegate for AddMsg function.
	/// </summary>
	/// <param name="msg">Message to add.</param>
	/// <param name="verbosityOfThisMsg">Controls what type of messages are added.</param>
	public delegate void AddMsgDelegate(string msg, VerbosityOptions verbosityOfThisMsg = VerbosityOptions.Debug);
}
