using System;
using System.Windows;

namespace DriverEasyWPF.Utils
{
	/// <summary>
	/// Provides event data for Gif image routed events.
	/// </summary>
	public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
	{

		# region Class Properties
		/// <summary>
		/// ErrorException
		/// </summary>
		public Exception ErrorException;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a GifImageExceptionRoutedEventArgs.
		/// </summary>
		/// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
		/// <param name="source">An alternate source that will be reported when the event is handled. 
		/// This pre-populates the Source property.</param>
		public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent,
			Object source) : base(routedEvent, source)
		{
		}
		#endregion

	}
}
