/*
 * Shows a modal progress window over the main window. Its text is set through
 * SetWaitingWindowText, which any thread may call with either such a window or a console object;
 * any other object is ignored.
 */
using TelveBex.Tools;
using TelveBex.Views;
using System;
using System.ComponentModel;
using System.Windows;

namespace TelveBex.Windows
{
  public partial class WaitingWindow : Window
  {
    public string Text
    {
      set { animationView.Text = value; }
    }

    public WaitingWindow()
    {
      InitializeComponent();

     Icon = IconManager.GetIcon();
     Owner = MainWindow.currentIstance;
    }

    // Texts of the waiting window's first line.
    public static class WaitingTextLANG
    {
      public static string verify_paper_data_to_printer { get { return string.Empty; } } // hidden text, not in the source
      public static string reading_printer_memory { get { return string.Empty; } } // hidden text, not in the source
      public static string formating_logo { get { return string.Empty; } } // hidden text, not in the source
    }

    public class WaitingTextState { }
    public class TextUpdateContext { }

    // Completion handler of a background worker shown with this window: closes the window.
    public void CloseAfterWait(object sender, RunWorkerCompletedEventArgs e)
    {
      Close();
    }

    private void Image_Loaded(object sender, RoutedEventArgs e)
    {
      GenericFunctions.SetRenderMode(this);
    }

     
    public static void SetWaitingWindowText( object wwobj, string strTextLine1, string strTextLine2 = "", string strTextLine3 = "")
    {
      string newText ;

      if (strTextLine2 == "")
        newText = strTextLine1;
      else if (strTextLine3 == "")
        newText = strTextLine1 + "\r\n" + strTextLine2;
      else
        newText = strTextLine1 + "\r\n" + strTextLine2 + "\r\n" + strTextLine3;

      if (wwobj == null)
        return;

      if (wwobj.GetType() == typeof(WaitingWindow))
      { 
        WaitingWindow ww = ((WaitingWindow)wwobj);

        // Invoke blocks the calling thread until the UI thread has set the text.
        if(ww.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
        {
          ww.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
          delegate()
          {
            ww.Text = newText;
          }));
        }
        else
        { 
          ww.Text = newText;
        }
      } 
      else if (wwobj.GetType() == typeof(CmdConsole))
      { 
          // All three lines are always joined with single spaces, so empty lines leave extra
          // spaces.
          CmdConsole.WriteToConsoleString( strTextLine1 + " " + strTextLine2 + " " + strTextLine3 , false);        
      }
    }
  }
}
