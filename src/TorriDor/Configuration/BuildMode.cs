namespace TorriDor.Configuration
{
	/// <summary>
	/// Режим работы приложения - тестовый или раббочий
	/// </summary>
	public enum BuildMode
	{
		/// <summary>
		/// Тестовый режим
		/// </summary>
		Test,

        /// <summary>
        /// Рабочий режим
        /// </summary>
		Release
	}
}
