/*
 * Implements the main window's File menu and the helpers that read and write PrinterData files.
 * LoadPrinterData reads data through DRADATOSerializationInfo. The two save helpers first set
 * ProtDataAvailable on the data, then write it either with BinaryFormatter or with
 * DRADATOSerializationInfo. Each click handler works on a copy of the current
 * ProtocollDataAvailable flags and refreshes the shared printerData field from the UI with
 * LoadSetupItems. It then sends the data to the printer, saves it to a file, or prints the
 * parameters. Transfer and save run on a BackgroundWorker while a modal WaitingWindow is shown.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using TelveBex.Models;
using TelveBex.Windows;
using Microsoft.Win32;
using PrinterUpgrade;

namespace TelveBex
{
	public partial class MainWindow : Window
	{
		#region File menu functions	
		/// <summary>
		/// Returns true only when the file opens, deserializes and casts to PrinterData. On any
		/// exception it logs the error, leaves myData null and returns false.
		/// </summary>
		bool LoadPrinterData( string sPath, ref PrinterData myData )
		{
			bool bRet = true;
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, "Start" );
			
			// Cleared before reading so that a failed load never hands the caller the object it
			// passed in.
			myData = null;
			
			FileStream strm = null;
			
			try
			{
				Object om;
				
				strm = new FileStream( sPath, FileMode.Open, FileAccess.Read );
				
				DRADATOSerializationInfo fs = new DRADATOSerializationInfo();
				
				om = fs.Deserialize( strm );
			
				// If the file holds a different type, this cast throws InvalidCastException, which
				// the general catch turns into a false result.
				myData = (PrinterData)om;
			}
			catch( SerializationException e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                catch( Exception e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                finally
                {
				// strm is still null when the constructor threw, so Close is only called on a
				// stream that was actually opened.
				if( strm != null ) strm.Close();
			}
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, string.Format( "Result in readmyData: (= {0})", bRet ) );
			
			return bRet;
		}
		
		/// <summary>
		/// Stamps pda onto myData and writes it with BinaryFormatter. Returns false on
		/// serialization errors.
		/// </summary>
		bool SavePrinterDataBinary( string sPath, PrinterData myData, ProtocollDataAvailable pda )
		{
			bool bRet = true;
			FileStream strm = null;
			BinaryFormatter bf = null;
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, "Start" );
			
			// This is outside the try, so an exception from creating the file reaches the caller
			// instead of producing a false result.
			strm = new FileStream( sPath, FileMode.Create );
			
			try
			{
				// The caller's PrinterData object is modified here, so the new flags stay on it
				// after the method returns.
				myData.ProtDataAvailable = pda;
				bf = new BinaryFormatter();
				
				bf.Serialize( strm, myData );
			}
			catch( SerializationException e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                catch( Exception e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                finally
                {
				if( strm != null ) strm.Close();
			}
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, string.Format( "Result in SaveBinaryFile: (= {0})", bRet ) );
			
			return bRet;
		}
		
		/// <summary>
		/// Same flow as SavePrinterDataBinary, but it writes with DRADATOSerializationInfo, the
		/// serializer that LoadPrinterData reads back.
		/// </summary>
		bool SavePrinterDataSerialized( string sPath, PrinterData myData, ProtocollDataAvailable pda )
		{
			bool bRet = true;
			FileStream strm = null;
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, "Start" );
			
			strm = new FileStream( sPath, FileMode.Create );
			
			try
			{
				myData.ProtDataAvailable = pda;

				DRADATOSerializationInfo fs = new DRADATOSerializationInfo();
				
				fs.Serialize( strm, myData );
			
				bRet = true;
			}
			catch( SerializationException e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                catch( Exception e )
			{
				StatusLogger.LogException( StatusLogger.GetCallerName(), FileCleaner.Information2, e );
				myData = null;
				bRet = false;
			}
                finally
                {
				if( strm != null ) strm.Close();
			}
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, string.Format( "Result in SaveXMLFile: (= {0})", bRet ) );
			
			return bRet;
		}
		
		void OnRunSetupClick( object sender, RoutedEventArgs e )
		{
			ButtonContext context = new ButtonContext();
			context.Owner = this;
			// A copy is made, so editing flags in the dialog does not change printerData unless
			// the user confirms.
			context.DataType = new ProtocollDataAvailable(printerData.ProtDataAvailable);
			
			SelLoadSaveFieldsWindow.DEFAULTFIELD defType = SelLoadSaveFieldsWindow.DEFAULTFIELD.NONE;

			// Picks which field group the dialog preselects from the active tab. For example, the
			// Print tab with any secondary tab other than Info gives SETUP. Without the flag, or
			// on other tabs, it stays NONE.
			if( FeatureFlags.FlagThirteen )
			{
				if( (selectedTab == PrintTabItem) && (SecondaryTabControl.SelectedItem != InfoTabItem) )
				{
					defType = SelLoadSaveFieldsWindow.DEFAULTFIELD.SETUP;
				}
				else
				if( selectedTab == TabItemOne )
				{
					defType = SelLoadSaveFieldsWindow.DEFAULTFIELD.LOGO;
				}
				else
				if( selectedTab == TabItemEight )
				{
					defType = SelLoadSaveFieldsWindow.DEFAULTFIELD.ADVANCEDFONTS;
				}
				else
				if( selectedTab == TabItemSeven )
				{
					defType = SelLoadSaveFieldsWindow.DEFAULTFIELD.BLACKMARK;
				}
			}
			
            SelLoadSaveFieldsWindow selFieldWindow = new SelLoadSaveFieldsWindow( "Saving module with setup fields", context.DataType, defType );
			
			selFieldWindow.ShowDialog();
			
			// A null or false result means the dialog was cancelled or closed, so nothing is sent.
			if( (selFieldWindow.DialogResult != null) && (selFieldWindow.DialogResult.Value) )
			{
				context.DataType = selFieldWindow.DataFromUIAvailable;
			}
			else
			{
				return;
			}

			// Copies the current UI values into printerData before they are validated.
			LoadSetupItems( ref printerData );

			// A non-null message means validation failed. It is shown to the user and no transfer
			// starts.
			string message = printerData.CheckDataValues( context.DataType );

			if( message != null )
			{
				StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Information2, message );
				
				CustomMessageBox.ShowOK( message, "Module saving protocoll", MessageBoxImage.Exclamation );
			}
			else
			{
				System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
				context.Waiter = new WaitingWindow();
				
				context.Waiter.Owner = App.Current.MainWindow;
				
				// If there is no valid port, one connection attempt is made. If it still fails,
				// the handler returns without any message.
				if( (commPortSettings == null) || !commPortSettings.IsValid )
				{
					StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Information2, "Printer not connected, trying to connect" );
					OnConnectClick( null, null );
					
					if( (commPortSettings == null) || !commPortSettings.IsValid )
					{
						return;
					}
				}
				
				bw.DoWork += new DoWorkEventHandler( context.RunDataTransfer );
				
				bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler( context.OnPrintCompleted );
				
				// The worker is started before the modal wait window opens, so the transfer is
				// already running while the window blocks input.
				bw.RunWorkerAsync( context.Waiter );
				context.Waiter.ShowDialog();
			}
		}		
		
		/// <summary>
		/// Unlike OnRunSetupClick, no field dialog is shown here. All available data is marked for
		/// saving.
		/// </summary>
		void OnSaveFileClick2(object sender, RoutedEventArgs e)
		{
			SaveContext context = new SaveContext();
			context.owner = this;
			context.dataAvailable = new ProtocollDataAvailable(printerData.ProtDataAvailable);
			
			context.dataAvailable.SetToSaveAllTheDataAvailable();
			
			LoadSetupItems( ref printerData );
			
			System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
			context.waitingWindow = new WaitingWindow();
			
			context.waitingWindow.Owner = App.Current.MainWindow;
			WaitingWindow.SetWaitingWindowText(context.waitingWindow, "Saving module", "Please, wait, this operation could take some time...", "This window will close when the operation finishes." );
			
			bw.DoWork		+= new DoWorkEventHandler( context.OnWriteDoWork );
			bw.RunWorkerCompleted	+= new RunWorkerCompletedEventHandler( context.OnWriteCompleted );

			// The worker is wired up before the file is chosen. If the dialog is cancelled, the
			// worker never runs and the wait window never appears.
			SaveFileDialog dlg = new SaveFileDialog();
	 
	            // Set filter for file extension and default file extension 
	            dlg.DefaultExt = GenericConst.FILE_SL_EXTENSION;
			dlg.Filter = GenericConst.FILE_S_DESCRIPTION;
			dlg.RestoreDirectory = true;
	 
	            // Display SaveFileDialog by calling ShowDialog method 
	            Nullable<bool> result = dlg.ShowDialog();
	 
	            // Get the selected file name 
	            if( (result != null) && (result == true) )
	            {
	                string filename = dlg.FileName;
			
			    // The chosen path is passed to OnWriteDoWork as the worker argument.
			    bw.RunWorkerAsync( filename );
			    context.waitingWindow.ShowDialog();
	            }
		}
		
	    	/// <summary>
	    	/// Only shows the locator dialog modally and logs before and after it closes.
	    	/// </summary>
	    	void OnEthLocatorClick(object sender, RoutedEventArgs e)
	    	{
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, "Start" );
			
			EthLocatorWindow wind = new EthLocatorWindow();
			
			wind.ShowDialog();
			
			StatusLogger.Log( StatusLogger.GetCallerName(), FileCleaner.Error, "Please, use this new IP if everything is ok" );
	    	}
	    
	    	void OnPrintClick( object sender, RoutedEventArgs e )
	    	{
	    		bool bIsXYboard = false;
	    		string menuTag = null;
			
			// sender must be a MenuItem whose Tag is a string, or else this cast throws.
			menuTag = (string)((MenuItem)sender).Tag;
			
		    	// An exact string match on the tag. Any other tag prints the non-XY setup.
		    	if( menuTag == "Print XY Blackmark setup" ) bIsXYboard = true;
		    	
	    		ProtocollDataAvailable pda = new ProtocollDataAvailable(printerData.ProtDataAvailable);
		    	
			// When the flag is off, the unchanged copy of the current flags is used and no field
			// dialog is shown.
			if( FeatureFlags.FlagTwo )
			{
		    	SelLoadSaveFieldsWindow selFieldWindow = new SelLoadSaveFieldsWindow( "Returning Data", pda, SelLoadSaveFieldsWindow.DEFAULTFIELD.NONE );

		    	selFieldWindow.ShowDialog();
		    	
				if( (selFieldWindow.DialogResult != null) && (selFieldWindow.DialogResult.Value) )
				{
					pda = selFieldWindow.DataFromUIAvailable;
				}
				else
				{
					return;
				}
			}

				// Refreshes printerData from the UI so that the printed parameters match the
				// current screen values.
				LoadSetupItems( ref printerData );
				
		    	PrintToPrinter printToPrinter = new PrintToPrinter();
		    	
		    	printToPrinter.PrintParamsToPrinter( bIsXYboard, null, printerData, pda );
	    	}
    	#endregion
	}
}
