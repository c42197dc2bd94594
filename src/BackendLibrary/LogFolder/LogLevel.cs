namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// Explicit values rise with severity, from Debug 1 to Error 4.
	/// </summary>
	public enum LogLevel
	{
		Error = 4,
		Warn = 3,
		Info = 2,
		Debug = 1
	}

}
