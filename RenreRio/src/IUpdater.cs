using System;

namespace RenreRio
{
	/// <summary>
	/// Delegate UpdateAvailable
	/// </summary>
	/// <param name="evt">Type UpdateAvailableEventArgs</param>
	public delegate void UpdateAvailableDelegate(UpdateAvailableEventArgs evt);

	/// <summary>
	/// Delegate UpdateError
	/// </summary>
	/// <param name="evt">Type UpdateErrorEventArgs</param>
	public delegate void UpdateErrorDelegate(UpdateErrorEventArgs evt);

	/// <summary>
	/// Delegate UpdateProgress
	/// </summary>
	/// <param name="evt">Type UpdateProgressEventArgs</param>
	public delegate void UpdateProgressDelegate(UpdateProgressEventArgs evt);
}
