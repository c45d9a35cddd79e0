/*
 * Holds one list entry's display data: the image, caption, identifier and tooltip are plain stored
 * values, while the two indicator visibilities raise PropertyChanged when set so that bound views
 * pick up the change. Subscriptions go through a hand-written accessor pair that swaps the shared
 * delegate field atomically, and OnPropertyChanged invokes that same field.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelveBex.Views
{
	public class ListBoxImagesItem : INotifyPropertyChanged
	{
		//===================================================
		// Declarations ...
		//---------------------------------------------------
		private Visibility incFixedSizeVisibility;
		private Visibility incExternalStorageVisibility;
		/// <summary>
		/// Backing delegate shared by the add and remove accessors and read by OnPropertyChanged.
		/// </summary>
		private PropertyChangedEventHandler _propertyChanged;
		private BitmapSource imbBmpImage = null;
		private string imbText;
		private string imbTextID;
		private string inbToolTipsText;

		//===================================================
		// Defines Property behaviour ... 
		//---------------------------------------------------
		public BitmapSource BmpImage
		{
			get { return imbBmpImage; }
			// This setter and the next three only store the value; only the two visibility setters
			// raise PropertyChanged.
			set { imbBmpImage = value; }
		}
		public string Text
		{
			get { return imbText; }
			set { imbText = value; }
		}
		public string TextID
		{
			get { return imbTextID; }
			set { imbTextID = value; }
		}
		public string ToolTipsText
		{
			get { return inbToolTipsText; }
			set { inbToolTipsText = value; }
		}
		public Visibility FixedSizeVisibility
		{
			get { return incFixedSizeVisibility; }
			set
			{
				incFixedSizeVisibility = value;
				OnPropertyChanged("FixedSizeVisibility");
			}
		}
		public Visibility ExternalStorageVisibility
		{
			get { return incExternalStorageVisibility; }
			set
			{
				incExternalStorageVisibility = value;
				OnPropertyChanged("ExternalStorageVisibility");
			}
		}
		//===================================================
		// Defines the events ... 
		//---------------------------------------------------
		public event PropertyChangedEventHandler PropertyChanged
		{
			add 
			{
				PropertyChangedEventHandler emHandler;
				PropertyChangedEventHandler emHandler2;
				// Retry loop: combines the handler into a snapshot and stores the result only if
				// the field still equals that snapshot; if another thread changed the field in
				// between, CompareExchange returns the other value and the loop rebuilds from it.
				do
				{
					emHandler = _propertyChanged;
					emHandler2 = (PropertyChangedEventHandler)Delegate.Combine(emHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _propertyChanged, emHandler2, emHandler) != emHandler);
			}
			remove 
			{
				PropertyChangedEventHandler emHandler;
				PropertyChangedEventHandler emHandler2;
				// Same retry pattern as add, using Delegate.Remove; removing a handler that was
				// never added leaves the list as it was.
				do
				{
					emHandler = _propertyChanged;
					emHandler2 = (PropertyChangedEventHandler)Delegate.Remove(emHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref _propertyChanged, emHandler2, emHandler) != emHandler);
			}
		}
		//===================================================
		// class function ... 
		//---------------------------------------------------
		private void OnPropertyChanged(string info)
		{   
				// With no subscribers, no event args are created.
				if (_propertyChanged != null)
				{
					_propertyChanged(this, new PropertyChangedEventArgs(info));
				}
		}
	}
}
