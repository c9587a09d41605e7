namespace ZaltaRio.IRCil.Engine
{
	/// <summary>
	/// The kinds of chat server the program knows.
	/// </summary>
	public enum ServerType
	{
		/// <summary>
		/// A standard IRC server.
		/// </summary>
		IRC
	}
}
